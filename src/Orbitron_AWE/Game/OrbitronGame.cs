/****  New code for .NET Framework 4.0  ****/

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Runtime;


#if DEBUG
using System.IO;
#endif //DEBUG

using DPSF;
using DPSF.ParticleSystems;

#if WINDOWS
#endif //WINDOWS

#if XBOX360
using Microsoft.Xna.Framework.Net;
using EasyStorage;
using FileMode = System.IO.FileMode;
#endif //XBOX360


namespace Orbitron
{
    public partial class OrbitronGame : Game
    {

        #region Game Specific Logic

        public void UnlockFrameRate() { IsFixedTimeStep = false; mGraphics.SynchronizeWithVerticalRetrace = false; }


        public float GetFrameBasedTimer(GameTime game_time, float timer)
        {
            return ((float)((float)(timer * game_time.ElapsedGameTime.TotalMilliseconds * 0.0625) / 2.0f));
        }



        public bool GetIsDrillerActive(int index) { if (index < MAX_DRILLERS) { return mDrillerManager.mDrillers[index].IsActive(); } return false; }
        public bool GetIsDrillerDrilling(int index) { if (index < MAX_DRILLERS) { return mDrillerManager.mDrillers[index].mState == Driller.Actions.DRILLER_DRILLING; } return false; }
        public float GetDrillerHorizPosOffset(int index) { if (index < MAX_DRILLERS) { return mDrillerManager.mDrillers[index].mObjectToRingPosOffset; } return 0.0f; }
        public float GetDrillerVertPos(int index) { if (index < MAX_DRILLERS) { return mDrillerManager.mDrillers[index].Position.Y; } return 0.0f; }
        public int GetNextSectorUnderAttack() { return mDrillerManager.GetNextSectorUnderAttack(); }

        public bool GetIsReconActive(int index) { if (index < MAX_RECONS) { return mRecons[index].IsActive(); } return false; }
        public float GetReconHorizPosOffset(int index) { if (index < MAX_RECONS) { return mRecons[index].mObjectToRingPosOffset; } return 0.0f; }
        public float GetReconVertPos(int index) { if (index < MAX_RECONS) { return mRecons[index].Position.Y; } return 0.0f; }
        public bool GetIsReconMovingLeft(int index) { if (index < MAX_RECONS) { return mRecons[index].IsMovingLeft(); } return false; }

        public bool GetIsFighterActive(int index) { if (index < MAX_FIGHTERS) { return mFighters[index].IsActive(); } return false; }
        public float GetFighterHorizPosOffset(int index) { if (index < MAX_FIGHTERS) { return mFighters[index].mObjectToRingPosOffset; } return 0.0f; }
        public float GetFighterVertPos(int index) { if (index < MAX_FIGHTERS) { return mFighters[index].Position.Y; } return 0.0f; }
        public bool GetIsFighterMovingLeft(int index) { if (index < MAX_FIGHTERS) { return mFighters[index].IsMovingLeft(); } return false; }

        public bool GetIsScoutActive(int index) { if (index < MAX_SCOUTS) { return mScouts[index].IsActive(); } return false; }
        public float GetScoutHorizPosOffset(int index) { if (index < MAX_SCOUTS) { return mScouts[index].mObjectToRingPosOffset; } return 0.0f; }
        public float GetScoutVertPos(int index) { if (index < MAX_SCOUTS) { return mScouts[index].Position.Y; } return 0.0f; }
        public bool GetIsScoutMovingLeft(int index) { if (index < MAX_SCOUTS) { return mScouts[index].IsMovingLeft(); } return false; }

        public bool GetIsScannerActive(int index) { if (index < MAX_SCANNERS) { return mScanners[index].IsActive(); } return false; }
        public float GetScannerHorizPosOffset(int index) { if (index < MAX_SCANNERS) { return mScanners[index].mObjectToRingPosOffset; } return 0.0f; }
        public float GetScannerVertPos(int index) { if (index < MAX_SCANNERS) { return mScanners[index].Position.Y; } return 0.0f; }
        public bool GetIsScannerMovingLeft(int index) { if (index < MAX_SCANNERS) { return mScanners[index].IsMovingLeft(); } return false; }

