/*
 * Checks that a freshly built game starts in the splash-screen state and that the driver's
 * start-up sequence brings it to the full main menu.
 */
using Xunit;

namespace Orbitron.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheGameStartsThroughTheSplashScreensToTheMainMenu()
        {
            using (GameDriver driver = new GameDriver())
            {
                Assert.Equal(OrbitronGame.Actions.GAMESTATE_SPLASH_SCREEN, driver.Game.mGameState);
                driver.StartToMainMenu();
                Assert.Equal(MainMenu.Actions.MENU_FULL_MENU, driver.Menu.mState);
            }
        }
    }
}
