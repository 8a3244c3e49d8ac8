using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitron
{
    ///////////////////////////////////////////////////////////////////////////
    // VideoModeManager
    // - lists the video modes of the display adapter that the game can run in
    //   (between MIN_SCREEN_SIZE_* and MAX_SCREEN_SIZE_*), keeps the one in
    //   use and the one picked at boot
    ///////////////////////////////////////////////////////////////////////////
    class VideoModeManager
    {
        ///////////////////////////////////////////////////////////////////////
        // member variables
        OrbitronGame orbitron_game;

        List<DisplayMode> mVideoModes = new List<DisplayMode>();
        int mCurrentVideoModeIdx;
        int mInitialVideoModeIdxAtBoot;

        ///////////////////////////////////////////////////////////////////////
        // properties
        public OrbitronGame OrbitronGame
        {
            get { return orbitron_game; }
            set { orbitron_game = value; }
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - runs in the game's constructor: the window exists, the graphics
        //   device does not yet
        public bool Initialize(OrbitronGame orbitron_game)
        {
            this.OrbitronGame = orbitron_game;

            mVideoModes.Clear();
            foreach (DisplayMode display_mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
                if (display_mode.Width  >= OrbitronGame.MIN_SCREEN_SIZE_WIDTH  &&
                    display_mode.Height >= OrbitronGame.MIN_SCREEN_SIZE_HEIGHT &&
                    display_mode.Width  <= OrbitronGame.MAX_SCREEN_SIZE_WIDTH  &&
                    display_mode.Height <= OrbitronGame.MAX_SCREEN_SIZE_HEIGHT &&
                    mVideoModes.Contains(display_mode) == false)
                {
                    mVideoModes.Add(display_mode);
                }
            }

            // the game starts in the default resolution: offer it also when no
            // mode of the adapter is it (none fits, or a display without it),
            // so that the mode at boot is the one the game runs in
            DisplayMode default_mode = CreateDisplayMode(OrbitronGame.DEFAULT_SCREEN_SIZE_HORIZONTAL, OrbitronGame.DEFAULT_SCREEN_SIZE_VERTICAL);
            if (mVideoModes.Contains(default_mode) == false)
            {
                mVideoModes.Add(default_mode);
            }

            mVideoModes.Sort(delegate(DisplayMode a, DisplayMode b)
            {
                if (a.Width != b.Width)
                {
                    return a.Width.CompareTo(b.Width);
                }
                return a.Height.CompareTo(b.Height);
            });

            // boot in the default resolution (the one the game starts with)
            mInitialVideoModeIdxAtBoot = 0;
            for (int i = 0; i < mVideoModes.Count; i++)
            {
                if (mVideoModes[i].Width  == OrbitronGame.DEFAULT_SCREEN_SIZE_HORIZONTAL &&
                    mVideoModes[i].Height == OrbitronGame.DEFAULT_SCREEN_SIZE_VERTICAL)
                {
                    mInitialVideoModeIdxAtBoot = i;
                    break;
                }
            }
            mCurrentVideoModeIdx = mInitialVideoModeIdxAtBoot;

            return (mVideoModes.Count > 0);
        }

        ///////////////////////////////////////////////////////////////////////
        // private
        // - DisplayMode has no public constructor: build the default mode the
        //   way the adapter builds its own
        private static DisplayMode CreateDisplayMode(int width, int height)
        {
            return (DisplayMode)Activator.CreateInstance(typeof(DisplayMode),
                                                         BindingFlags.Instance | BindingFlags.NonPublic,
                                                         null,
                                                         new object[] { width, height, SurfaceFormat.Color },
                                                         null);
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public int GetNumVideoResolutionsSupported()
        {
            return mVideoModes.Count;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public int GetCurrentVideoResolutionIdx()
        {
            return mCurrentVideoModeIdx;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - null when the index is not one of the supported modes
        public DisplayMode GetVideoResolutionAtIdx(int idx)
        {
            if (idx < 0 || idx >= mVideoModes.Count)
            {
                return null;
            }
            return mVideoModes[idx];
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        // - the caller checks the new mode with GetVideoResolutionAtIdx and
        //   goes back to the previous index if it is not supported
        public void VideoResolutionChanged(int new_resolution_idx)
        {
            mCurrentVideoModeIdx = new_resolution_idx;
        }

        ///////////////////////////////////////////////////////////////////////
        // public
        public int GetInitialVideoModeIdxAtBoot()
        {
            return mInitialVideoModeIdxAtBoot;
        }
    }
}