        public bool GetIsCarrierActive(int index) { if (index < MAX_CARRIERS) { return mCarriers[index].IsActive(); } return false; }
        public float GetCarrierHorizPosOffset(int index) { if (index < MAX_CARRIERS) { return mCarriers[index].mObjectToRingPosOffset; } return 0.0f; }
        public float GetCarrierVertPos(int index) { if (index < MAX_CARRIERS) { return mCarriers[index].Position.Y; } return 0.0f; }
        public bool GetIsCarrierMovingLeft(int index) { if (index < MAX_CARRIERS) { return mCarriers[index].IsMovingLeft(); } return false; }

        public bool GetIsAtomActive(int index) { if (index < MAX_ATOMS) { return mAtoms[index].IsActive(); } return false; }
        public float GetAtomHorizPosOffset(int index) { if (index < MAX_ATOMS) { return mAtoms[index].mObjectToRingPosOffset; } return 0.0f; }
        public float GetAtomVertPos(int index) { if (index < MAX_ATOMS) { return mAtoms[index].Position.Y; } return 0.0f; }
        public bool GetIsAtomMovingLeft(int index) { if (index < MAX_ATOMS) { return mAtoms[index].IsMovingLeft(); } return false; }

        public bool GetIsQuarkActive(int index) { if (index < MAX_QUARKS) { return mQuarks[index].IsActive(); } return false; }
        public float GetQuarkHorizPosOffset(int index) { if (index < MAX_QUARKS) { return mQuarks[index].mObjectToRingPosOffset; } return 0.0f; }
        public float GetQuarkVertPos(int index) { if (index < MAX_QUARKS) { return mQuarks[index].Position.Y; } return 0.0f; }
        public bool GetIsQuarkMovingLeft(int index) { if (index < MAX_QUARKS) { return mQuarks[index].IsMovingLeft(); } return false; }

        public bool GetIsSwordActive(int index) { if (index < MAX_SWORDS) { return mSwords[index].IsActive(); } return false; }
        public float GetSwordHorizPosOffset(int index) { if (index < MAX_SWORDS) { return mSwords[index].mObjectToRingPosOffset; } return 0.0f; }
        public float GetSwordVertPos(int index) { if (index < MAX_SWORDS) { return mSwords[index].Position.Y; } return 0.0f; }
        public bool GetIsSwordMovingLeft(int index) { if (index < MAX_SWORDS) { return mSwords[index].IsMovingLeft(); } return false; }


