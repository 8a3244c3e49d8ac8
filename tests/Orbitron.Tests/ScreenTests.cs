using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Orbitron.Tests
{
    // The screens' jobs: the loading screen, the video options and the trial's nag screen.
    // (The splash screens handing on to the press-start screen: StartTests.)
    public class ScreenTests
    {
        [Fact]
        public void AGameModeLeadsThroughTheLoadingScreenToTheShipSelect()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartToMainMenu();
                driver.Press(Keys.Enter);
                Assert.Equal(MainMenu.Actions.MENU_SUBMENU_GAMEMODES, driver.Menu.mState);
                Assert.False(driver.Game.AreInGameAssetsLoaded());

                driver.Press(Keys.Enter);
                Assert.Equal(MainMenu.Actions.MENU_SUBMENU_LOADINGSCREEN, driver.Menu.mState);
                LoadingScreen loading = GameDriver.Get<LoadingScreen>(driver.Menu, "mLoadingScreen");

                // the tip shows while the in-game assets load, then the prompt (naming Enter) blinks
                driver.FramesUntil(() => LoadingState(loading) == LoadingScreen.Actions.LOADING_PRESS_A_TO_CONTINUE && !driver.Game.IsFadeToBlackSystemActive(), 300);
                Assert.True(driver.Game.AreInGameAssetsLoaded());
                Assert.True(driver.Game.mUserIsEnteringGameWithKeyboard);
                float transparency = GameDriver.Get<float>(loading, "mPressATransparency");
                driver.Frames(5);
                Assert.NotEqual(transparency, GameDriver.Get<float>(loading, "mPressATransparency"));

                // Enter: the fade to the ship select runs; the screen keeps answering true meanwhile
                // (false again would start the fade over each frame and the ship select would never come)
                driver.Press(Keys.Enter);
                Assert.True(driver.Game.IsFadeToBlackSystemActive());
                Assert.True(loading.ProcessInput(new GameTime()));
                driver.FramesUntil(() => !driver.Game.IsFadeToBlackSystemActive(), 3000);
                Assert.Equal(OrbitronGame.Actions.GAMESTATE_SHIP_SELECT_MENU, driver.Game.mGameState);
            }
        }

        [Fact]
        public void VideoOptionsChangeTheResolutionWhichTheNextStartKeepsAndF2TogglesFullScreen()
        {
            using (ExtraVideoModes extra_modes = new ExtraVideoModes())
            {
                string save_folder;
                using (GameDriver driver = new GameDriver())
                {
                    save_folder = driver.SaveFolder;
                    driver.StartToMainMenu();
                    Assert.Equal(new Point(1280, 720), BackBuffer(driver));

                    // VIDEO OPTIONS lists the adapter's modes, the current one selected
                    for (int i = 0; i < (int)MainMenu.DisplayedMenuOptions.MENU_SUBMENU_VIDEO_OPTIONS; i++)
                    {
                        driver.Press(Keys.Down);
                    }
                    driver.Press(Keys.Enter);
                    Assert.Equal(MainMenu.Actions.MENU_SUBMENU_VIDEO_OPTIONS, driver.Menu.mState);
                    int current_idx = driver.Game.GetCurrentVideoResolutionIdx();
                    Assert.Equal(current_idx, GameDriver.Get<int>(driver.Menu, "mCurrentLineSelected"));
                    int chosen_idx = ModeIdx(driver, 1600, 900);
                    Assert.True(chosen_idx > current_idx && ModeIdx(driver, 1920, 1080) > chosen_idx);

                    // Enter on 1600x900: the back buffer changes, the screens lay out again, the registry keeps it
                    for (int i = current_idx; i < chosen_idx; i++)
                    {
                        driver.Press(Keys.Down);
                    }
                    driver.Press(Keys.Enter);
                    Assert.Equal(new Point(1600, 900), BackBuffer(driver));
                    Assert.Equal(1600, driver.Game.GraphicsDevice.Viewport.Width);
                    Assert.Equal(800, driver.Game.SCREEN_WIDTH_CENTER);
                    Assert.Equal(450, driver.Game.SCREEN_HEIGHT_CENTER);
                    LoadingScreen loading = GameDriver.Get<LoadingScreen>(driver.Menu, "mLoadingScreen");
                    Assert.Equal(540f / 720f * 900f + 0.5f, GameDriver.Get<float>(loading, "mTipYPos"), 2);
                    Assert.Equal(chosen_idx, SavedVideoIdx(save_folder));

                    // F2: windowed, and full screen again, in the chosen mode
                    Assert.True(IsFullScreen(driver));
                    driver.Press(Keys.F2);
                    Assert.False(IsFullScreen(driver));
                    driver.Press(Keys.F2);
                    Assert.True(IsFullScreen(driver));
                    Assert.Equal(new Point(1600, 900), BackBuffer(driver));
                }

                // the next start (a new process: the registry is read from its file again) boots in it, full screen
                ForgetRegistry();
                using (GameDriver driver = new GameDriver(save_folder))
                {
                    driver.Frames(2);
                    Assert.Equal(new Point(1600, 900), BackBuffer(driver));
                    Assert.True(IsFullScreen(driver));
                    Assert.Equal(800, driver.Game.SCREEN_WIDTH_CENTER);
                }
            }
        }

        [Fact]
        public void TheFirstBootSavesTheModeItRunsInAndABadSavedIndexFallsBackToIt()
        {
            // on the display as it is (Xvfb: its one mode, 1920x1080): the game runs in 1280x720 at the first boot
            string save_folder;
            using (GameDriver driver = new GameDriver())
            {
                save_folder = driver.SaveFolder;
                driver.Frames(2);
                Assert.Equal(new Point(1280, 720), BackBuffer(driver));
                DisplayMode current = driver.Game.GetCurrentVideoMode();
                Assert.Equal(new Point(1280, 720), new Point(current.Width, current.Height));
                Assert.Equal(driver.Game.GetCurrentVideoResolutionIdx(), SavedVideoIdx(save_folder));
            }

            // an index the adapter no longer has: the boot mode
            File.WriteAllText(Path.Combine(save_folder, "registry.txt"), "Software\\Firebase\\OrbitronRevolution\\VideoIdx\tint\t7\n");
            ForgetRegistry();
            using (GameDriver driver = new GameDriver(save_folder))
            {
                driver.Frames(2);
                Assert.Equal(new Point(1280, 720), BackBuffer(driver));
                DisplayMode current = driver.Game.GetCurrentVideoMode();
                Assert.Equal(new Point(1280, 720), new Point(current.Width, current.Height));
            }
        }

        [Fact]
        public void InTrialModeTheNagScreenFollowsAGameClosesOnEnterAndEndsTheGameWhenTheTrialRunsOut()
        {
            using (GameDriver driver = new GameDriver())
            {
                // bought by default; the trial is the game's own flag (the BUY GAME entry sets it back)
                Assert.False(driver.Game.IsTrialMode());
                driver.Game.mSimulateGameHasBeenBoughtOnPC = false;

                driver.StartToMainMenu();
                StartAGame(driver);
                Assert.False(driver.Game.IsNagScreenActive());

                // pause, EXIT TO MAIN MENU, YES: the nag screen comes up on the way back to the main menu
                driver.Press(Keys.Escape);
                Assert.True(driver.Game.IsPauseMenuActive());
                driver.Press(Keys.Down);
                driver.Press(Keys.Down);
                driver.Press(Keys.Enter);
                driver.Press(Keys.Down);
                driver.Press(Keys.Enter);
                driver.FramesUntil(() => driver.Game.IsNagScreenActive(), 300);
                Assert.Equal(OrbitronGame.Actions.GAMESTATE_MAIN_MENU, driver.Game.mGameState);
                driver.Frames(10);
                Assert.True(driver.Game.IsNagScreenActive());

                // Enter closes it and the game goes on
                driver.Press(Keys.Enter);
                Assert.False(driver.Game.IsNagScreenActive());
                Assert.False(IsExiting(driver));
                driver.FramesUntil(() => !driver.Game.IsFadeToBlackSystemActive(), 300);
                Assert.Equal(MainMenu.Actions.MENU_FULL_MENU, driver.Menu.mState);

                // the trial timer (8 minutes) set to 1.5 seconds before its end instead of waiting:
                // the nag screen comes up by itself and the game ends when the time is out
                SetElapsed(driver.Game.mTrialModeTimer, TimeSpan.FromMinutes(OrbitronGame.TRIAL_TIME_MINUTES) - TimeSpan.FromSeconds(1.5));
                driver.Frames(1);
                Assert.True(driver.Game.IsNagScreenActive());
                Assert.False(IsExiting(driver));
                Stopwatch waited = Stopwatch.StartNew();
                driver.FramesUntil(() => IsExiting(driver), 1000);
                Assert.True(waited.Elapsed > TimeSpan.FromSeconds(1));
            }
        }

        static LoadingScreen.Actions LoadingState(LoadingScreen loading)
        {
            return GameDriver.Get<LoadingScreen.Actions>(loading, "mState");
        }

        static Point BackBuffer(GameDriver driver)
        {
            PresentationParameters parameters = driver.Game.GraphicsDevice.PresentationParameters;
            return new Point(parameters.BackBufferWidth, parameters.BackBufferHeight);
        }

        static bool IsFullScreen(GameDriver driver)
        {
            return driver.Game.GraphicsDevice.PresentationParameters.IsFullScreen;
        }

        static int ModeIdx(GameDriver driver, int width, int height)
        {
            for (int i = 0; i < driver.Game.GetNumVideoResolutionsSupported(); i++)
            {
                DisplayMode mode = driver.Game.GetVideoResolutionAtIdx(i);
                if (mode.Width == width && mode.Height == height)
                {
                    return i;
                }
            }
            return -1;
        }

        static int SavedVideoIdx(string save_folder)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(save_folder, "registry.txt")))
            {
                string[] fields = line.Split('\t');
                if (fields[0].EndsWith("\\VideoIdx"))
                {
                    return int.Parse(fields[2]);
                }
            }
            throw new InvalidOperationException("no VideoIdx saved");
        }

        // The registry stand-in reads its file once for a folder: a new start (a new process) reads it again.
        static void ForgetRegistry()
        {
            typeof(OrbitronGame).Assembly.GetType("Microsoft.Win32.RegistryKey")
                .GetField("mValues", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        // Main menu -> the first game mode -> loading screen -> ship select -> the game.
        static void StartAGame(GameDriver driver)
        {
            driver.Press(Keys.Enter);
            driver.Press(Keys.Enter);
            LoadingScreen loading = GameDriver.Get<LoadingScreen>(driver.Menu, "mLoadingScreen");
            driver.FramesUntil(() => LoadingState(loading) == LoadingScreen.Actions.LOADING_PRESS_A_TO_CONTINUE && !driver.Game.IsFadeToBlackSystemActive(), 300);
            driver.Press(Keys.Enter);
            driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_SHIP_SELECT_MENU && !driver.Game.IsFadeToBlackSystemActive(), 300);
            driver.Frames(20);
            driver.Press(Keys.Enter);
            driver.Frames(20);
            driver.Press(Keys.Enter);
            driver.FramesUntil(() => driver.Game.mGameState == OrbitronGame.Actions.GAMESTATE_GAME && !driver.Game.IsFadeToBlackSystemActive(), 1000);
        }

        // Game.Exit() under RunOneFrame: the platform is told to exit.
        static bool IsExiting(GameDriver driver)
        {
            object platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(driver.Game);
            return GameDriver.Get<int>(platform, "_isExiting") > 0;
        }

        static void SetElapsed(Stopwatch stopwatch, TimeSpan elapsed)
        {
            bool running = stopwatch.IsRunning;
            stopwatch.Reset();
            typeof(Stopwatch).GetField("_elapsed", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(stopwatch, (long)(elapsed.TotalSeconds * Stopwatch.Frequency));
            if (running)
            {
                stopwatch.Start();
            }
        }

        // Adds 1280x720 and 1600x900, where the X screen lacks them, to its first output for as long as it lives
        // (Xvfb offers one mode, its size; X drops the modes a client made when the client disconnects), with
        // libX11 and libXrandr, which SDL uses too. MonoGame keeps the adapter's modes once read: they are read
        // again on both sides.
        sealed class ExtraVideoModes : IDisposable
        {
            [StructLayout(LayoutKind.Sequential)]
            struct XRRModeInfo
            {
                public ulong id;
                public uint width, height;
                public ulong dotClock;
                public uint hSyncStart, hSyncEnd, hTotal, hSkew, vSyncStart, vSyncEnd, vTotal;
                public IntPtr name;
                public uint nameLength;
                public ulong modeFlags;
            }

            [StructLayout(LayoutKind.Sequential)]
            struct XRRScreenResources
            {
                public ulong timestamp, configTimestamp;
                public int ncrtc;
                public IntPtr crtcs;
                public int noutput;
                public IntPtr outputs;
                public int nmode;
                public IntPtr modes;
            }

            [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
            [DllImport("libX11.so.6")] static extern ulong XDefaultRootWindow(IntPtr display);
            [DllImport("libX11.so.6")] static extern int XSync(IntPtr display, int discard);
            [DllImport("libX11.so.6")] static extern int XCloseDisplay(IntPtr display);
            [DllImport("libXrandr.so.2")] static extern IntPtr XRRGetScreenResources(IntPtr display, ulong window);
            [DllImport("libXrandr.so.2")] static extern void XRRFreeScreenResources(IntPtr resources);
            [DllImport("libXrandr.so.2")] static extern ulong XRRCreateMode(IntPtr display, ulong window, ref XRRModeInfo mode);
            [DllImport("libXrandr.so.2")] static extern void XRRAddOutputMode(IntPtr display, ulong output, ulong mode);

            IntPtr mDisplay;

            public ExtraVideoModes()
            {
                mDisplay = XOpenDisplay(IntPtr.Zero);
                Assert.True(mDisplay != IntPtr.Zero, "no X display");
                ulong root = XDefaultRootWindow(mDisplay);
                IntPtr resources_ptr = XRRGetScreenResources(mDisplay, root);
                XRRScreenResources resources = Marshal.PtrToStructure<XRRScreenResources>(resources_ptr);
                ulong output = (ulong)Marshal.ReadInt64(resources.outputs);
                foreach (Point size in new[] { new Point(1280, 720), new Point(1600, 900) })
                {
                    bool present = false;
                    for (int i = 0; i < resources.nmode; i++)
                    {
                        XRRModeInfo existing = Marshal.PtrToStructure<XRRModeInfo>(resources.modes + i * Marshal.SizeOf<XRRModeInfo>());
                        present |= (existing.width == size.X && existing.height == size.Y);
                    }
                    if (present)
                    {
                        continue;
                    }
                    string name = size.X + "x" + size.Y;
                    XRRModeInfo mode = new XRRModeInfo();
                    mode.width = (uint)size.X;
                    mode.height = (uint)size.Y;
                    mode.hSyncStart = mode.hSyncEnd = mode.hTotal = (uint)size.X;
                    mode.vSyncStart = mode.vSyncEnd = mode.vTotal = (uint)size.Y;
                    mode.dotClock = (ulong)(60 * size.X * size.Y);
                    mode.name = Marshal.StringToHGlobalAnsi(name);
                    mode.nameLength = (uint)name.Length;
                    XRRAddOutputMode(mDisplay, output, XRRCreateMode(mDisplay, root, ref mode));
                    Marshal.FreeHGlobal(mode.name);
                }
                XRRFreeScreenResources(resources_ptr);
                XSync(mDisplay, 0);
                ForgetAdapterModes();
            }

            static void ForgetAdapterModes()
            {
                typeof(GraphicsAdapter).GetField("_supportedDisplayModes", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(GraphicsAdapter.DefaultAdapter, null);
            }

            public void Dispose()
            {
                XCloseDisplay(mDisplay);
                ForgetAdapterModes();
            }
        }
    }
}
