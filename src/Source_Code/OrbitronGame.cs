/*
 * Resolves hits from the player's projectiles against each enemy type and turns kills into score,
 * a kill-chain multiplier, power cell drops and effects. Each kill adds points scaled by the
 * current multiplier. It then raises the multiplier and spawns a multiplier model and power cells
 * from fixed-size pools. UpdateMultiplier sets the multiplier back to 1 once two seconds pass
 * without a kill. PlayerDies and PlayerRespawns pass death and respawn on to the ship, the
 * managers and every enemy pool. The remaining methods are helpers for angles around the ring,
 * point-to-segment distance, keyboard, button and thumbstick queries, and pass-throughs to the
 * ship, wave manager and debug menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Lights;
using SynapseGaming.LightingSystem.Rendering;
using SynapseGaming.LightingSystem.Shadows;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using DPSF.ParticleSystems;
using DPSF;

namespace Orbitron
{
    public partial class OrbitronGame : Microsoft.Xna.Framework.Game
    { 
        /// <summary>
        /// Tests one ship projectile against the enemy types in a fixed order and returns at the
        /// first one it touches, so each call resolves at most one hit. It returns true on any
        /// touch, even when the enemy cannot die yet, and false only when nothing was touched.
        /// Every radius is scaled by collision_radius_multiplier, so a value of 2 doubles each hit
        /// radius. Normal shots report the hit through the projectile's CollisionWith* methods.
        /// Powershots skip those calls and get a death effect instead, so the powershot itself is
        /// left untouched.
        /// </summary>
        private bool CheckForProjectileCollisions_Helper(GameTime game_time, int projectile_index, Vector3 projectile_pos, float collision_radius_multiplier, bool is_powershot)
        {
            // In guardian mode drillers are tested first, and the scanner and scanner-projectile
            // checks below are skipped. A driller hit returns true without setting
            // mShipProjectile_CollisionIndex.
            if (IsGuardianMode())
            {
                // Check for drillers in guardian mode and kill them
                //
                if (mDrillerManager.CheckCollisions_AgainstProjectile(projectile_index, projectile_pos, mSpaceShip, game_time, collision_radius_multiplier, is_powershot))
                {
                    return true;
                }
            }

            // Check Recons
            int i = 0;
            // Only active enemies are tested, so disabled slots in the pools cannot absorb shots.
            for (i = 0; i < mRecons.Count; i++)
            {
                if (mRecons[i].IsActive())
                {
                    Vector3 recon_pos = mRecons[i].Position;
                    float dist = Vector3.Distance(projectile_pos, recon_pos);
                    if (dist < RADIUS_RECON * collision_radius_multiplier)
                    {
                        // Don't kill it if it's still exploding/dieing
                        if (mRecons[i].IsValidTimeToDie())
                        {
                            PlayRandomExplosionEffect(mRecons[i]);
                            if (!is_powershot)
                            {
                                mSpaceShip.mProjectiles[projectile_index].CollisionWithRecon(projectile_pos);
                            }
                            else
                            {
                                Do_EnemyDeath_Effect(projectile_pos, Color.Brown);
                            }
                            mRecons[i].Disable();
                            // A recon kill adds POINTS_FOR_KILLING_RECON times the current
                            // multiplier and drops one power cell. The ship's and the recon's ring
                            // offsets are passed on to SpawnPowerCells as the attacker and ring
                            // offsets.
                            AddPointsAndSpawnPowerCells(POINTS_FOR_KILLING_RECON, 1, recon_pos, mSpaceShip.mObjectToRingPosOffset, mRecons[i].mObjectToRingPosOffset, game_time);
                        }
                        // This runs even when the recon was not valid to die, so the shot still
                        // counts as a hit and is used up, with no points or effects.
                        mShipProjectile_CollisionIndex = projectile_index;
                        return true;
                    }
                }
            }

            // Check Fighters
            for (i = 0; i < mFighters.Count; i++)
            {
                if (mFighters[i].IsActive())
                {
                    Vector3 fighter_pos = mFighters[i].Position;
                    float dist = Vector3.Distance(projectile_pos, fighter_pos);
                    if (dist < RADIUS_FIGHTER * collision_radius_multiplier)
                    {
                        // Don't kill it if it's still exploding/dieing
                        if (mFighters[i].IsValidTimeToDie())
                        {
                            PlayRandomExplosionEffect(mFighters[i]);
                            if (!is_powershot)
                            {
                                mSpaceShip.mProjectiles[projectile_index].CollisionWithFighter(projectile_pos);
                            }
                            else
                            {
                                Do_EnemyDeath_Effect(projectile_pos, Color.Beige);
                            }
                            mFighters[i].Disable();
                            // Fighters are worth 100 base points and one power cell. With a
                            // multiplier of 3, for example, the score rises by 300.
                            AddPointsAndSpawnPowerCells(100, 1, fighter_pos, mSpaceShip.mObjectToRingPosOffset, mFighters[i].mObjectToRingPosOffset, game_time);
                        }
                        mShipProjectile_CollisionIndex = projectile_index;
                        return true;
                    }
                }
            }

            if (!IsGuardianMode())
            {
                // Check Scanners
                for (i = 0; i < mScanners.Count; i++)
                {
                    if (mScanners[i].IsActive())
                    {
                        Vector3 scanner_pos = mScanners[i].Position;
                        float dist = Vector3.Distance(projectile_pos, scanner_pos);
                        if (dist < RADIUS_SCANNER * collision_radius_multiplier)
                        {
                            // We want Powershots to go \through\ the Scanners
                            if (!is_powershot)
                            {
                                mSpaceShip.mProjectiles[projectile_index].CollisionWithCarrier(projectile_pos);
                            }
                            // Since it takes 3 hits to kill a scanner,
                            // take away from its health here
                            mScanners[i].ReduceHealth(game_time, is_powershot);
                            // Health is checked straight after ReduceHealth, so the hit that takes
                            // health to zero or below is the killing hit. A kill gives 200 base
                            // points and two cells; any other hit plays the carrier damage cue.
                            if (mScanners[i].GetHealth() <= 0)
                            {
                                // Don't kill it if it's still exploding/dieing
                                if (mScanners[i].IsValidTimeToDie())
                                {
                                    PlayRandomExplosionEffect(mScanners[i]);
                                    if (!is_powershot)
                                    {
                                        mSpaceShip.mProjectiles[projectile_index].CollisionWithScanner(projectile_pos);
                                    }
                                    else
                                    {
                                        Do_EnemyDeath_Effect(projectile_pos, Color.Beige);
                                    }
                                    mScanners[i].Disable();
                                    AddPointsAndSpawnPowerCells(200, 2, scanner_pos, mSpaceShip.mObjectToRingPosOffset, mScanners[i].mObjectToRingPosOffset, game_time);
                                }
                                mShipProjectile_CollisionIndex = projectile_index;
                                return true;
                            }
                            else
                            {
                                mcAudioManager.Play3DCue(AUDIO_STRING__SND_Carrier_Damage, mAudioCameraObject);
                            }
                        }
                    }
                }
            }

            if (!IsGuardianMode())
            {
                // Check Scanner Projectiles (incoming projectiles)
                for (i = 0; i < mScanners.Count; i++)
                {
                    // Only projectile slot 0 of each scanner is tested.
                    for (int j = 0; j < 1; j++)
                    {
                        if (mScanners[i].IsScannerProjectileActive(j))
                        {
                            Vector3 scanner_projectile_pos = mScanners[i].GetScannerProjectilePosition(j);
                            float dist = Vector3.Distance(projectile_pos, scanner_projectile_pos);
                            // Makes these extra Incoming Projectiles easier to destroy than the actual Scanner Object
                            if (dist < RADIUS_SCANNER_PROJECTILE * collision_radius_multiplier * 2.5f)
                            {
                                DoFlyingSparksEffect(scanner_projectile_pos, Color.White);
                                mcAudioManager.Play3DCue(AUDIO_STRING__SND_Driller_Damage, mAudioCameraObject);
                                mScanners[i].DisableScannerProjectile(j);
                                // Shooting down a scanner projectile gives 100 base points and no
                                // power cells. Because it goes through
                                // AddPointsAndSpawnPowerCells, it still raises the multiplier.
                                AddPointsAndSpawnPowerCells(100, 0, scanner_projectile_pos, mSpaceShip.mObjectToRingPosOffset, mScanners[i].GetScannerProjectileRingPosOffset(j), game_time);
                                mShipProjectile_CollisionIndex = projectile_index;
                                return true;
                            }
                        }
                    }
                }
            }

            // Check Carriers
            for (i = 0; i < mCarriers.Count; i++)
            {
                if (mCarriers[i].IsActive())
                {
                    Vector3 carrier_pos = mCarriers[i].Position;
                    float dist = Vector3.Distance(projectile_pos, carrier_pos);
                    if (dist < RADIUS_CARRIER * collision_radius_multiplier)
                    {
                        // We want Powershots to go \through\ the Carriers
                        if (!is_powershot)
                        {
                            mSpaceShip.mProjectiles[projectile_index].CollisionWithCarrier(projectile_pos);
                        }
                        // Since it takes like 8 hits to kill a carrier,
                        // take away from its health here
                        mCarriers[i].ReduceHealth(game_time, is_powershot);
                        // Both a damaging hit and a killing hit fall through to record
                        // mShipProjectile_CollisionIndex and return true.
                        if (mCarriers[i].GetHealth() <= 0)
                        {
                            // Don't kill it if it's still exploding/dieing
                            if( mCarriers[i].IsValidTimeToDie() )
                            {
                                // Carrier's origin must be moved up a bit to be centered correctly
                                Vector3 fix_exploding_position = carrier_pos / 10;

                                Do_BlastWave_FullEffect(fix_exploding_position);
                                // The explosion cue starts only if it is not already playing, so
                                // several carriers dying close together do not stack the sound.
                                if (!mcAudioManager.IsPlaying(AUDIO_STRING__SND_Carrier_Explosion))
                                {
                                    mcAudioManager.Play3DCue(AUDIO_STRING__SND_Carrier_Explosion, mAudioCameraObject);
                                }

                                bool regardless_of_radius = false;
                                // The clear radius is 1.5 times gScreenSize_Width, measured from
                                // the carrier; a width of 1280, for example, gives 1920. The
                                // carrier's own kill adds no points here, because scoring comes
                                // from DestroyAllActiveEnemies with points enabled.
                                float within_this_radius = gScreenSize_Width * 1.5f;
                                Vector3 from_this_point = carrier_pos;
                                bool add_points_and_spawn_powercells = true;
                                bool with_explosion_effect = true;
                                DestroyAllActiveEnemies(regardless_of_radius, within_this_radius, from_this_point,
                                    mCarriers[i].mObjectToRingPosOffset, add_points_and_spawn_powercells,
                                    with_explosion_effect, game_time);

                                // This shake is larger and longer than the one on player death: 5
                                // for 0.75 s against 2 for 0.45 s.
                                float shake_distance = 5f;
                                float shake_duration = 0.75f;
                                DoCameraShake(shake_distance, shake_duration);

                                float vibration_duration = 1f;
                                float left_motor_amount = 0.6f;
                                float right_motor_amount = 0.6f;
                                SetGamePadVibration(vibration_duration, left_motor_amount, right_motor_amount);
                            }
                        }
                        else
                        {
                            mcAudioManager.Play3DCue(AUDIO_STRING__SND_Carrier_Damage, mAudioCameraObject);
                        }
                        mShipProjectile_CollisionIndex = projectile_index;
                        return true;
                    }
                }
            }

            // Check Scouts
            for (i = 0; i < mScouts.Count; i++)
            {
                if (mScouts[i].IsActive())
                {
                    Vector3 scout_pos = mScouts[i].Position;
                    float dist = Vector3.Distance(projectile_pos, scout_pos);
                    if (dist < RADIUS_SCOUT * collision_radius_multiplier)
                    {
                        // Don't kill it if it's still exploding/dieing
                        if (mScouts[i].IsValidTimeToDie())
                        {
                            PlayRandomExplosionEffect(mScouts[i]);
                            if (!is_powershot)
                            {
                                mSpaceShip.mProjectiles[projectile_index].CollisionWithScout(projectile_pos);
                            }
                            else
                            {
                                Do_EnemyDeath_Effect(projectile_pos, Color.Green);
                            }
                            mScouts[i].Disable();
                            // Scouts are worth 50 base points and one power cell.
                            AddPointsAndSpawnPowerCells(50, 1, scout_pos, mSpaceShip.mObjectToRingPosOffset, mScouts[i].mObjectToRingPosOffset, game_time);
                        }
                        mShipProjectile_CollisionIndex = projectile_index;
                        return true;
                    }
                }
            }

            // Check Atoms
            for (i = 0; i < mAtoms.Count; i++)
            {
                if (mAtoms[i].IsActive())
                {
                    Vector3 atom_pos = mAtoms[i].Position;
                    float dist = Vector3.Distance(projectile_pos, atom_pos);
                    if (dist < RADIUS_ATOM * collision_radius_multiplier)
                    {
                        // Don't kill it if it's still exploding/dieing
                        if (mAtoms[i].IsValidTimeToDie())
                        {
                            PlayRandomExplosionEffect(mAtoms[i]);
                            if (!is_powershot)
                            {
                                mSpaceShip.mProjectiles[projectile_index].CollisionWithAtom(projectile_pos);
                            }
                            else
                            {
                                Do_EnemyDeath_Effect(projectile_pos, Color.Red);
                            }
                            mAtoms[i].Disable();
                            AddPointsAndSpawnPowerCells(100, 1, atom_pos, mSpaceShip.mObjectToRingPosOffset, mAtoms[i].mObjectToRingPosOffset, game_time);

                            // Earn more points from powershots
                            if (is_powershot)
                            {
                                // A powershot kill makes four scoring calls in all. Each call adds
                                // points at the multiplier current at that moment, raises the
                                // multiplier and drops one cell. Starting at multiplier 2, that is
                                // 100×2 + 50×3 + 50×4 + 50×5 = 800 points, four cells, and a
                                // multiplier of 6 at the end.
                                for (int k = 0; k < 3; k++)
                                {
                                    AddPointsAndSpawnPowerCells(50, 1, atom_pos, mSpaceShip.mObjectToRingPosOffset, mAtoms[i].mObjectToRingPosOffset, game_time);
                                }
                            }
                            else
                            {
                                // The real atom break-apart

                                if (!mcAudioManager.IsPlaying(AUDIO_STRING__SND_Atom_ExplosionSplit))
                                {
                                    mcAudioManager.Play3DCue(AUDIO_STRING__SND_Atom_ExplosionSplit, mAudioCameraObject);
                                }
                                
                                // A normal shot splits the atom through BreakApart. The split cue
                                // is not restarted while it is already playing.
                                mAtoms[i].BreakApart(game_time, mAtoms[i].mObjectToRingPosOffset);
                            }
                        }
                        mShipProjectile_CollisionIndex = projectile_index;
                        return true;
                    }
                }
            }

            // Check Quarks
            for (i = 0; i < mQuarks.Count; i++)
            {
                if (mQuarks[i].IsActive())
                {
                    Vector3 quark_pos = mQuarks[i].Position;
                    float dist = Vector3.Distance(projectile_pos, quark_pos);
                    if (dist < RADIUS_QUARK * collision_radius_multiplier)
                    {
                        // Don't kill it if it's still exploding/dieing
                        if (mQuarks[i].IsValidTimeToDie())
                        {
                            PlayRandomExplosionEffect(mQuarks[i]);
                            if (!is_powershot)
                            {
                                mSpaceShip.mProjectiles[projectile_index].CollisionWithQuark(projectile_pos);
                            }
                            else
                            {
                                Do_EnemyDeath_Effect(projectile_pos, Color.Red);
                            }
                            mQuarks[i].Disable();
                            // Quarks are worth 50 base points and one power cell.
                            AddPointsAndSpawnPowerCells(50, 1, quark_pos, mSpaceShip.mObjectToRingPosOffset, mQuarks[i].mObjectToRingPosOffset, game_time);
                        }
                        mShipProjectile_CollisionIndex = projectile_index;
                        return true;
                    }
                }
            }

            // Check Swords
            for (i = 0; i < mSwords.Count; i++)
            {
                if (mSwords[i].IsActive())
                {
                    // Get the line of the Sword
                    Vector3 swords_pos = mSwords[i].Position;

                    Vector3 swords_forward_pos, swords_backwards_pos;
                    // The sword is tested as a line segment along its first mesh's world Down
                    // axis. The segment reaches 4800 units either side of the sword's position,
                    // 9600 units in all.
                    Vector3 swords_down = mSwords[i].SceneObject.RenderableMeshes[0].World.Down;
                    swords_forward_pos = swords_pos + 4800 * swords_down;
                    swords_backwards_pos = swords_pos - 4800 * swords_down;

                    float distance_from_line = 25f;
                    // Powershots get almost four times the tolerance from the sword's line, 95
                    // instead of 25.
                    if( is_powershot )
                    {
                        distance_from_line = 95f;
                    }

                    // A hit is any projectile position within the tolerance of the segment,
                    // including its end caps (see DistanceLineSegmentToPoint).
                    if (LineIntersectPoint(swords_forward_pos, swords_backwards_pos, projectile_pos, distance_from_line))
                    {
                        if (!is_powershot)
                        {
                            mSpaceShip.mProjectiles[projectile_index].CollisionWithSword(projectile_pos);
                        }
                        // Since it takes like 15 hits to kill a Sword,
                        // take away from its health here
                        mSwords[i].ReduceHealth(game_time, is_powershot);
                        // Sword health drops on every touch, and a kill happens only once health
                        // reaches zero or below while the sword is valid to die.
                        if (mSwords[i].GetHealth() <= 0)
                        {
                            // Don't kill it if it's still exploding/dieing
                            if( mSwords[i].IsValidTimeToDie() )
                            {
                                ResetDebugLine();

                                // Effects
                                Vector3 exploding_position = swords_pos;
                                Do_BlastWave_FullEffect(exploding_position);
                                Color base_color_center = Color.Silver;
                                Do_EnemyDeath_Effect(exploding_position, base_color_center);

                                mcAudioManager.Play3DCue(AUDIO_STRING__SND_Sword_Explosion, mAudioCameraObject);

                                mSwords[i].Disable();
                                // A sword kill adds POINTS_FOR_KILLING_SWORD times the multiplier
                                // and drops three power cells.
                                AddPointsAndSpawnPowerCells(POINTS_FOR_KILLING_SWORD, 3, swords_pos, mSpaceShip.mObjectToRingPosOffset, mSwords[i].mObjectToRingPosOffset, game_time);
                            }
                        }
                        else
                        {
                            // A hit that does not kill stops the absorption cue and plays it
                            // again, so each hit starts the cue anew.
                            mcAudioManager.Stop3DCue(AUDIO_STRING__SND_Sword_Absorbtion);
                            mcAudioManager.Play3DCue(AUDIO_STRING__SND_Sword_Absorbtion, mAudioCameraObject);
                        }
                        mShipProjectile_CollisionIndex = projectile_index;
                        return true;
                    }
                }
            }

            // Reached only when no enemy was within range of the projectile.
            return false;
        }

        /// <summary>
        /// Marks the player dead, notifies the ship, game mode, achievement and HUD managers,
        /// shakes the camera, and starts a two-second timer before the respawn or game-over prompt.
        /// In the code here, mPlayerIsDead is cleared only by PlayerRespawns.
        /// </summary>
        public void PlayerDies(GameTime game_time)
        {
            mcAudioManager.PlayPlayerShipDestroyedSFX();

            mPlayerIsDead = true;

            mSpaceShip.PlayerDies();

            mGameModeManager.PlayerDies();

            mAchievementManager.PlayerDies();

            mHUD.PlayerDies();

            float duration = 1f;
            float left_amount = 0.6f;
            float right_amount = 0.6f;
            SetGamePadVibration(duration, left_amount, right_amount);

            float shake_distance = 2;
            float shake_duration = 0.45f;
            DoCameraShake(shake_distance, shake_duration);

            // Time before the RESPAWN or GAMEOVER shows up
            mPlayerDeathTimer = TimeSpan.FromSeconds(2);

            // Reset these variables
            mShipPointLightIncreaseWhenPlayerDead = 0;
        }

        /// <summary>
        /// Brings the player back: it runs garbage collection, resets the camera field of view, and
        /// calls PlayerRespawns on the ship, the driller and game-mode managers, and every pooled
        /// object. It then resets the camera ring offsets.
        /// </summary>
        public void PlayerRespawns(GameTime game_time)
        {
            int i = 0;

            mPlayerIsDead = false;

            Do_GarbageCollection();

            ResetCameraFOV();

            mSpaceShip.PlayerRespawns(game_time);

            mDrillerManager.PlayerRespawns(game_time);

            mGameModeManager.PlayerRespawns(game_time);

            // These loop counts are fixed literals, apart from MAX_RECONS and MAX_QUARKS. Each
            // count must not exceed the size of its collection, or the indexing throws.
            for (i = 0; i < 2; i++)
            {
                mBoostgates[i].PlayerRespawns(game_time);
            }

            for (i = 0; i < MAX_RECONS; i++)
            {
                mRecons[i].PlayerRespawns(game_time);
            }

            for (i = 0; i < 6; i++)
            {
                mFighters[i].PlayerRespawns(game_time);
            }

            for (i = 0; i < 4; i++)
            {
                mScanners[i].PlayerRespawns(game_time);
            }

            for (i = 0; i < 5; i++)
            {
                mCarriers[i].PlayerRespawns(game_time);
            }

            for (i = 0; i < 10; i++)
            {
                mScouts[i].PlayerRespawns(game_time);
            }

            for (i = 0; i < 50; i++)
            {
                mPowerCells[i].PlayerRespawns(game_time);
            }

            for (i = 0; i < 11; i++)
            {
                mMultiplierModels[i].PlayerRespawns(game_time);
            }

            for (i = 0; i < 1; i++)
            {
                mSwords[i].PlayerRespawns(game_time);
            }

            for (i = 0; i < 6; i++)
            {
                mAtoms[i].PlayerRespawns(game_time);
            }

            for (i = 0; i < MAX_QUARKS; i++)
            {
                mQuarks[i].PlayerRespawns(game_time);
            }

            mCAMERA_TO_RING_DISTANCE_OFFSET = CAMERA_TO_RING_DISTANCE_OFFSET__DURING_GAME;
            // The ring offset is zeroed unless survival mode and game over both hold. In that one
            // case the camera keeps its current offset.
            if (!IsSurvivalMode() || !IsGameOver())
            {
                mCamToRingPosOffset = 0;
                mCamToRingPosOffset += 0;
            }
            mCamSkewOffset = 0;
            mReverseCamSlideTimer = 0;
            // The reverse-slide target is set to the offset just chosen, so it matches the
            // camera's current position.
            mReverseCamOffsetPosToReach = mCamToRingPosOffset;
        }

        /// <summary>
        /// Forwards to the game-mode manager unchanged.
        /// </summary>
        public int GetShipsRemainingForSurvivalMode()
        {
            return mGameModeManager.GetShipsRemainingForSurvivalMode();
        }

        /// <summary>
        /// Adds score, then bumps the multiplier, then spawns cells. It returns before any of these
        /// once the game is over, so nothing changes at that point.
        /// </summary>
        public void AddPointsAndSpawnPowerCells(int points, int num_powercells_to_spawn, Vector3 origin_pos, float attacker_pos_offset, float ring_offset_pos, GameTime game_time)
        {
            // Don't let enemies move the points up past Game Over,
            //  say in case they are on the way to oblivion and happen to cause a collision
            if (IsGameOver())
            {
                return;
            }

            // The multiplier is applied before AddMultiplier raises it. A 100-point kill at
            // multiplier 1 adds 100, and the multiplier then becomes 2.
            mPoints += (points * mMultiplier);

            AddMultiplier(origin_pos, ring_offset_pos, game_time);

            SpawnPowerCells(num_powercells_to_spawn, origin_pos, attacker_pos_offset, ring_offset_pos, game_time);
        }

        public int GetPoints()
        {
            return mPoints;
        }

        public void SetPoints( int points )
        {
            mPoints = points;
        }

        /// <summary>
        /// Raises the kill-chain multiplier, capped at 100. Each new high-water mark is reported to
        /// the achievement manager, and the matching multiplier model is spawned.
        /// </summary>
        public void AddMultiplier(Vector3 origin_pos, float ring_offset_pos, GameTime game_time)
        {
            mMultiplier++;
            // At 100 the increment gives 101, which is set back to 100. In that case the
            // high-water check and the model spawn are skipped, but the timer reset below still
            // runs.
            if (mMultiplier > 100)
            {
                mMultiplier = 100;
            }
            else
            {
                if (mMultiplier > mMultiplier_HighWaterMark)
                {
                    mMultiplier_HighWaterMark = mMultiplier;
                    mAchievementManager.NewMultiplierHighWaterMark();
                }
                SpawnMultiplierModel(mMultiplier, origin_pos, ring_offset_pos, game_time);
            }

            // Every call restarts the stopwatch that UpdateMultiplier reads, so the multiplier
            // holds as long as kills come less than two seconds apart.
            mMultiplier_ReverseKillCountTimer = TimeSpan.FromSeconds(0);
            mMultiplier_Stopwatch.Reset();
            mMultiplier_Stopwatch.Start();
        }

        public int GetMultiplier()
        {
            return mMultiplier;
        }

        public int GetMultiplier_HighWaterMark()
        {
            return mMultiplier_HighWaterMark;
        }

        /// <summary>
        /// Meant to run each frame. While the multiplier is above 1, it adds frame time to
        /// mMultiplier_ReverseKillCountTimer. Once the stopwatch shows two seconds, it plays the
        /// reset cue, sets the multiplier to 1 and stops the stopwatch; the next AddMultiplier
        /// starts it again.
        /// </summary>
        public void UpdateMultiplier(GameTime game_time)
        {
            if (mMultiplier > 1)
            {
                mMultiplier_ReverseKillCountTimer += game_time.ElapsedGameTime;
                if (mMultiplier_Stopwatch.Elapsed.Seconds >= 2)
                {
                    mcAudioManager.Play3DCue(AUDIO_STRING__SND_MultiplierReset, mAudioCameraObject);

                    mMultiplier = 1;
                    mMultiplier_ReverseKillCountTimer = TimeSpan.FromSeconds(0);
                    mMultiplier_Stopwatch.Stop();
                    mMultiplier_Stopwatch.Reset();
                }
            }
        }

        /// <summary>
        /// Plays one of three generic explosion cues at random. Nothing plays while the ship is
        /// going through a boostgate.
        /// </summary>
        private void PlayRandomExplosionEffect(ObjectEntity obj)
        {
            if (mSpaceShip.IsShipBeingBoostgated())
            {
                return;
            }

            int which_sound = RNG.GetRandomInt(0, 2);
            string audio_to_play = "";
            // Any value other than 0 or 1 selects the third cue.
            if (which_sound == 0)
            {
                audio_to_play = AUDIO_STRING__SND_GenericEnemy_Explosion01;
            }
            else if (which_sound == 1)
            {
                audio_to_play = AUDIO_STRING__SND_GenericEnemy_Explosion02;
            }
            else
            {
                audio_to_play = AUDIO_STRING__SND_GenericEnemy_Explosion03;
            }
            mcAudioManager.Play3DCue(audio_to_play, mAudioCameraObject);
        }

        /// <summary>
        /// These getters forward to the ship and pass any index through unchanged.
        /// </summary>
        public int GetTotalNumPowerCellsPickedUp()
        {
            return mSpaceShip.mTotalNumPowerCellsPickedUp;
        }

        public int GetPowerCellsBanked(int index)
        {
            return mSpaceShip.GetPowerCellsBanked(index);

        }

        public int GetMaxPowerAttainable(int index)
        {
            return mSpaceShip.GetMaxPowerAttainable(index);
        }

        public Vector3 GetPowerShotPos(int index)
        {
            return mSpaceShip.GetPowerShotPos(index);
        }

        public float GetPowerShotHorizPos(int index)
        {
            return mSpaceShip.GetPowerShotHorizPos(index);
        }

        public bool GetPowerShotIsMovingLeft(int index)
        {
            return mSpaceShip.GetPowerShotIsMovingLeft(index);
        }

        public bool GetIsPowerShotActive(int index)
        {
            return mSpaceShip.GetIsPowerShotActive(index);
        }

        public void DisableAllPowerShots()
        {
            mSpaceShip.DisableAllPowerShots();
        }
        
        public int GetWave()
        {
            return mWaveManager.GetCurrentWave();
        }
        
        /// <summary>
        /// Takes up to three quarks that are in the inactive-and-waiting state, in pool order, and
        /// spawns them at the atom with counters 0, 1 and 2. If fewer are free, fewer spawn and no
        /// error is raised.
        /// </summary>
        public void SpawnQuarks(GameTime game_time, Vector3 atoms_pos, float atoms_ring_offset_pos, float atom_rotation)
        {
            int quark_counter = 0;
            for (int i = 0; i < MAX_QUARKS; i++)
            {
                if (mQuarks[i].mState == Quark.Actions.QUARK_INACTIVE_AND_WAITING)
                {
                    mQuarks[i].SpawnQuark(quark_counter, atoms_pos, atoms_ring_offset_pos, game_time, atom_rotation);

                    quark_counter++;
                    if (quark_counter >= 3)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Spawns up to num_to_spawn power cells into inactive slots of the 50-slot pool. A count
        /// of zero or less does nothing, and a full pool spawns fewer cells without complaint.
        /// </summary>
        public void SpawnPowerCells(int num_to_spawn, Vector3 origin_pos, float attacker_pos_offset, float ring_offset_pos, GameTime game_time )
        {
            if (num_to_spawn <= 0)
            {
                return;
            }

            int counter = 0;
            for (int i = 0; i < 50; i++)
            {
                if (!mPowerCells[i].IsActive())
                {
                    mPowerCells[i].SpawnPowerCell(origin_pos, attacker_pos_offset, ring_offset_pos, game_time);

                    counter++;
                    // The break comes before the jitter, so the first cell spawns exactly at the
                    // origin.
                    if (counter >= num_to_spawn)
                    {
                        break;
                    }

                    // Disperse the Power Cells a little
                    if (RNG.GetRandomFloat(0f, 1f) < 0.5f)
                    {
                        origin_pos.X = origin_pos.X + RNG.GetRandomFloat(0f, 50f);
                        origin_pos.Y = origin_pos.Y + RNG.GetRandomFloat(0f, 50f);
                        origin_pos.Z = origin_pos.Z + RNG.GetRandomFloat(0f, 50f);
                    }
                    else
                    {
                        origin_pos.X = origin_pos.X - RNG.GetRandomFloat(0f, 50f);
                        origin_pos.Y = origin_pos.Y - RNG.GetRandomFloat(0f, 50f);
                        origin_pos.Z = origin_pos.Z - RNG.GetRandomFloat(0f, 50f);
                    }
                }
            }
        }

        /// <summary>
        /// Spawns a model only when the multiplier value appears among the 11 entries of
        /// mMultiplierModelsArray; any other value does nothing. The index found also selects the
        /// matching audio string.
        /// </summary>
        public void SpawnMultiplierModel(int multiplier, Vector3 origin_pos, float ring_offset_pos, GameTime game_time)
        {
            int index = -1;
            for (int i = 0; i < 11; i++)
            {
                if (mMultiplierModelsArray[i] == multiplier)
                {
                    index = i;
                    break;
                }
            }

            if (index != -1)
            {
                // A model that is already active is not respawned, and its voice line is skipped
                // too.
                if (!mMultiplierModels[index].IsActive())
                {
                    mMultiplierModels[index].SpawnMultiplier(origin_pos, ring_offset_pos, game_time);
                    // The voice line plays only while mVoiceOverAudioNotToBeTrumped is empty.
                    // Other multiplier audio is stopped first, so only one multiplier line plays
                    // at a time.
                    if (mVoiceOverAudioNotToBeTrumped == "")
                    {
                        StopAllMultiplierAudio();
                        mcAudioManager.Play3DCue(mMultiplierAudioStrings[index], mAudioCameraObject);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps an angle into the closed range from 0 to 2π by repeatedly adding or subtracting
        /// 2π. Both ends are kept, so exactly 2π stays 2π. For example, -0.5 becomes 5.783, and 13
        /// becomes 6.717 and then 0.434.
        /// </summary>
        public float HandlePositionOffsetAroundRingWrapping(float pos_offset)
        {
            do
            {
                if (pos_offset > MathHelper.TwoPi)
                {
                    pos_offset -= MathHelper.TwoPi;
                }
                else if (pos_offset < 0)
                {
                    pos_offset += MathHelper.TwoPi;
                }
            } while (pos_offset > MathHelper.TwoPi || pos_offset < 0);

            return pos_offset;
        }

        /// <summary>
        /// Compares two angles on the ring after wrapping, and treats object 1 as left when it lies
        /// at a smaller angle along the shorter arc. For example, 6.0 against 0.2 differs by 5.8,
        /// which is at least π, so the wrap case makes it left. Equal angles return true.
        /// </summary>
        public bool IsObject1LeftOfObject2(float object_1, float object_2)
        {
            // Pre-handle the positional wrap-arounds
            object_1 = HandlePositionOffsetAroundRingWrapping(object_1);
            object_2 = HandlePositionOffsetAroundRingWrapping(object_2);

            bool left = false;
            // Case object 1 is on the right of object 2, not wrap-around
            if (object_1 > object_2)
            {
                // Recalculate degrees, avoiding a wrap-around case
                if (Math.Abs(object_1 - object_2) < MathHelper.Pi)
                { 
                    left = false;
                }
                else
                {
                    left = true;
                }
            }
            // Case object 1 is on the left of object 2, not wrap-around
            else
            {
                // Recalculate degrees, avoiding a wrap-around case
                if (Math.Abs(object_1 - object_2) < MathHelper.Pi)
                { 
                    left = true;
                }
                else
                {
                    left = false;
                }
            }

            return left;
        }

        /// <summary>
        /// Both visible-distance setters write the environment first, then copy its value into
        /// mVisibleDistance_Variable, keeping the two equal.
        /// </summary>
        public void ResetVisibleDistance()
        {
            mEnvironment.VisibleDistance = mVisibleDistance_Fixed;
            mVisibleDistance_Variable = mEnvironment.VisibleDistance;
        }

        public void SetVisibleDisance(float distance)
        {
            mEnvironment.VisibleDistance = distance;
            mVisibleDistance_Variable = mEnvironment.VisibleDistance;
        }

        /// <summary>
        /// If the position lies strictly within 0.1 radians either side of the ship, it is replaced
        /// with a fresh spawn position from the wave manager. The replacement is not checked again.
        /// </summary>
        public float GetNewPositionIfCloseToShip(float current_pos_around_ring, bool target_is_driller_instead_of_ship)
        {
            current_pos_around_ring = HandlePositionOffsetAroundRingWrapping(current_pos_around_ring);

            float ship_pos = GetSpaceshipHorizontalPosOffset();
            ship_pos = HandlePositionOffsetAroundRingWrapping(ship_pos);
            float right_ship_check = ship_pos + 0.1f;
            float left_ship_check = ship_pos - 0.1f;
            right_ship_check = HandlePositionOffsetAroundRingWrapping(right_ship_check);
            left_ship_check = HandlePositionOffsetAroundRingWrapping(left_ship_check);

            // Move the position away, if it is too close to the player
            if (current_pos_around_ring < right_ship_check && current_pos_around_ring > left_ship_check)
            {
                // Set the enemy much farther away
                bool extra_close_to_target = false;
                current_pos_around_ring = mWaveManager.GetEnemySpawnPosition(extra_close_to_target, target_is_driller_instead_of_ship);
            }

            return current_pos_around_ring;
        }

        /// <summary>
        /// The distance check against the ship applies only when the target is a driller. The
        /// re-check passes false for the target flag, so the replacement position is asked for as a
        /// ship-targeted one.
        /// </summary>
        public float GetEnemySpawnPosition(bool extra_close_to_target, bool target_is_driller_instead_of_ship)
        {
            float pos = mWaveManager.GetEnemySpawnPosition(extra_close_to_target, target_is_driller_instead_of_ship);

            if (target_is_driller_instead_of_ship)
            {
                pos = GetNewPositionIfCloseToShip(pos, false);
            }

            return pos;
        }

        private void DrawDebugLines(GraphicsDeviceManager graphics)
        {
        }

        public void SetDebugTextureLine(Vector2 pos, Color color)
        {
        }

        private void DrawDebugTextureLines(SpriteBatch sprite_batch)
        {
        }

        public bool IsShipBeingBoostgated()
        {
            return mSpaceShip.IsShipBeingBoostgated();
        }

        /// <summary>
        /// Returns the ring world's result for the sector unchanged.
        /// </summary>
        public bool ApplyDamageToSector(int sector, float damage)
        {
            return mRingWorld.ApplyDamageToSector(sector, damage);
        }

        public void ReverseDamageToSector(int sector, float damage)
        {
        }

        /// <summary>
        /// These input queries read the keyboard and button states the class has stored. They do
        /// not poll the hardware themselves.
        /// </summary>
        public bool KeyIsDown(Keys cKey)
        {
            return mcCurrentKeyboardState.IsKeyDown(cKey);
        }

        public bool ButtonIsDown(Buttons button)
        {
            return mcCurrentButtonState.IsButtonDown(button);
        }

        /// <summary>
        /// A throttled key test: it returns true only while the key is down and
        /// mcKeyboardInputTimeSpan has reached the given seconds. The one timer is shared by all
        /// keys and is zeroed on success, so any throttled key query restarts the wait for every
        /// key.
        /// </summary>
        public bool KeyIsDown(Keys cKey, float fTimeInSeconds)
        {
            if (KeyIsDown(cKey))
            {
                if (mcKeyboardInputTimeSpan.TotalSeconds >= fTimeInSeconds)
                {
                    mcKeyboardInputTimeSpan = TimeSpan.Zero;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Works like the throttled key test, with its own shared mcButtonInputTimeSpan for all
        /// buttons.
        /// </summary>
        public bool ButtonIsDown(Buttons button, float fTimeInSeconds)
        {
            if (ButtonIsDown(button))
            {
                if (mcButtonInputTimeSpan.TotalSeconds >= fTimeInSeconds)
                {
                    mcButtonInputTimeSpan = TimeSpan.Zero;
                    return true;
                }
            }

            return false;
        }

        public bool KeyIsUp(Keys cKey)
        {
            return mcCurrentKeyboardState.IsKeyUp(cKey);
        }

        public bool ButtonIsUp(Buttons button)
        {
            return mcCurrentButtonState.IsButtonUp(button);
        }

        /// <summary>
        /// An edge test against the previous state. It depends on mcPreviousKeyboardState holding
        /// the prior frame's keys.
        /// </summary>
        public bool KeyWasJustPressed(Keys cKey)
        {
            return mcCurrentKeyboardState.IsKeyDown(cKey) && !mcPreviousKeyboardState.IsKeyDown(cKey);
        }

        public bool ButtonWasJustPressed(Buttons button)
        {
            return mcCurrentButtonState.IsButtonDown(button) && !mcPreviousButtonState.IsButtonDown(button);
        }

        /// <summary>
        /// True only on the frame a key goes from down to up; keys that stay up give false.
        /// </summary>
        public bool KeyWasJustReleased(Keys cKey)
        {
            return mcCurrentKeyboardState.IsKeyUp(cKey) && !mcPreviousKeyboardState.IsKeyUp(cKey);
        }

        public bool ButtonWasJustReleased(Buttons button)
        {
            return mcCurrentButtonState.IsButtonUp(button) && !mcPreviousButtonState.IsButtonUp(button);
        }

        /// <summary>
        /// Stick tests use a 0.1 dead zone on each axis, with strict comparisons, so exactly 0.1
        /// does not count.
        /// </summary>
        public bool LeftStickIsPushedUp(GamePadState gamepad)
        {
            return gamepad.ThumbSticks.Left.Y > 0.1f;
        }

        /// <summary>
        /// Needs mcLeftStickWasInDeadZone to be set, and on success raises
        /// mcWaitForLeftStickDeadZone. Because the first flag is not cleared here, two direction
        /// queries in the same frame can both return true for a diagonal stick.
        /// </summary>
        public bool LeftStickWasJustPushedUp(GamePadState gamepad)
        {
            bool is_ready = gamepad.ThumbSticks.Left.Y > 0.1f && mcLeftStickWasInDeadZone;
            if (is_ready)
            {
                mcWaitForLeftStickDeadZone = true;
            }
            return is_ready;
        }

        public bool LeftStickIsPushedDown(GamePadState gamepad)
        {
            return gamepad.ThumbSticks.Left.Y < -0.1f;
        }

        public bool LeftStickWasJustPushedDown(GamePadState gamepad)
        {
            bool is_ready = gamepad.ThumbSticks.Left.Y < -0.1f && mcLeftStickWasInDeadZone;
            if (is_ready)
            {
                mcWaitForLeftStickDeadZone = true;
            }
            return is_ready;
        }

        public bool LeftStickIsPushedLeft(GamePadState gamepad)
        {
            return gamepad.ThumbSticks.Left.X < -0.1f;
        }

        public bool LeftStickWasJustPushedLeft(GamePadState gamepad)
        {
            bool is_ready = gamepad.ThumbSticks.Left.X < -0.1f && mcLeftStickWasInDeadZone;
            if (is_ready)
            {
                mcWaitForLeftStickDeadZone = true;
            }
            return is_ready;
        }

        public bool LeftStickIsPushedRight(GamePadState gamepad)
        {
            return gamepad.ThumbSticks.Left.X > 0.1f;
        }

        public bool LeftStickWasJustPushedRight(GamePadState gamepad)
        {
            bool is_ready = gamepad.ThumbSticks.Left.X > 0.1f && mcLeftStickWasInDeadZone;
            if (is_ready)
            {
                mcWaitForLeftStickDeadZone = true;
            }
            return is_ready;
        }

        /// <summary>
        /// Copies the current key and button states into the previous ones, so no key or button
        /// counts as just pressed or just released until it changes again. It also raises the stick
        /// wait flag and ignores the next ship fire request.
        /// </summary>
        public void FlushKeyboardAndController()
        {
            mcPreviousKeyboardState = mcCurrentKeyboardState;
            mcPreviousButtonState = mcCurrentButtonState;
            mcWaitForLeftStickDeadZone = true;
            mIgnoreShipFireRequest = true;
        }

        public void SetGamePadVibration(float duration, float left_amount, float right_amount)
        {

        }

        private void UpdateVibration(GameTime game_time)
        {
        }

        /// <summary>
        /// The comparison is inclusive, so a point exactly dist away counts as touching.
        /// </summary>
        public bool LineIntersectPoint(Vector3 A, Vector3 B, Vector3 p, float dist)
        {
            float distance = DistanceLineSegmentToPoint(A, B, p);

            if (distance <= dist)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Projects p onto the direction from A to B to find how far along the segment its closest
        /// point lies, then clamps to the end points. For example, with A=(0,0,0), B=(10,0,0) and
        /// p=(4,3,0), the projection is 4, the closest point is (4,0,0) and the distance is 3. With
        /// p=(-2,0,0), the projection is below zero, so A is used and the distance is 2.
        /// </summary>
        private float DistanceLineSegmentToPoint(Vector3 A, Vector3 B, Vector3 p)
        {
            Vector3 line_vec_direction = B - A;
            line_vec_direction.Normalize();
            float dot_product = Vector3.Dot(p, line_vec_direction) - Vector3.Dot(A, line_vec_direction);
            Vector3 closest_point;

             //See if the projection vector is outside the line
            if (dot_product < 0)
            {
                //Project vector is beyond point A
                closest_point = A;
            }
            else if (dot_product > Vector3.Distance(A, B))
            {
                //Project vector is beyond point B
                closest_point = B;
            }
            else
            {
                //Point on line
                closest_point = A + dot_product*line_vec_direction;
            }

            return Vector3.Distance(closest_point, p);
        }

        public void SetDebugLine(Vector3 point_A, Vector3 point_B, Color color)
        {
        }

        private void ResetDebugLine()
        {
        }

        private void DrawDebugLine()
        {
        }

        /// <summary>
        /// The debug queries read the debug menu's flags directly.
        /// </summary>
        public bool IsDebugMenuActive()
        {
            return mDebugMenu.IsEnabled();
        }

        public bool IsDebugMenu_SetupForVideoCapture()
        {
            return mDebugMenu.mDebugOption_SetupForVideoCapture;
        }

        public bool IsDebugMenu_ShipInvinciblity()
        {
            return mDebugMenu.mDebugOption_ShipInvinciblity;
        }

        public bool IsDebugMenu_FreeCam()
        {
            return mDebugMenu.mDebugOption_FreeCam;
        }

        public void DEBUG_MaxOutPowerShot()
        {
            mSpaceShip.DEBUG_MaxOutPowerShot();
        }

        /// <summary>
        /// Forwards to the ship's own valid-time-to-die check.
        /// </summary>
        public bool IsValidTimeForShipToDie()
        {
            return mSpaceShip.IsValidTimeToDie();
        }

        /// <summary>
        /// Switches to fixed time steps with vertical sync.
        /// </summary>
        public void LockFrameRate()
        {
            // For frame stepping, lock the frame rate
            IsFixedTimeStep = true;

            // WaitForRetrace should get you as close to 60 FPS as possible
            mGraphics.SynchronizeWithVerticalRetrace = true;

            // If WaitForRetrace is false, TargetElapsedTime is used.  To get 60 FPS,
            //  use about 166,667 ticks, because there are 10,000,000 ticks per second,
            //  and 10,000,000 / 60 = 166,666.666 ticks.
            TargetElapsedTime = TimeSpan.FromTicks(166667);

        }

    }
}