        public void DestroyAllActiveEnemies(bool regradless_of_radius, float within_this_radius, Vector3 from_this_point, float attacker_pos_offset, bool add_points_and_spawn_powercells, bool with_explosion_effect, GameTime game_time)
        {
            int i = 0;
            i = 0; for (; i < MAX_DRILLERS; i++) { if (mDrillerManager.mDrillers[i].IsActive() && mDrillerManager.mDrillers[i].IsValidTimeToDie()) { Vector3 pos = mDrillerManager.mDrillers[i].Position; if (regradless_of_radius == false) { float dist = Vector3.Distance(from_this_point, pos); if (dist > within_this_radius) continue; } if (add_points_and_spawn_powercells) { AddPointsAndSpawnPowerCells(POINTS_FOR_KILLING_DRILLER, 3, pos, attacker_pos_offset, mDrillerManager.mDrillers[i].mObjectToRingPosOffset, game_time); } if (with_explosion_effect) { Do_BlastWave_DrillerKilled(pos); Do_EnemyDeath_Effect(pos, Color.Brown); } mDrillerManager.mDrillers[i].Disable(); IncrementNumberOfDrillsKilled(); } }
            i = 0; for (; i < MAX_RECONS; i++) { if (mRecons[i].IsActive() && mRecons[i].IsValidTimeToDie()) { Vector3 pos = mRecons[i].Position; if (regradless_of_radius == false) { float dist = Vector3.Distance(from_this_point, pos); if (dist > within_this_radius) continue; } if (add_points_and_spawn_powercells) { AddPointsAndSpawnPowerCells(POINTS_FOR_KILLING_RECON, 1, pos, attacker_pos_offset, mRecons[i].mObjectToRingPosOffset, game_time); } if (with_explosion_effect) Do_EnemyDeath_Effect(pos, Color.Brown); mRecons[i].Disable(); } }
            i = 0; for (; i < MAX_ATOMS; i++) { if (mAtoms[i].IsActive() && mAtoms[i].IsValidTimeToDie()) { Vector3 pos = mAtoms[i].Position; if (regradless_of_radius == false) { float dist = Vector3.Distance(from_this_point, pos); if (dist > within_this_radius) continue; } if (add_points_and_spawn_powercells) { AddPointsAndSpawnPowerCells(100, 1, pos, attacker_pos_offset, mAtoms[i].mObjectToRingPosOffset, game_time); for (int scatter = 0; scatter < 3; scatter++) { AddPointsAndSpawnPowerCells(50, 1, pos, attacker_pos_offset, mAtoms[i].mObjectToRingPosOffset, game_time); } } if (with_explosion_effect) Do_EnemyDeath_Effect(pos, Color.Red); mAtoms[i].Disable(); } }
            i = 0; for (; i < MAX_QUARKS; i++) { if (mQuarks[i].IsActive() && mQuarks[i].IsValidTimeToDie()) { Vector3 pos = mQuarks[i].Position; if (regradless_of_radius == false) { float dist = Vector3.Distance(from_this_point, pos); if (dist > within_this_radius) continue; } if (add_points_and_spawn_powercells) { AddPointsAndSpawnPowerCells(50, 1, pos, attacker_pos_offset, mQuarks[i].mObjectToRingPosOffset, game_time); } if (with_explosion_effect) Do_EnemyDeath_Effect(pos, Color.Red); mQuarks[i].Disable(); } }
            i = 0; for (; i < MAX_FIGHTERS; i++) { if (mFighters[i].IsActive() && mFighters[i].IsValidTimeToDie()) { Vector3 pos = mFighters[i].Position; if (regradless_of_radius == false) { float dist = Vector3.Distance(from_this_point, pos); if (dist > within_this_radius) continue; } if (add_points_and_spawn_powercells) { AddPointsAndSpawnPowerCells(100, 1, pos, attacker_pos_offset, mFighters[i].mObjectToRingPosOffset, game_time); } if (with_explosion_effect) Do_EnemyDeath_Effect(pos, Color.Beige); mFighters[i].Disable(); } }
            i = 0; for (; i < MAX_SCANNERS; i++) { if (mScanners[i].IsActive() && mScanners[i].IsValidTimeToDie()) { Vector3 pos = mScanners[i].Position; if (regradless_of_radius == false) { float dist = Vector3.Distance(from_this_point, pos); if (dist > within_this_radius) continue; } if (add_points_and_spawn_powercells) { AddPointsAndSpawnPowerCells(200, 2, pos, attacker_pos_offset, mScanners[i].mObjectToRingPosOffset, game_time); } if (with_explosion_effect) Do_EnemyDeath_Effect(pos, Color.Beige); mScanners[i].Disable(); } }
            i = 0; for (; i < mScanners.Count; i++) { if (mScanners[i] != null) { for (int j = 0; j < mScanners[i].mScannerProjectiles.Count; j++) { if (mScanners[i].mScannerProjectiles[j] != null && mScanners[i].mScannerProjectiles[j].IsActive()) { Vector3 pos = mScanners[i].mScannerProjectiles[j].Position; if (regradless_of_radius == false) { float dist = Vector3.Distance(from_this_point, pos); if (dist > within_this_radius) continue; } mScanners[i].mScannerProjectiles[j].Disable(); } } } }
            i = 0; for (; i < MAX_SCOUTS; i++) { if (mScouts[i].IsActive() && mScouts[i].IsValidTimeToDie()) { Vector3 pos = mScouts[i].Position; if (regradless_of_radius == false) { float dist = Vector3.Distance(from_this_point, pos); if (dist > within_this_radius) continue; } if (add_points_and_spawn_powercells) { AddPointsAndSpawnPowerCells(50, 1, pos, attacker_pos_offset, mScouts[i].mObjectToRingPosOffset, game_time); } if (with_explosion_effect) Do_EnemyDeath_Effect(pos, Color.Green); mScouts[i].Disable(); } }
            i = 0; for (; i < MAX_SWORDS; i++) { if (mSwords[i].IsActive() && mSwords[i].IsValidTimeToDie()) { Vector3 pos = mSwords[i].Position; if (regradless_of_radius == false) { float dist = Vector3.Distance(from_this_point, pos); if (dist > within_this_radius) continue; } if (add_points_and_spawn_powercells) { AddPointsAndSpawnPowerCells(POINTS_FOR_KILLING_SWORD, 3, pos, attacker_pos_offset, mSwords[i].mObjectToRingPosOffset, game_time); } if (with_explosion_effect) Do_EnemyDeath_Effect(pos, Color.White); mSwords[i].Disable(); } }
            i = 0; for (; i < MAX_CARRIERS; i++) { if (mCarriers[i].IsActive() && mCarriers[i].IsValidTimeToDie()) { Vector3 pos = mCarriers[i].Position; if (regradless_of_radius == false) { float dist = Vector3.Distance(from_this_point, pos); if (dist > within_this_radius) continue; } if (add_points_and_spawn_powercells) { AddPointsAndSpawnPowerCells(200, 4, pos, attacker_pos_offset, mCarriers[i].mObjectToRingPosOffset, game_time); } if (with_explosion_effect) Do_EnemyDeath_Effect(pos, Color.White); mCarriers[i].Disable(); Vector3 blast_wave_pos = pos / 10.0f; Do_BlastWave_FullEffect(blast_wave_pos); DestroyAllActiveEnemies(regradless_of_radius, within_this_radius, from_this_point, mCarriers[i].mObjectToRingPosOffset, add_points_and_spawn_powercells, with_explosion_effect, game_time); } }
        }


