using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Orbitron
{
    //===============================================
    // * LensFlareComponent
    // *
    // * A lens flare: projects its 3D position to the screen and, while active and
    // * in view, draws a glow there. The sun's flare also throws a chain of flares
    // * along the line from the sun through the centre of the screen.
    //===============================================
    public class LensFlareComponent
    {
        // The sun is far away, in this direction from wherever the camera is
        private static readonly Vector3 SUN_DIRECTION = Vector3.Normalize(new Vector3(-1.0f, 0.25f, -1.0f));

        // The sun's chain of flares: place along the sun-to-centre line (0 = sun, 1 = centre),
        // size as a fraction of the screen height, which texture, and tint
        private static readonly float[] FLARE_PLACES = { 0.5f, 0.9f, 1.3f, 1.7f, 2.1f };
        private static readonly float[] FLARE_SIZES = { 0.06f, 0.1f, 0.04f, 0.16f, 0.08f };
        private static readonly int[] FLARE_TEXTURES = { 0, 1, 2, 1, 0 };
        private static readonly Color[] FLARE_COLORS = { new Color(50, 25, 50), new Color(100, 255, 200), new Color(50, 100, 25), new Color(50, 100, 200), new Color(100, 50, 50) };

        public Matrix mView;
        public Matrix mProjection;
        public Viewport mViewport;
        public bool mIsActive;
        public Vector3 mLensFlarePos;

        private OrbitronGame mOrbitronGame;
        private bool mIsSun;
        private bool mLighten;
        private float mGlowSize;
        private Color mGlowColor;

        private Texture2D mGlowTexture;
        private Texture2D[] mFlareTextures = new Texture2D[3];

        // * Initialize - LensFlareComponent Class
        // *
        // * Which flare this is: the sun's, a ring sector's, a power shot's or the ship engine's
        // *
        public void Initialize(OrbitronGame orbitron_game, bool is_sun, bool is_sector, bool is_power_shot, bool is_engine, bool lighten)
        {
            mOrbitronGame = orbitron_game;
            mIsSun = is_sun;
            mLighten = lighten;

            // The sun always shines; the others are switched on by the game
            mIsActive = is_sun;

            // Glow size as a fraction of the screen height, and its tint
            if (is_sun)
            {
                mGlowSize = 0.6f;
                mGlowColor = new Color(255, 240, 200);
            }
            else if (is_sector)
            {
                mGlowSize = 0.3f;
                mGlowColor = new Color(255, 80, 40);
            }
            else if (is_power_shot)
            {
                mGlowSize = 0.15f;
                mGlowColor = new Color(120, 200, 255);
            }
            else if (is_engine)
            {
                mGlowSize = 0.12f;
                mGlowColor = new Color(255, 200, 120);
            }
        }

        public void LoadContent(GraphicsDeviceManager graphics)
        {
            mOrbitronGame.JustLoadObjectProperly(ref mGlowTexture, "Textures/LensFlare/Glow");
            for (int i = 0; i < mFlareTextures.Length; i++)
            {
                mOrbitronGame.JustLoadObjectProperly(ref mFlareTextures[i], "Textures/LensFlare/Flare" + (i + 1));
            }
        }

        public void UnloadContent()
        {
            mGlowTexture = null;
            System.Array.Clear(mFlareTextures);
        }

        // * VideoResolutionChanged - LensFlareComponent Class
        // *
        // * Swaps between the normal and the _HD textures
        // *
        public void VideoResolutionChanged(bool reload_hd_assets_if_any)
        {
            if (reload_hd_assets_if_any)
            {
                LoadContent(null);
            }
        }

        public void Draw(SpriteBatch sprite_batch, GraphicsDeviceManager graphics)
        {
            if (!mIsActive)
            {
                return;
            }

            Vector3 projected;
            if (mIsSun)
            {
                // Project the sun's direction as if the camera stood at the origin: it's infinitely far
                Matrix infinite_view = mView;
                infinite_view.Translation = Vector3.Zero;
                projected = mViewport.Project(SUN_DIRECTION, mProjection, infinite_view, Matrix.Identity);
            }
            else
            {
                // Positions are in the game's units: the scene draws them through the world matrix (a 0.1 scale)
                projected = mViewport.Project(mLensFlarePos, mProjection, mView, mOrbitronGame.msWorldMatrix);
            }

            // Behind the camera, past the far plane or off the screen: nothing to see
            Vector2 light_pos = new Vector2(projected.X, projected.Y);
            if (projected.Z < 0.0f || projected.Z > 1.0f || !mViewport.Bounds.Contains(light_pos))
            {
                return;
            }

            sprite_batch.Begin(SpriteSortMode.Deferred, mLighten ? BlendState.Additive : BlendState.AlphaBlend);

            DrawSprite(sprite_batch, mGlowTexture, light_pos, mGlowSize, mGlowColor);

            if (mIsSun)
            {
                Vector2 to_centre = mViewport.Bounds.Center.ToVector2() - light_pos;
                for (int i = 0; i < FLARE_PLACES.Length; i++)
                {
                    DrawSprite(sprite_batch, mFlareTextures[FLARE_TEXTURES[i]], light_pos + to_centre * FLARE_PLACES[i], FLARE_SIZES[i], FLARE_COLORS[i]);
                }
            }

            sprite_batch.End();
        }

        private void DrawSprite(SpriteBatch sprite_batch, Texture2D texture, Vector2 pos, float size, Color color)
        {
            Vector2 origin = new Vector2(texture.Width, texture.Height) / 2.0f;
            float scale = size * mViewport.Height / texture.Height;
            sprite_batch.Draw(texture, pos, null, color, 0.0f, origin, scale, SpriteEffects.None, 0.0f);
        }
    }
}
