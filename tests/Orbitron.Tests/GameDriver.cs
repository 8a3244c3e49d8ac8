using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using Orbitron;

namespace Orbitron.Tests
{
    // Starts the real game as Program does and drives it frame by frame; keys are pressed
    // through MonoGame's own keyboard state, which the game reads every frame.
    public sealed class GameDriver : IDisposable
    {
        const BindingFlags ALL = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public OrbitronGame Game;
        public string SaveFolder;

        public GameDriver(string save_folder = null)
        {
            SaveFolder = save_folder ?? Path.Combine(Path.GetTempPath(), "orbitron-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveFolder);
            Environment.SetEnvironmentVariable("ORBITRON_SAVE_DIR", SaveFolder);
            Game = new OrbitronGame();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Game.RunOneFrame();
            }
        }

        // Runs frames until the condition holds; fails after max_frames.
        public void FramesUntil(Func<bool> condition, int max_frames = 2000)
        {
            for (int i = 0; i < max_frames; i++)
            {
                if (condition())
                {
                    return;
                }
                Game.RunOneFrame();
            }
            throw new TimeoutException("condition not reached in " + max_frames + " frames; " + Game.mGameState + " " + Menu.mState + " fade=" + Game.IsFadeToBlackSystemActive() + " pause=" + Game.IsPauseMenuActive());
        }

        public void Press(Keys key, int hold_frames = 2)
        {
            List<Keys> keys = (List<Keys>)typeof(Keyboard).GetField("_keys", ALL).GetValue(null);
            keys.Add(key);
            Frames(hold_frames);
            keys.Remove(key);
            Frames(2);
        }

        public static T Get<T>(object target, string name)
        {
            Type type = target as Type ?? target.GetType();
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, ALL);
                if (field != null)
                {
                    return (T)field.GetValue(target is Type ? null : target);
                }
            }
            throw new MissingFieldException(name);
        }

        public T Get<T>(string name)
        {
            return Get<T>(Game, name);
        }

        public static void Set(object target, string name, object value)
        {
            Type type = target.GetType();
            for (; type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, ALL);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(name);
        }

        internal MainMenu Menu
        {
            get { return Get<MainMenu>("mMainMenu"); }
        }

        // From the start to the main menu's entries, as a player gets there: splash screens, then Enter.
        public void StartToMainMenu()
        {
            FramesUntil(() => Game.mGameState == OrbitronGame.Actions.GAMESTATE_MAIN_MENU && !Game.IsFadingToBlack(), 3000);
            Frames(30);
            Press(Keys.Enter);
            // the entries take no Enter while the title's voice (a real-time sound) plays
            FramesUntil(() => Menu.mState == MainMenu.Actions.MENU_FULL_MENU && !Game.mcAudioManager.IsPlaying(OrbitronGame.AUDIO_STRING__VO_Orbitron));
        }

        // From the main menu's entries: START GAME, the mode modes_down below GUARDIAN, the loading screen and the
        // ship select into the game, as a player does.
        public void StartGameFromMainMenu(int modes_down)
        {
            Press(Keys.Enter);
            FramesUntil(() => Menu.mState == MainMenu.Actions.MENU_SUBMENU_GAMEMODES);
            Frames(40);
            for (int i = 0; i < modes_down; i++)
            {
                Press(Keys.Down);
                Frames(40);
            }
            Press(Keys.Enter);
            LoadingScreen loading = Get<LoadingScreen>(Menu, "mLoadingScreen");
            FramesUntil(() => Get<LoadingScreen.Actions>(loading, "mState") == LoadingScreen.Actions.LOADING_PRESS_A_TO_CONTINUE && !Game.IsFadeToBlackSystemActive(), 3000);
            Press(Keys.Enter);
            FramesUntil(() => Game.mGameState == OrbitronGame.Actions.GAMESTATE_SHIP_SELECT_MENU && !Game.IsFadeToBlackSystemActive(), 3000);
            Frames(20);
            Press(Keys.Enter);
            Frames(20);
            Press(Keys.Enter);
            FramesUntil(() => Game.mGameState == OrbitronGame.Actions.GAMESTATE_GAME && !Game.IsFadeToBlackSystemActive(), 3000);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