        private void SetCameraFOV(float fov) { mCameraFOV = fov; }
        public void SetCameraFOVToReach(float fov) { mCameraFOVToReach = fov; }
        private float GetCameraFOV(GameTime game_time) 
        {
            if (mCameraFOVToReach > mCameraFOV + 0.2f)
            {
                mCameraFOV += GetFrameBasedTimer(game_time, 0.2f);
            }
            else if (mCameraFOVToReach < mCameraFOV - 0.2f)
            {
                mCameraFOV -= GetFrameBasedTimer(game_time, 0.2f);
            }

            return mCameraFOV;
        }
        public void ResetCameraFOV() { mCameraFOV = CAMERA_FOV__DEFAULT; mCameraFOVToReach = CAMERA_FOV__DEFAULT; }
        public void ResetReplayCamera() { mReplayCamera = eReplayCameras.REPLAY_CAMERA_GAME_CAM; }
        public void IncrementNextReplayCamera() { 
            mReplayCamera++; if (mReplayCamera == eReplayCameras.Count) mReplayCamera = eReplayCameras.REPLAY_CAMERA_GAME_CAM; }
        public eReplayCameras GetReplayCamera() { return mReplayCamera; }


        public void InitCameraShake() { mCameraShakeInfo.Init(); }
        public tCameraShakeInfo GetCameraShakeInfo() { return mCameraShakeInfo; }



        public void IncrementCurrentLoadingScreenTipsToDisplay() { mMainMenu.IncrementCurrentLoadingScreenTipsToDisplay(); }


        public void MainMenu_DrawFESelector(SpriteBatch sprite_batch, float x_pos, float y_pos) { mMainMenu.DrawFESelector(sprite_batch, x_pos, y_pos); }
        public void UpdateDrawFESelectorTransparency(GameTime game_time) { mMainMenu.UpdateDrawFESelectorTransparency(game_time); }

        public void DrawSelectButtonHUD(SpriteBatch sprite_batch) { mMainMenu.DrawASelectHUD(sprite_batch); }
        public void DrawNavigationButtonsHUD(SpriteBatch sprite_batch) { mMainMenu.DrawUDNavigateHUD(sprite_batch); }
        public void DrawBackButtonHUD(SpriteBatch sprite_batch) { mMainMenu.DrawBBackHUD(sprite_batch); }

