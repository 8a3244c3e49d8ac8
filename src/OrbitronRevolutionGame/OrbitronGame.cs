/*
 * Holds the game class's ring-sector queries, lens-flare switches, sector voice-over audio,
 * texture loading and resizing, screen text drawing, ring motion blur, and ship and projectile
 * collision checks. Sector queries read mRingWorld.mRingSectors and mDrillerManager.mDrillers with
 * the same sector index. The voice-over methods play cues through mcAudioManager from
 * mAudioCameraObject and record the last cue in mVoiceOverAudioNotToBeTrumped. DrawText opens one
 * sprite batch and passes it to whichever screen matches mGameState. The collision methods compare
 * distances with fixed radii and send hits to PlayerDies, StartBoost or the pickup counters.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Net;

// Mark: SunBurn
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace Orbitron
{
    public partial class OrbitronGame : Microsoft.Xna.Framework.Game
    {
        // Mark: Lens Flares
        public void SetLensFlareActiveState_ForSectors(int lens_idx, bool state) {
            // Flare slot 1 is the one switched. lens_idx is used only as a sector index, so the
            // flare is placed at that sector's position; for example, lens_idx 2 puts it on sector
            // 2.
            mLensFlares[1].mIsActive = state;
            mLensFlares[1].mLensFlarePos = GetRingSectorPosition(lens_idx);
        }
        public void SetLensFlareActiveState_ForShipsEngine(bool state) {
            // Flare slot 4 is switched here, and its position is left unchanged.
            mLensFlares[4].mIsActive = state;
        }


        // Mark: Ring Sectors API
        public IAudioEmitter GetAudioCameraObject() {
            return mAudioCameraObject;
        }
        public bool IsRingSectorActive(int sector) {
            // sector indexes mRingSectors directly. It must be within that collection's range or
            // the lookup throws, and the same holds for every sector query below.
            return mRingWorld.mRingSectors[sector].IsActive();
        }

        public ObjectEntity GetRingWorld() {
            return mRingWorld;
        }
        public Vector3 GetRingSectorPosition(int sector) {
            return mRingWorld.mRingSectors[sector].Position;
        }

        public float GetRingSectorHealth(int sector) {
            return mRingWorld.mRingSectors[sector].GetHealth();
        }

        public bool IsRingSectorDead(int sector) {
            // A sector counts as dead only when its health equals exactly 0.0f. Any other value,
            // even a tiny positive one, reports it as alive.
            if (mRingWorld.mRingSectors[sector].GetHealth() != 0.0f) {
                return false;
            }

            return true;
        }

        public bool IsRingSectorUnderAttack(int sector)
        {
            // Drillers share the ring sectors' numbering, so driller n is the one that can attack
            // sector n. Only the DRILLER_DRILLING state counts as an attack.
            if (mDrillerManager.mDrillers[sector].mState == Driller.Actions.DRILLER_DRILLING)
            {
                return true;
            }

            return false;
        }

        public Vector3 GetSectorsAmbientAudioPosition(int sector) 
        {
            // Returns the sector's ambient audio position, which need not be the same as its
            // Position.
            return mRingWorld.mRingSectors[sector].GetAmbientAudioPosition();
        }

        public IAudioEmitter GetRingSector(int sector)
        {
            // The sector object itself is returned, typed as an IAudioEmitter, so callers can use
            // it as a 3D cue source.
            return mRingWorld.mRingSectors[sector];
        }

        // Audio Stuff
        public void PlayAudio_SectorUnderAttack(int sector) {
            // No sector voice-over starts once the game is over.
            if (IsGameOver()) {
                return;
            }

            // Multiplier audio is stopped first, even when the sector cue is already playing and
            // will not be restarted.
            StopAllMultiplierAudio();

            // The cue starts only if that same cue isn't already playing, so calling this every
            // frame doesn't stack copies. It plays from the camera emitter, not from the sector.
            if (!mcAudioManager.IsPlaying(mSectorUnderAttackAudioStrings[sector])) {
                mcAudioManager.Play3DCue(mSectorUnderAttackAudioStrings[sector], mAudioCameraObject);
                // Records this cue as the current voice-over that other audio should not override.
                mVoiceOverAudioNotToBeTrumped = mSectorUnderAttackAudioStrings[sector];
            }
        }

        public void PlayAudio_SectorCritical(int sector) {
            if (IsGameOver()) {
                return;
            }

            // Same gating as PlayAudio_SectorUnderAttack, but it uses the critical cue table.
            StopAllMultiplierAudio();

            if (!mcAudioManager.IsPlaying(mSectorCriticalAudioStrings[sector])) {
                mcAudioManager.Play3DCue(mSectorCriticalAudioStrings[sector], mAudioCameraObject);
                mVoiceOverAudioNotToBeTrumped = mSectorCriticalAudioStrings[sector];
            }
        }

        public void PlayAudio_SectorDestroyed(int sector) {
            if (IsGameOver()) {
                return;
            }

            // Same gating again, using the destroyed cue table.
            StopAllMultiplierAudio();

            if (!mcAudioManager.IsPlaying(mSectorDestroyedAudioStrings[sector])) {
                mcAudioManager.Play3DCue(mSectorDestroyedAudioStrings[sector], mAudioCameraObject);
                mVoiceOverAudioNotToBeTrumped = mSectorDestroyedAudioStrings[sector];
            }
        }

        public string GetSectorNameFromNumber(int sector) {
            // Maps 0, 1, 2 and 3 to A, B, C and D. Any other number, such as 4 or -1, fails every
            // test and keeps the default "A".
            string sector_name = "A";

            if (sector == 0) sector_name = "A";
            if (sector == 1) sector_name = "B";
            if (sector == 2) sector_name = "C";
            if (sector == 3) sector_name = "D";

            return sector_name;
        }

        public void JustLoadObjectProperly(ref Texture2D file_object, string file_path) {
            // Clearing the reference only drops the caller's handle before the reload. Nothing is
            // disposed here.
            if (file_object != null)
                 file_object = null;

             // Hi-def mode loads a sibling asset with an _HD suffix; for example, "Textures/Logo"
             // becomes "Textures/Logo_HD".
             if (ShouldUseHiDefAssets())
             {
                 file_path += "_HD";
             }

             file_object = Content.Load<Texture2D>(file_path);
        }

        public void JustScaleLoadedObjectProperly(ref Texture2D file_object) {
            int width = 0;
            int height = 0;

            // The target size comes from resolution helpers chosen by the same hi-def test used
            // when loading. file_object must already hold a loaded texture, because its Width and
            // Height are read.
            if (ShouldUseHiDefAssets()) {
                width = CalculateWidthBasedOnResolution_ForHighResTextures(file_object.Width);
                height = CalculateHeightBasedOnResolution_ForHighResTextures(file_object.Height);
            }
            else {
                width = CalculateWidthBasedOnResolution_ForLowResTextures(file_object.Width);
                height = CalculateHeightBasedOnResolution_ForLowResTextures(file_object.Height);
            }

            // The render target takes the back buffer's format, multisample count and usage, has
            // no mipmaps, and has a 24-bit depth buffer.
            PresentationParameters pp = GraphicsDevice.PresentationParameters;
            RenderTarget2D myRenderTarget = new RenderTarget2D(
                                                 GraphicsDevice,
                                                 width, height,
                                                 false, pp.BackBufferFormat,
                                                 DepthFormat.Depth24,
                                                 pp.MultiSampleCount,
                                                 pp.RenderTargetUsage);

            var destinationRectangle = new Rectangle(0, 0, width, height);

            // Draws the source stretched to fill width by height on the render target.
            // SetRenderTarget(null) then restores the back buffer, so later drawing goes to the
            // screen again.
            GraphicsDevice.SetRenderTarget(myRenderTarget);
            mcSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            mcSpriteBatch.Draw(file_object,
                destinationRectangle, 
                null, Color.White);
            mcSpriteBatch.End();
            GraphicsDevice.SetRenderTarget(null);

            // RenderTarget2D derives from Texture2D, so the resized copy replaces the caller's
            // texture, and this method no longer refers to the loaded original.
            file_object = myRenderTarget;
        }

        private void DrawText(GraphicsDeviceManager graphics)
        {
            Color button_inactive_color = Color.WhiteSmoke;
            Color button_active_color = Color.White;
            Color debug_warning_color = Color.Red;

            // When letterboxing is required, every string below is drawn through
            // mLETTERBOX_Transform so the text lines up with the letterboxed picture.
            if (mLETTERBOXING_LetterboxingRequired == true)
            {
                mcSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, null, null, null, null, mLETTERBOX_Transform);
            }
            else
            {
                mcSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            }

            // While the nag screen is active, its text replaces all normal screen text.
            if (!IsNagScreenActive())
            {
                // Exactly one screen draws its text. Any state not listed falls to the final
                // branch, which draws gameplay text.
                if (mGameState == Actions.GAMESTATE_SPLASH_SCREEN)
                {
                    mSplashScreen.DrawText(mGraphics, mcSpriteBatch);
                }
                else if (mGameState == Actions.GAMESTATE_MAIN_MENU)
                {
                    mMainMenu.DrawText(mGraphics, mcSpriteBatch);
                }
                else if (mGameState == Actions.GAMESTATE_SHIP_SELECT_MENU)
                {
                    mShipSelectMenu.DrawText(mGraphics, mcSpriteBatch);
                }
                else if (mGameState == Actions.GAMESTATE_CREDITS)
                {
                    mCredits.DrawText(mGraphics, mcSpriteBatch);
                }
                else // mGameState == Actions.GAMESTATE_GAME
                {
                    mReplaySystem.DrawText(mGraphics, mcSpriteBatch, mcFont_12);

                    mHUD.DrawText(mGraphics, mcSpriteBatch);
                }

                // Only show the pause menu after the Global Assets have been loaded
                if (mGlobalAssetsLoaded)
                {
                    mPauseMenu.DrawText(mGraphics, mcSpriteBatch);
                }

                // Because the batch is Immediate, these gameplay overlays draw in call order,
                // after and therefore above the pause menu text.
                if (mGameState == Actions.GAMESTATE_GAME)
                {
                    mWaveManager.DrawText(mGraphics, mcSpriteBatch);
                    mSpawnManager.DrawText(mGraphics, mcSpriteBatch, mcFont_12);

                    mGameModeManager.DrawText(mGraphics, mcSpriteBatch, mcFont_24);

                    mAchievementManager.DrawText(mGraphics, mcSpriteBatch);
                }

                // Save/load and fade text are drawn after the gameplay text, so they sit above it.
                if (mGlobalAssetsLoaded)
                    mSaveLoadManager.DrawText(mGraphics, mcSpriteBatch, mcFont_12);

                if (mGlobalAssetsLoaded)
                    mFadeToBlackSystem.DrawText(mGraphics, mcSpriteBatch, mcFont_24);
            }
            else
            {
                if (mGlobalAssetsLoaded)
                    mNagScreen.DrawText(mGraphics, mcSpriteBatch);
            }

            // The debug menu, watermark and console line are drawn in every state, including over
            // the nag screen.
            mDebugMenu.DrawText(mGraphics, mcSpriteBatch, mcFont_12);

            DrawWatermarkInfo();

            // Draw Console Info
            mcSpriteBatch.DrawString(mcFont_14, gConsolePrint_String, new Vector2(gConsolePrint_XPos, gConsolePrint_YPos), Color.Yellow);

            // A single End closes the batch for every branch above.
            mcSpriteBatch.End();
        }
        private void DrawDebugTextToFindSluggishness() {
            // Must be called between a sprite batch's Begin and End. Lines start at (30, 400) and
            // move down 18 pixels each.
            float x_pos = 30.0f;
            float y_pos = 400.0f;
            string sluggish_str = "";

            if (mIsRunningSlowly)
                sluggish_str = "IsRunningSlowly = true";
            else
                sluggish_str = "IsRunningSlowly = false";

            mcSpriteBatch.DrawString(mcFont_12, sluggish_str, new Vector2(x_pos, y_pos), Color.Yellow);
            y_pos += (18);
            sluggish_str = "Update Frame: " + mCurrentUpdateFrame;
            mcSpriteBatch.DrawString(mcFont_12, sluggish_str, new Vector2(x_pos, y_pos), Color.Yellow);
            y_pos += (18);
            sluggish_str = "Updates Per Frame: " + mUpdatesPerFrame;
            mcSpriteBatch.DrawString(mcFont_12, sluggish_str, new Vector2(x_pos, y_pos), Color.Yellow);

            // The counters are zeroed once shown, so each figure covers the time since the
            // previous call. For example, 3 updates between two calls shows 3, and counting then
            // restarts at 0.
            mUpdatesPerFrame = 0;

            y_pos += (18);
            sluggish_str = "Milliseconds Per Frame: " + mMillisecondsPerFrame;
            mcSpriteBatch.DrawString(mcFont_12, sluggish_str, new Vector2(x_pos, y_pos), Color.Yellow);

            mMillisecondsPerFrame = 0;

            y_pos += (18);
            sluggish_str = "Draw Frame: " + mCurrentDrawFrame;
            mcSpriteBatch.DrawString(mcFont_12, sluggish_str, new Vector2(x_pos, y_pos), Color.Yellow);
            y_pos += (18);
            sluggish_str = "Draws Per Frame: " + mDrawsPerFrame;
            mcSpriteBatch.DrawString(mcFont_12, sluggish_str, new Vector2(x_pos, y_pos), Color.Yellow);
            y_pos += (18);

            // Reports whether the slow-running SunBurn settings are in force.
            if (mSunburnSettingsSetForRunningSlowly == false)
                sluggish_str = "Sunburn Preferences: Default";
            else
                sluggish_str = "Sunburn Preferences: Shadows Disabled";

            mcSpriteBatch.DrawString(mcFont_12, sluggish_str, new Vector2(x_pos, y_pos), Color.Yellow);

            mDrawsPerFrame = 0;
        }
        private void DrawWatermarkInfo()
        {
        }

        private void CheckForShipCollisions(GameTime game_time)
        {
            // Tests in a fixed order and returns after the first collision it handles, so at most
            // one hit is resolved per call. The order is boostgates, then swords, then, on even
            // update frames only, drillers, enemies, power cells, atoms and quarks.
            Vector3 ship_pos = mSpaceShip.Position;

            // BoostGate Collisions
            int i = 0;
            if (IsShipBeingBoostgated() == false)
            {
                // Gate tests use the MeshToObject translation of each first mesh, not the entity
                // Position, for both the ship and the gates.
                Matrix matrix1 = mSpaceShip.SceneObject.RenderableMeshes[0].MeshToObject;
                Vector3 matrixPos = matrix1.Translation;
                for (i = 0; i < mBoostgates.Count; i ++)
                {
                    // Inactive or invincible gates are passed through without a boost.
                    if (mBoostgates[i].IsActive() && !mBoostgates[i].IsInvincible())
                    {
                        Matrix matrix2 = mBoostgates[i].SceneObject.RenderableMeshes[0].MeshToObject;
                        Vector3 otherPos = matrix2.Translation;
                        float dist = Vector3.Distance(matrixPos, otherPos);
                        // The first gate inside RADIUS_BOOSTGATE starts the boost and ends the
                        // whole check, so swords and enemies aren't tested in this call. Motion
                        // blur is not switched on after game over.
                        if (dist < RADIUS_BOOSTGATE) 
                        {
                            StartBoost(game_time);
                            if (!IsGameOver()) {
                                EnableMotionBlurOnRing();
                            }
                            return;
                        }
                    }
                }
            }
            
            // Mark: Swords
            i = 0;
            for (; i < mSwords.Count; i++)
            {
                if (mSwords[i].IsActive())
                {
                    Vector3 center = mSwords[i].Position;

                    // The sword is treated as a line along its world Down axis, reaching 4800
                    // units each side of its centre. It is tested against a sphere of half the
                    // ship radius around the ship.
                    Vector3 up = mSwords[i].SceneObject.RenderableMeshes[0].World.Down;
                    Vector3 longUpVector = center + (up * 4800.0f);
                    Vector3 longDownVector = center - (up * 4800.0f);

                    if (LineIntersectPoint(longUpVector, longDownVector, ship_pos, RADIUS_SPACESHIP / 2.0f))
                    {

                        // The sword is disabled only when it passes IsValidTimeToDie. The ship
                        // then dies if it can, or else just plays the invincible-collision sound.
                        if (mSwords[i].IsValidTimeToDie())
                        {
                            ResetDebugLine();
                            mSwords[i].Disable();
                            if (mSpaceShip.IsValidTimeToDie())
                            {
                                PlayerDies(game_time);
                                return;
                            }
                            else
                            {
                                mcAudioManager.PlayPlayerShipCollidedWhileInvincibleSFX();
                                return;
                            }
                        }
                    }
                }
            }

            // Mark: Spaceship Collisions
            if (mCurrentUpdateFrame % 2 == 0)
            {
                // This block runs only on even update frames, for example frames 10 and 12 but not
                // 11.
                if (IsGuardianMode()) {
                    // In guardian mode the driller manager checks its own collisions with the
                    // ship. A true result means it handled a hit, so nothing else is checked.
                    if (mDrillerManager.CheckCollisions_AgainstShip(game_time, mSpaceShip, ship_pos)) {
                        return;
                    }
                }

                i = 0;
                for (; i < mRecons.Count; i++)
                {
                    // Each enemy loop follows one pattern: the distance must be strictly below
                    // that enemy's radius, and the enemy is disabled only if IsValidTimeToDie. The
                    // ship then dies or plays the invincible sound, and the method returns. An
                    // enemy inside the radius that isn't ready to die is skipped, and the loop
                    // goes on.
                    if (mRecons[i].IsActive())
                    {
                        Vector3 reconPos = mRecons[i].Position;
                        float dist = Vector3.Distance(ship_pos, reconPos);
                        if (dist < RADIUS_RECON)
                        {
                            if (mRecons[i].IsValidTimeToDie())
                            {
                                mRecons[i].Disable();
                                if (mSpaceShip.IsValidTimeToDie())
                                {
                                    PlayerDies(game_time);
                                    return;
                                }
                                else
                                {
                                    mcAudioManager.PlayPlayerShipCollidedWhileInvincibleSFX();
                                    return;
                                }
                            }
                        }
                    }
                }

                i = 0;
                for (; i < mFighters.Count; i++)
                {
                    if (mFighters[i].IsActive())
                    {
                        Vector3 fighterPos = mFighters[i].Position;
                        float dist = Vector3.Distance(ship_pos, fighterPos);
                        if (dist < RADIUS_FIGHTER)
                        {
                            if (mFighters[i].IsValidTimeToDie())
                            {
                                mFighters[i].Disable();
                                if (mSpaceShip.IsValidTimeToDie())
                                {
                                    PlayerDies(game_time);
                                    return;
                                }
                                else
                                {
                                    mcAudioManager.PlayPlayerShipCollidedWhileInvincibleSFX();
                                    return;
                                }
                            }
                        }
                    }
                }

                // Scanners are ship hazards only outside guardian mode.
                if (!IsGuardianMode()) {
                    i = 0;
                    for (; i < mScanners.Count; i++) {
                        if (mScanners[i].IsActive()) {
                            Vector3 scannerPos = mScanners[i].Position;
                            float dist = Vector3.Distance(ship_pos, scannerPos);
                            if (dist < RADIUS_SCANNER) {
                                if (mScanners[i].IsValidTimeToDie()) {
                                    mScanners[i].Disable();
                                    if (mSpaceShip.IsValidTimeToDie()) {
                                        PlayerDies(game_time);
                                        return;
                                    }
                                    else {
                                        mcAudioManager.PlayPlayerShipCollidedWhileInvincibleSFX();
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }

                i = 0;
                for (; i < mCarriers.Count; i++)
                {
                    if (mCarriers[i].IsActive())
                    {
                        Vector3 carrierPos = mCarriers[i].Position;
                        float dist = Vector3.Distance(ship_pos, carrierPos);
                        if (dist < RADIUS_CARRIER)
                        {
                            if (mCarriers[i].IsValidTimeToDie())
                            {
                                mCarriers[i].Disable();
                                if (mSpaceShip.IsValidTimeToDie())
                                {
                                    PlayerDies(game_time);
                                    return;
                                }
                                else
                                {
                                    mcAudioManager.PlayPlayerShipCollidedWhileInvincibleSFX();
                                    return;
                                }
                            }
                        }
                    }
                }

                i = 0;
                for (; i < mScouts.Count; i++)
                {
                    if (mScouts[i].IsActive())
                    {
                        Vector3 scoutPos = mScouts[i].Position;
                        float dist = Vector3.Distance(ship_pos, scoutPos);
                        if (dist < RADIUS_SCOUT)
                        {
                            if (mScouts[i].IsValidTimeToDie())
                            {
                                mScouts[i].Disable();
                                if (mSpaceShip.IsValidTimeToDie())
                                {
                                    PlayerDies(game_time);
                                    return;
                                }
                                else
                                {
                                    mcAudioManager.PlayPlayerShipCollidedWhileInvincibleSFX();
                                    return;
                                }
                            }
                        }
                    }
                }

                i = 0;
                for (; i < mPowerCells.Count; i++)
                {
                    if (mPowerCells[i].IsActive())
                    {
                        Vector3 powercellPos = mPowerCells[i].Position;
                        float dist = Vector3.Distance(ship_pos, powercellPos);
                        // Power cells never kill. Touching one plays the pickup cue, disables it,
                        // counts it and returns, so only one cell is collected per call.
                        if (dist < RADIUS_POWERCELL)
                        {
                            mcAudioManager.Play3DCue(AUDIO_STRING__SND_PowerCells_Pickup, mAudioCameraObject);

                            mPowerCells[i].Disable();
                            IncrementPowerCellsPickedUp();
                            return;
                        }
                    }
                }

                // Mark: Atom
                i = 0;
                for (; i < mAtoms.Count; i++)
                {

                    // Only works because all atom entities are the same size
                    float atomBoundingSphere = mAtoms[0].SceneObject.ObjectBoundingSphere.Radius;

                    if (mAtoms[i].IsActive())
                    {
                        Vector3 atomPos = mAtoms[i].Position;
                        float dist = Vector3.Distance(ship_pos, atomPos);
                        if (dist < RADIUS_ATOM)
                        {
                            if (mAtoms[i].IsValidTimeToDie())
                            {
                                mAtoms[i].Disable();
                                // A destroyed atom also breaks apart at its ring offset, whether
                                // or not the ship then dies.
                                mAtoms[i].BreakApart(game_time, mAtoms[i].mObjectToRingPosOffset);
                                if (mSpaceShip.IsValidTimeToDie())
                                {
                                    PlayerDies(game_time);
                                    return;
                                }
                                else
                                {
                                    mcAudioManager.PlayPlayerShipCollidedWhileInvincibleSFX();
                                    return;
                                }
                            }
                        }
                    }
                }

                // Mark: Quark
                i = 0;
                for (; i < mQuarks.Count; i++)
                {
                    if (mQuarks[i].IsActive())
                    {
                        Vector3 quarkPos = mQuarks[i].Position;
                        float dist = Vector3.Distance(ship_pos, quarkPos);
                        if (dist < RADIUS_QUARK)
                        {
                            if (mQuarks[i].IsValidTimeToDie())
                            {
                                mQuarks[i].Disable();
                                if (mSpaceShip.IsValidTimeToDie())
                                {
                                    PlayerDies(game_time);
                                    return;
                                }
                                else
                                {
                                    mcAudioManager.PlayPlayerShipCollidedWhileInvincibleSFX();
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }
        private void IncrementPowerCellsPickedUp()
        {
            // Each pickup is counted by both the ship and the achievement manager.
            mSpaceShip.IncrementPowerCellsPickedUp();
            mAchievementManager.IncrementPowerCellsPickedUp();
        }
        private void StartBoost(GameTime game_time)
        {
            // The boost is started on the ship and also reported to the achievement manager.
            mSpaceShip.StartBoost(game_time);
            mAchievementManager.StartBoost();
        }
        public void IncrementNumberOfDrillsKilled() 
        {
            // Each driller kill is counted by both the driller manager and the achievement
            // manager.
            mDrillerManager.IncrementNumberOfDrillsKilled();
            mAchievementManager.IncrementNumberOfDrillsKilled();
        }
        public void EnableMotionBlurOnRing() {
            // Motion blur is never enabled while the slow-running SunBurn settings are in force.
            if (mSunburnSettingsSetForRunningSlowly) {
                return;
            }

            // Also skipped when there is no blur object, or when it is already active and enabled.
            // mMotionBlurDefaultEffect is therefore captured once per enable, not on every gate
            // hit.
            if (mMotionBlur == null || (mMotionBlurIsActive && mMotionBlur.Enabled)) {
                return;
            }

            mMotionBlur.ModelEntities[mRingWorld.Model].CurrentMaskAmount = 1.0f;
            mMotionBlur.Enabled = true;
            mMotionBlurIsActive = true;

            // The ring's first mesh effect is saved so DisableMotionBlurOnRing can restore it
            // later.
            mMotionBlurDefaultEffect = mRingWorld.ModelMesh.Effects[0];
        }
        public void DisableMotionBlurOnRing() {
            // Returns early only when both the flag and the blur object say blur is off. If either
            // one is on, both are reset.
            if (mMotionBlur == null || (!mMotionBlurIsActive && !mMotionBlur.Enabled)) {
                return;
            }

            mMotionBlur.ModelEntities[mRingWorld.Model].CurrentMaskAmount = 0.0f;
            mMotionBlur.Enabled = false;
            mMotionBlurIsActive = false;

            // Puts the saved ring effect back on all blur entities. If blur was never enabled,
            // there is nothing saved to restore.
            if (mMotionBlurDefaultEffect != null) {
                mMotionBlur.SetAllEntityEffects(mMotionBlurDefaultEffect);
            }
        }

       
        public bool IsMotionBlurActive() {
            return mMotionBlurIsActive;
        }

        // Mark: Projectile Collisions
        private void CheckForProjectileCollisions(GameTime game_time) 
        {
            // Reset to -1 before any helper call in this pass.
            mShipProjectile_CollisionIndex = -1;
            float mult = 1.0f;
            bool is_powershot = false;

            int i = 0;
            for (; i < mSpaceShip.mProjectiles.Count; i++) {
                if (mSpaceShip.mProjectiles[i].IsActive()) {
                    Vector3 center = mSpaceShip.mProjectiles[i].Position;
                    // Normal shots pass a multiplier of 1 and powershots 2.5. The two loops'
                    // indexes overlap, so the helper tells them apart by is_powershot.
                    mult = 1.0f;
                    is_powershot = false;

                    CheckForProjectileCollisions_Helper(game_time, i, center, mult, is_powershot);
                }
            }
            
            i = 0;
            // Walks every powershot slot up to the maximum and skips the inactive ones.
            for (; i < mSpaceShip.GetMaxPowershots(); i++)
            {
                if (mSpaceShip.GetIsPowerShotActive(i))
                {
                    Vector3 center = mSpaceShip.GetPowerShotPos(i);
                    mult = 2.5f;
                    is_powershot = true;

                    CheckForProjectileCollisions_Helper(game_time, i, center, mult, is_powershot);
                }
            }

            // Did the boost of the powershots collide with anything?  If so, kill the player
            Vector3 ship_transform = mSpaceShip.Position;

            i = 0;
            for (; i < mSpaceShip.GetMaxPowershots(); i++) {
                if (mSpaceShip.GetIsPowerShotActive(i)) {              
                    // A powershot can hit its own ship only after it has covered more than 0.03,
                    // so a shot just fired from the ship doesn't count. The hit radius is twice
                    // the ship radius.
                    if (mSpaceShip.GetPowerShotDistanceCovered(i) > 0.03f) {
                        Vector3 powershot_pos = mSpaceShip.GetPowerShotPos(i);
                        float dist = Vector3.Distance(ship_transform, powershot_pos);
                        mult = 2.0f;
                        if (dist < RADIUS_SPACESHIP * mult) {
                            if (mSpaceShip.IsValidTimeToDie()) {
                                PlayerDies(game_time);
                                // break ends the powershot loop after the first hit.
                                break;
                            }
                            else {
                                mcAudioManager.PlayPlayerShipCollidedWhileInvincibleSFX();
                                break;
                            }
                        }
                    }
                }
            }

            // Scanner Projectile
            if (!IsGuardianMode()) {
                i = 0;
                for (; i < mScanners.Count; i++) {
                    // Here break leaves only the inner projectile loop, so the remaining scanners'
                    // projectiles are still checked in the same call.
                    for (int j = 0; j < mScanners[i].mScannerProjectiles.Count; j++) {
                        if (mScanners[i].mScannerProjectiles[j].IsActive()) {
                            Vector3 projectilePos = mScanners[i].mScannerProjectiles[j].Position;
                            float dist = Vector3.Distance(ship_transform, projectilePos);
                            mult = 1.0f;
                            if (dist < RADIUS_SPACESHIP * mult) {
                                // The projectile is told of the hit before the ship's fate is
                                // decided, so this happens even while the ship is invincible.
                                mScanners[i].mScannerProjectiles[j].CollisionWithShip();
                                if (mSpaceShip.IsValidTimeToDie()) {
                                    PlayerDies(game_time);
                                    break;
                                }
                                else {
                                    mcAudioManager.PlayPlayerShipCollidedWhileInvincibleSFX();
                                    break;
                                }
                            }
                        }
                    }
                }
            }


        }

    }

}