        public void Show_PressAToContinueTexture(SpriteBatch sprite_batch) { mMainMenu.Show_PressAToContinueTexture(sprite_batch); }

        public void UpdateLoadingScreenTransparency(GameTime game_time) { mMainMenu.UpdateLoadingScreenTransparency(game_time); }


        public bool IsPlayerDead()
        {
            if (IsReplaySystemRecording() == true)
            {
                return (mPlayerIsDead);
            }
            else
            {
                return (mReplaySystem.GetIsPlayerDead());
            }
        }


        public void GuideIsUp_PauseGame(GameTime game_time)
        {
        }

        public void ControllerDisconnected_PauseGame(GameTime game_time)
        {
        }


        #region Reclaiming Memory

        public void Do_GarbageCollection()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        #endregion

        #endregion
        #region Particle Effect Related

        public void Do_BlastWave_FullEffect(Vector3 pos)
        {
            if (mcExplosionShockwaveParticleSystem == null) return;   // Do nothing if we don't have the particle system
            if (mcExplosionShockwaveParticleSystem.IsInitialized == false) return;   // Do nothing if we don't have the particle system

            mcExplosionShockwaveParticleSystem.ShockwaveTransparency = 0.5f;
            mcExplosionShockwaveParticleSystem.ShockwaveColor = Color.Blue;
            mcExplosionShockwaveParticleSystem.ShockwaveDuration = 0.75f;
            mcExplosionShockwaveParticleSystem.ShockwaveSize = 300;
            mcExplosionShockwaveParticleSystem.ShockwaveZAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveYZNegativeAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveYZAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveYAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveXZNegativeAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveXZAxisEnabled = true;
            mcExplosionShockwaveParticleSystem.ShockwaveXYNegativeAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveXYAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveXAxisEnabled = false;

            mcExplosionShockwaveParticleSystem.mCameraPos = mViewPosition;
            mcExplosionShockwaveParticleSystem.Emitter.PositionData.Position = pos;

            mcExplosionShockwaveParticleSystem.Explode();

            RecordParticleEvent(PARTICLE_EVENT_BLASTWAVE_FULL_EFFECT, pos, mcExplosionShockwaveParticleSystem.ShockwaveColor);
        }

        public void Do_BlastWave_SpawnEffect(Vector3 pos)
        {
            if (mcExplosionShockwaveParticleSystem == null) return;   // Do nothing if we don't have the particle system
            if (mcExplosionShockwaveParticleSystem.IsInitialized == false) return;   // Do nothing if we don't have the particle system

            mcExplosionShockwaveParticleSystem.ShockwaveTransparency = 0.5f;
            mcExplosionShockwaveParticleSystem.ShockwaveColor = Color.PaleVioletRed;
            mcExplosionShockwaveParticleSystem.ShockwaveDuration = 0.6f;
            mcExplosionShockwaveParticleSystem.ShockwaveSize = 15;

            mcExplosionShockwaveParticleSystem.mCameraPos = mViewPosition;
            mcExplosionShockwaveParticleSystem.Emitter.PositionData.Position = pos / 10.0f;

            mcExplosionShockwaveParticleSystem.Explode();

            RecordParticleEvent(PARTICLE_EVENT_BLASTWAVE_SPAWN_EFFECT, pos, mcExplosionShockwaveParticleSystem.ShockwaveColor);
        }

        public void Do_BlastWave_DrillerKilled(Vector3 pos)
        {
            if (mcExplosionShockwaveParticleSystem == null) return;   // Do nothing if we don't have the particle system
            if (mcExplosionShockwaveParticleSystem.IsInitialized == false) return;   // Do nothing if we don't have the particle system

            mcExplosionShockwaveParticleSystem.ShockwaveZAxisEnabled = true;
            mcExplosionShockwaveParticleSystem.ShockwaveYZNegativeAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveYZAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveYAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveXZNegativeAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveXZAxisEnabled = true;
            mcExplosionShockwaveParticleSystem.ShockwaveXYNegativeAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveXYAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveXAxisEnabled = true;
            mcExplosionShockwaveParticleSystem.ShockwaveTransparency = 0.4f;
            mcExplosionShockwaveParticleSystem.ShockwaveColor = Color.Brown;
            mcExplosionShockwaveParticleSystem.ShockwaveDuration = 0.5f;
            mcExplosionShockwaveParticleSystem.ShockwaveSize = 50;

            mcExplosionShockwaveParticleSystem.mCameraPos = mViewPosition;
            mcExplosionShockwaveParticleSystem.Emitter.PositionData.Position = pos = pos/ 10.0f;

            mcExplosionShockwaveParticleSystem.Explode();
        }

        public void Do_BlastWave_EnemyKilled(Vector3 pos, Color color)
        {
            color = Color.Brown;

            if (mcExplosionShockwaveParticleSystem == null) return;   // Do nothing if we don't have the particle system
            if (mcExplosionShockwaveParticleSystem.IsInitialized == false) return;   // Do nothing if we don't have the particle system

            mcExplosionShockwaveParticleSystem.ShockwaveZAxisEnabled = true;
            mcExplosionShockwaveParticleSystem.ShockwaveYZNegativeAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveYZAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveYAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveXZNegativeAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveXZAxisEnabled = true;
            mcExplosionShockwaveParticleSystem.ShockwaveXYNegativeAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveXYAxisEnabled = false;
            mcExplosionShockwaveParticleSystem.ShockwaveXAxisEnabled = true;
            mcExplosionShockwaveParticleSystem.ShockwaveTransparency = 0.1f;
            mcExplosionShockwaveParticleSystem.ShockwaveColor = color;
            mcExplosionShockwaveParticleSystem.ShockwaveDuration = 0.5f;
            mcExplosionShockwaveParticleSystem.ShockwaveSize = 35;

            mcExplosionShockwaveParticleSystem.mCameraPos = mViewPosition;
            mcExplosionShockwaveParticleSystem.Emitter.PositionData.Position = pos;

            mcExplosionShockwaveParticleSystem.Explode();

            RecordParticleEvent(PARTICLE_EVENT_BLASTWAVE_ENEMY_KILLED, pos, color);
        }

        public void Do_WarpIn_SpawnEffect(Vector3 pos)
        {
            if (mcWarpInParticleSystem == null) return;   // Do nothing if we don't have the particle system
            if (mcWarpInParticleSystem.IsInitialized == false) return;   // Do nothing if we don't have the particle system

            mcWarpInParticleSystem.WarpInZAxisEnabled = false;
            mcWarpInParticleSystem.WarpInYZNegativeAxisEnabled = false;
            mcWarpInParticleSystem.WarpInYZAxisEnabled = false;
            mcWarpInParticleSystem.WarpInYAxisEnabled = false;
            mcWarpInParticleSystem.WarpInXZNegativeAxisEnabled = false;
            mcWarpInParticleSystem.WarpInXZAxisEnabled = false;
            mcWarpInParticleSystem.WarpInXYNegativeAxisEnabled = false;
            mcWarpInParticleSystem.WarpInXYAxisEnabled = false;
            mcWarpInParticleSystem.WarpInXAxisEnabled = true;
            mcWarpInParticleSystem.WarpInTransparency = 1.0f;
            mcWarpInParticleSystem.WarpInColor = Color.White;
            mcWarpInParticleSystem.WarpInDuration = 1.0f;
            mcWarpInParticleSystem.WarpInSize = 100;

            mcWarpInParticleSystem.mCameraPos = mViewPosition;

            // MOVE IN FRONT OF THE QUARKS A BIT
            Vector3 dir = pos - mcWarpInParticleSystem.mCameraPos;
            dir = Vector3.Normalize(dir);
            pos += IN_FRONT_DISTANCE * dir;
            mcWarpInParticleSystem.Emitter.PositionData.Position = pos / 10.0f;

            mcWarpInParticleSystem.Explode();

            RecordParticleEvent(PARTICLE_EVENT_WARP_IN_SPAWN_EFFECT, pos, mcWarpInParticleSystem.WarpInColor);
        }

        #endregion

    }
}
