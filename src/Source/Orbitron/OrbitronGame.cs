/*
 * Provides the shared random helpers, fixed name tables for voice-over cues and on-screen text,
 * and a wide set of get/set pairs over the visibility, position and rotation of the game's entity
 * pools, alongside AI input handlers, a Win32 sticky-keys toggle and small data structs. The
 * accessors index straight into the entity collections, except that the position getters for
 * boostgates, fighters and swords read from mReplaySystem whenever IsReplaySystemRecording() is
 * false. Rotation is always read and written as the MeshToObject matrix of an object's first
 * renderable mesh. Ship fire requests share mShipFireRequestTimer across calls. The sticky-keys
 * toggle keeps a snapshot of the startup settings, and that snapshot is what the restore path
 * writes back.
 */
#region Using
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using EasyStorage;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Net;
using DPSF;
using DPSF.ParticleSystems;
// optimization
// accessibility
using System.Runtime.InteropServices;
using System.Windows.Forms;
#endregion

namespace Orbitron
{
    #region Camera Shake

    /// <summary>
    /// Random helpers shared by the whole program; both methods draw from one static generator, so
    /// every caller advances the same sequence.
    /// </summary>
    public static class RNG
    {
        /// <summary>
        /// Created once when RNG is first used, so later calls keep drawing from that one generator
        /// instead of building a new Random each time.
        /// </summary>
        private static Random random = new Random();

        /// <summary>
        /// Random.Next excludes its upper bound, so adding 1 makes max inclusive: GetRandomInt(1,
        /// 3) returns 1, 2 or 3. When min equals max + 1, as in (5, 4), Next(5, 5) returns 5. A max
        /// of int.MaxValue wraps max + 1 to int.MinValue in the default unchecked context, which
        /// makes Random.Next reject the range.
        /// </summary>
        public static int GetRandomInt(int min, int max)
        {
            return random.Next(min, max + 1);
        }

        /// <summary>
        /// Scales NextDouble, which lies in [0, 1), onto the span, so the result falls in [min,
        /// max). For (2, 4) a draw of 0.5 gives 2 + 0.5 * 2 = 3. If min is greater than max, the
        /// span is negative and results fall between max and min instead.
        /// </summary>
        public static float GetRandomFloat(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

    }
    #endregion
    public partial class OrbitronGame : Microsoft.Xna.Framework.Game
    {
        #region Constants

        /// <summary>
        /// These three strings are static and not readonly, so they start empty and any code in the
        /// class can replace them, with one value shared by every game instance.
        /// </summary>
        private static string mServerName = "";
        private static string mOnlineSystemMessage = "";
        private static string mOnlineSystemMessage_Detailed = "";
        /// <summary>
        /// readonly fixes only the array reference; because the field is public, any code can still
        /// overwrite individual entries. Holds twelve entries.
        /// </summary>
        public static readonly string[] mRingStrings = new string[]{
            "RING INTEGRITY INTACT",
            "RING STABILITY INTACT",
            "ALL SYSTEMS GO",
            "ALL SYSTEMS ENGAGED",
            "ALL CIRCUITS AT FULL POWER",
            "ALL FUNCTIONS OPERATIONAL",
            "ALL SUBROUTINES RESPONDING",
            "ALL ENEMIES READY FOR ATTACK",
            "ALL ENEMIES REPORTING FOR ACTION",
            "ALL CIRCUITS PRIMED",
            "HELLO WORLD!",
            "UNIT A-OK",
        };
        /// <summary>
        /// Twenty cue names where index n names the cue for wave n + 1; an index of 20 or more
        /// falls outside the array.
        /// </summary>
        private static readonly string[] mWaveAudioStrings = new string[]{
            "VO_Wave_01",
            "VO_Wave_02",
            "VO_Wave_03",
            "VO_Wave_04",
            "VO_Wave_05",
            "VO_Wave_06",
            "VO_Wave_07",
            "VO_Wave_08",
            "VO_Wave_09",
            "VO_Wave_10",
            "VO_Wave_11",
            "VO_Wave_12",
            "VO_Wave_13",
            "VO_Wave_14",
            "VO_Wave_15",
            "VO_Wave_16",
            "VO_Wave_17",
            "VO_Wave_18",
            "VO_Wave_19",
            "VO_Wave_20",
        };
        /// <summary>
        /// Runs parallel to mWaveAudioStrings, so the same index yields both the spoken cue and its
        /// matching text, for example index 4 gives "WAVE 5" and "VO_Wave_05".
        /// </summary>
        public static readonly string[] mWaveDisplayStrings = new string[]{
            "WAVE 1",
            "WAVE 2",
            "WAVE 3",
            "WAVE 4",
            "WAVE 5",
            "WAVE 6",
            "WAVE 7",
            "WAVE 8",
            "WAVE 9",
            "WAVE 10",
            "WAVE 11",
            "WAVE 12",
            "WAVE 13",
            "WAVE 14",
            "WAVE 15",
            "WAVE 16",
            "WAVE 17",
            "WAVE 18",
            "WAVE 19",
            "WAVE 20",
        };
        /// <summary>
        /// Eleven cue names in the listed order, reachable by indices 0 to 10.
        /// </summary>
        private static readonly string[] mMultiplierAudioStrings = new string[]{
                "VO_Multiplier_X005",
                "VO_Multiplier_X010",
                "VO_Multiplier_X020",
                "VO_Multiplier_X030",
                "VO_Multiplier_X040",
                "VO_Multiplier_X050",
                "VO_Multiplier_X060",
                "VO_Multiplier_X070",
                "VO_Multiplier_X080",
                "VO_Multiplier_X090",
                "VO_Multiplier_X100",
        };
        /// <summary>
        /// Four entries in the order listed; mSectorCriticalAudioStrings and
        /// mSectorDestroyedAudioStrings use the same order, so one sector index picks the matching
        /// cue from each of the three arrays.
        /// </summary>
        private static readonly string[] mSectorUnderAttackAudioStrings = new string[]{
            "VO_SectorA_UnderAttack",
            "VO_SectorB_UnderAttack",
            "VO_SectorC_UnderAttack",
            "VO_SectorD_UnderAttack",
        };
        private static readonly string[] mSectorCriticalAudioStrings = new string[]{
            "VO_SectorA_Critical",
            "VO_SectorB_Critical",
            "VO_SectorC_Critical",
            "VO_SectorD_Critical",
        };
        private static readonly string[] mSectorDestroyedAudioStrings = new string[]{
            "VO_SectorA_Destroyed",
            "VO_SectorB_Destroyed",
            "VO_SectorC_Destroyed",
            "VO_SectorD_Destroyed",
        };
        /// <summary>
        /// Five cue names, indices 0 to 4, in the order listed.
        /// </summary>
        private static readonly string[] mCountdownAudioStrings = new string[]{
            "VO_CountDown_01",
            "VO_CountDown_02",
            "VO_CountDown_03",
            "VO_CountDown_04",
            "VO_CountDown_05",
        };

        #endregion
        #region Access Functions - Spaceship

        /// <summary>
        /// The spaceship accessors forward straight to mSpaceShip without a null check, so
        /// mSpaceShip must already exist when they are called; only the two visibility setters
        /// below guard against null.
        /// </summary>
        public float GetSpaceshipHorizontalPosOffset()
        {
            return mSpaceShip.mObjectToRingPosOffset;
        }
        public float GetSpaceshipDistanceOffset()
        {
            return mSpaceShip.mObjectToRingDistanceOffset;
        }
        public void SetSpaceshipHorizontalPosOffset(float pos)
        {
            mSpaceShip.mObjectToRingPosOffset = pos;
        }
        /// <summary>
        /// Reads the Y component of the ship's actual position.
        /// </summary>
        public float GetSpaceshipVerticalPos()
        {
            return mSpaceShip.Position.Y;
        }
        /// <summary>
        /// Writes mVerticalMovement rather than Position, so GetSpaceshipVerticalPos does not
        /// necessarily return the value just set.
        /// </summary>
        public void SetSpaceshipVerticalPos(float pos)
        {
            mSpaceShip.mVerticalMovement = pos;
        }
        public bool GetSpaceshipIsMovingLeft()
        {
            return mSpaceShip.IsMovingLeft();
        }
        public bool GetSpaceshipIsMovingUp()
        {
            return mSpaceShip.IsMovingUp();
        }
        public int GetSpaceshipProjectileFiringIndex()
        {
            return mSpaceShip.mShipProjectile_FiringIndex;
        }
        public bool GetIsSpaceShipFiringPowerShot()
        {
            return mSpaceShip.mShipProjectile_IsFiringPowerShot;
        }
        public float GetShipTopMostVerticalPos()
        {
            return mSpaceShip.GetShipTopMostVerticalPos();
        }
        public float GetShipBottomMostVerticalPos()
        {
            return mSpaceShip.GetShipBottomMostVerticalPos();
        }
        /// <summary>
        /// Passes the caller's frame time through unchanged; the speed comes entirely from the
        /// ship's own method.
        /// </summary>
        public float GetShipMaxSpeed(GameTime game_time)
        {
            return mSpaceShip.GetShipMaxSpeed(game_time);
        }
        public IAudioEmitter GetPowershot(int index)
        {
            return mSpaceShip.GetPowershot(index);
        }
        public int GetMaxPowershots()
        {
            return mSpaceShip.GetMaxPowershots();
        }
        public bool GetIsPowershotActive(int index)
        {
            return mSpaceShip.GetIsPowershotActive(index);
        }
        public ObjectVisibility GetPowershotVisibility(int index)
        {
            return mSpaceShip.GetPowershotVisibility(index);
        }
        public Vector3 GetPowershotPos(int index)
        {
            return mSpaceShip.GetPowershotPos(index);
        }
        public void ForceSpaceShipPosAndRot(bool is_red_ship, Vector3 pos, float flip_rotation)
        {
            mSpaceShip.ForceSpaceShipPosAndRot(is_red_ship, pos, flip_rotation);
        }
        public void SetShipToUse_Red()
        {
            mSpaceShip.SetShipToUse_Red();
        }
        public void SetShipToUse_Blue()
        {
            mSpaceShip.SetShipToUse_Blue();
        }
        /// <summary>
        /// The null check lets this run when mSpaceShip has not been created yet, in which case it
        /// does nothing.
        /// </summary>
        public void SetRedShipVisibility(bool visibility)
        {
            if (mSpaceShip != null)
            {
                mSpaceShip.SetRedShipVisibility(visibility);
            }
        }
        public void SetBlueShipVisibility(bool visibility)
        {
            if (mSpaceShip != null)
            {
                mSpaceShip.SetBlueShipVisibility(visibility);
            }
        }
        public bool IsChosenShipRed()
        {
            return mSpaceShip.IsChosenShipRed();
        }

        #endregion
        #region Access Functions - Boostgates

        /// <summary>
        /// Hands out the gate object typed only as IAudioEmitter, so callers of this method see
        /// just that interface.
        /// </summary>
        public IAudioEmitter GetBoostgate(int index)
        {
            return mBoostgates[index];
        }
        public ObjectVisibility GetBoostgateVisibility(int index)
        {
            return mBoostgates[index].SceneObject.Visibility;
        }
        public void SetBoostgateVisibility(int index, ObjectVisibility visibility)
        {
            mBoostgates[index].SceneObject.Visibility = visibility;
        }
        public bool GetIsBoostgateActive(int index)
        {
            return mBoostgates[index].IsActive();
        }
        /// <summary>
        /// Returns the live gate position only while the replay system is recording; otherwise the
        /// position comes from mReplaySystem for the same index. So during a recording the value
        /// tracks the live object, while at other times it comes from the replay system even if the
        /// live gate has been moved with SetBoostgatePos.
        /// </summary>
        public Vector3 GetBoostgatePos(int index)
        {
            if (IsReplaySystemRecording())
            {
                return mBoostgates[index].Position;
            }
            else
            {
                return mReplaySystem.GetBoostgatePos(index);
            }
        }
        public void SetBoostgatePos(int index, Vector3 pos)
        {
            mBoostgates[index].Position = pos;
        }
        /// <summary>
        /// Rotation is the MeshToObject matrix of the first renderable mesh, so the scene object
        /// needs at least one mesh. The setter replaces that whole matrix, not just its rotation
        /// part.
        /// </summary>
        public Matrix GetBoostgateRot(int index)
        {
            return mBoostgates[index].SceneObject.RenderableMeshes[0].MeshToObject;
        }
        public void SetBoostgateRot(int index, Matrix rot)
        {
            mBoostgates[index].SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }
        public float GetBoostgateHorizontalPosOffset(int index)
        {
            return mBoostgates[index].mObjectToRingPosOffset;
        }

        #endregion
        #region Access Functions - Ship Shield

        /// <summary>
        /// All six shield accessors act on the single shield held by mSpaceShip, whatever index is
        /// passed.
        /// </summary>
        public ObjectVisibility GetShipShieldVisibility(int index)
        {
            return mSpaceShip.mShipShield.SceneObject.Visibility;
        }
        public void SetShipShieldVisibility(int index, ObjectVisibility visibility)
        {
            mSpaceShip.mShipShield.SceneObject.Visibility = visibility;
        }
        public Vector3 GetShipShieldPos(int index)
        {
            return mSpaceShip.mShipShield.Position;
        }
        public void SetShipShieldPos(int index, Vector3 pos)
        {
            mSpaceShip.mShipShield.Position = pos;
        }
        public Matrix GetShipShieldRot(int index)
        {
            return mSpaceShip.mShipShield.SceneObject.RenderableMeshes[0].MeshToObject;
        }
        public void SetShipShieldRot(int index, Matrix rot)
        {
            mSpaceShip.mShipShield.SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }

        #endregion
        #region Access Functions - Recon

        /// <summary>
        /// The recon accessors index mRecons directly with no range check of their own; atoms,
        /// quarks, scanners, carriers, scouts, power cells and multiplier models below follow the
        /// same pattern over their own collections.
        /// </summary>
        public ObjectVisibility GetReconVisibility(int index)
        {
            return mRecons[index].SceneObject.Visibility;
        }
        public void SetReconVisibility(int index, ObjectVisibility visibility)
        {
            mRecons[index].SceneObject.Visibility = visibility;
        }
        public Vector3 GetReconPos(int index)
        {
            return mRecons[index].Position;
        }
        public void SetReconPos(int index, Vector3 pos)
        {
            mRecons[index].Position = pos;
        }
        public Matrix GetReconRot(int index)
        {
            return mRecons[index].SceneObject.RenderableMeshes[0].MeshToObject;
        }
        public void SetReconRot(int index, Matrix rot)
        {
            mRecons[index].SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }

        #endregion
        #region Access Functions - Atom

        public ObjectVisibility GetAtomVisibility(int index)
        {
            return mAtoms[index].SceneObject.Visibility;
        }
        public void SetAtomVisibility(int index, ObjectVisibility visibility)
        {
            mAtoms[index].SceneObject.Visibility = visibility;
        }
        public Vector3 GetAtomPos(int index)
        {
            return mAtoms[index].Position;
        }
        public void SetAtomPos(int index, Vector3 pos)
        {
            mAtoms[index].Position = pos;
        }
        public Matrix GetAtomRot(int index)
        {
            return mAtoms[index].SceneObject.RenderableMeshes[0].MeshToObject;
        }
        public void SetAtomRot(int index, Matrix rot)
        {
            mAtoms[index].SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }

        #endregion
        #region Access Functions - Quark

        public ObjectVisibility GetQuarkVisibility(int index)
        {
            return mQuarks[index].SceneObject.Visibility;
        }
        public void SetQuarkVisibility(int index, ObjectVisibility visibility)
        {
            mQuarks[index].SceneObject.Visibility = visibility;
        }
        public Vector3 GetQuarkPos(int index)
        {
            return mQuarks[index].Position;
        }
        public void SetQuarkPos(int index, Vector3 pos)
        {
            mQuarks[index].Position = pos;
        }
        public Matrix GetQuarkRot(int index)
        {
            return mQuarks[index].SceneObject.RenderableMeshes[0].MeshToObject;
        }
        public void SetQuarkRot(int index, Matrix rot)
        {
            mQuarks[index].SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }

        #endregion
        #region Access Functions - Fighter

        /// <summary>
        /// Exposes the fighter through IAudioEmitter only, as with boostgates.
        /// </summary>
        public IAudioEmitter GetFighter(int index)
        {
            return mFighters[index];
        }
        public ObjectVisibility GetFighterVisibility(int index)
        {
            return mFighters[index].SceneObject.Visibility;
        }
        public void SetFighterVisibility(int index, ObjectVisibility visibility)
        {
            mFighters[index].SceneObject.Visibility = visibility;
        }
        /// <summary>
        /// Follows the same recording test as GetBoostgatePos: live position while recording,
        /// otherwise the replay system's stored fighter position.
        /// </summary>
        public Vector3 GetFighterPos(int index)
        {
            if (IsReplaySystemRecording())
            {
                return mFighters[index].Position;
            }
            else
            {
                return mReplaySystem.GetFighterPos(index);
            }
        }
        public void SetFighterPos(int index, Vector3 pos)
        {
            mFighters[index].Position = pos;
        }
        public Matrix GetFighterRot(int index)
        {
            return mFighters[index].SceneObject.RenderableMeshes[0].MeshToObject;
        }
        public void SetFighterRot(int index, Matrix rot)
        {
            mFighters[index].SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }

        #endregion
        #region Access Functions - Scanner

        public ObjectVisibility GetScannerVisibility(int index)
        {
            return mScanners[index].SceneObject.Visibility;
        }
        public void SetScannerVisibility(int index, ObjectVisibility visibility)
        {
            mScanners[index].SceneObject.Visibility = visibility;
        }
        public Vector3 GetScannerPos(int index)
        {
            return mScanners[index].Position;
        }
        public void SetScannerPos(int index, Vector3 pos)
        {
            mScanners[index].Position = pos;
        }
        public Matrix GetScannerRot(int index)
        {
            return mScanners[index].SceneObject.RenderableMeshes[0].MeshToObject;
        }
        public void SetScannerRot(int index, Matrix rot)
        {
            mScanners[index].SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }

        // scanner projectiles
        public ObjectVisibility GetScannerProjectileVisibility(int index, int projectile_index)
        {
            // Uses two indices: the first picks the scanner in mScanners, and the second picks the
            // projectile within that scanner's own set.
            return mScanners[index].GetScannerProjectileVisibility(projectile_index);
        }
        public void SetScannerProjectileVisibility(int index, int projectile_index, ObjectVisibility visibility)
        {
            mScanners[index].SetScannerProjectileVisibility(projectile_index, visibility);
        }
        public Vector3 GetScannerProjectilePos(int index, int projectile_index)
        {
            return mScanners[index].GetScannerProjectilePos(projectile_index);
        }
        public void SetScannerProjectilePos(int index, int projectile_index, Vector3 pos)
        {
            mScanners[index].SetScannerProjectilePos(projectile_index, pos);
        }
        public Matrix GetScannerProjectileRot(int index, int projectile_index)
        {
            return mScanners[index].GetScannerProjectileRot(projectile_index);
        }
        public void SetScannerProjectileRot(int index, int projectile_index, Matrix rot)
        {
            mScanners[index].SetScannerProjectileRot(projectile_index, rot);
        }

        #endregion
        #region Access Functions - Carrier

        public ObjectVisibility GetCarrierVisibility(int index)
        {
            return mCarriers[index].SceneObject.Visibility;
        }
        public void SetCarrierVisibility(int index, ObjectVisibility visibility)
        {
            mCarriers[index].SceneObject.Visibility = visibility;
        }
        public Vector3 GetCarrierPos(int index)
        {
            return mCarriers[index].Position;
        }
        public void SetCarrierPos(int index, Vector3 pos)
        {
            mCarriers[index].Position = pos;
        }
        public Matrix GetCarrierRot(int index)
        {
            return mCarriers[index].SceneObject.RenderableMeshes[0].MeshToObject;
        }
        public void SetCarrierRot(int index, Matrix rot)
        {
            mCarriers[index].SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }

        #endregion
        #region Access Functions - Scout

        public ObjectVisibility GetScoutVisibility(int index)
        {
            return mScouts[index].SceneObject.Visibility;
        }
        public void SetScoutVisibility(int index, ObjectVisibility visibility)
        {
            mScouts[index].SceneObject.Visibility = visibility;
        }
        public Vector3 GetScoutPos(int index)
        {
            return mScouts[index].Position;
        }
        public void SetScoutPos(int index, Vector3 pos)
        {
            mScouts[index].Position = pos;
        }
        public Matrix GetScoutRot(int index)
        {
            return mScouts[index].SceneObject.RenderableMeshes[0].MeshToObject;
        }
        public void SetScoutRot(int index, Matrix rot)
        {
            mScouts[index].SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }

        #endregion
        #region Access Functions - PowerCell

        public ObjectVisibility GetPowerCellVisibility(int index)
        {
            return mPowerCells[index].SceneObject.Visibility;
        }
        public void SetPowerCellVisibility(int index, ObjectVisibility visibility)
        {
            mPowerCells[index].SceneObject.Visibility = visibility;
        }
        public Vector3 GetPowerCellPos(int index)
        {
            return mPowerCells[index].Position;
        }
        public void SetPowerCellPos(int index, Vector3 pos)
        {
            mPowerCells[index].Position = pos;
        }
        public Matrix GetPowerCellRot(int index)
        {
            return mPowerCells[index].SceneObject.RenderableMeshes[0].MeshToObject;
        }
        public void SetPowerCellRot(int index, Matrix rot)
        {
            mPowerCells[index].SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }

        #endregion
        #region Access Functions - Multiplier

        /// <summary>
        /// These index mMultiplierModels, which is a different field from the multiplier voice-over
        /// names.
        /// </summary>
        public ObjectVisibility GetMultiplierVisibility(int index)
        {
            return mMultiplierModels[index].SceneObject.Visibility;
        }
        public void SetMultiplierVisibility(int index, ObjectVisibility visibility)
        {
            mMultiplierModels[index].SceneObject.Visibility = visibility;
        }
        public Vector3 GetMultiplierPos(int index)
        {
            return mMultiplierModels[index].Position;
        }
        public void SetMultiplierPos(int index, Vector3 pos)
        {
            mMultiplierModels[index].Position = pos;
        }
        public Matrix GetMultiplierRot(int index)
        {
            return mMultiplierModels[index].SceneObject.RenderableMeshes[0].MeshToObject;
        }
        public void SetMultiplierRot(int index, Matrix rot)
        {
            mMultiplierModels[index].SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }

        #endregion
        #region Access Functions - Sword

        public IAudioEmitter GetSword(int index)
        {
            return mSwords[index];
        }
        public ObjectVisibility GetSwordVisibility(int index)
        {
            return mSwords[index].SceneObject.Visibility;
        }
        public void SetSwordVisibility(int index, ObjectVisibility visibility)
        {
            mSwords[index].SceneObject.Visibility = visibility;
        }
        /// <summary>
        /// Uses the same recording test as boostgates and fighters to choose between the live sword
        /// and mReplaySystem.
        /// </summary>
        public Vector3 GetSwordPos(int index)
        {
            if (IsReplaySystemRecording())
            {
                return mSwords[index].Position;
            }
            else
            {
                return mReplaySystem.GetSwordPos(index);
            }
        }
        public void SetSwordPos(int index, Vector3 pos)
        {
            mSwords[index].Position = pos;
        }
        public Matrix GetSwordRot(int index)
        {
            return mSwords[index].SceneObject.RenderableMeshes[0].MeshToObject;
        }
        public void SetSwordRot(int index, Matrix rot)
        {
            mSwords[index].SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }

        #endregion
        #region Access Functions - Driller

        /// <summary>
        /// Drillers are reached through mDrillerManager.mDrillers rather than a pool field held on
        /// this class.
        /// </summary>
        public IAudioEmitter GetDriller(int index)
        {
            return mDrillerManager.mDrillers[index];
        }
        public ObjectVisibility GetDrillerVisibility(int index)
        {
            return mDrillerManager.mDrillers[index].SceneObject.Visibility;
        }
        public void SetDrillerVisibility(int index, ObjectVisibility visibility)
        {
            mDrillerManager.mDrillers[index].SceneObject.Visibility = visibility;
        }
        public Vector3 GetDrillerPos(int index)
        {
            return mDrillerManager.mDrillers[index].Position;
        }
        public void SetDrillerPos(int index, Vector3 pos)
        {
            mDrillerManager.mDrillers[index].Position = pos;
        }
        public Matrix GetDrillerRot(int index)
        {
            return mDrillerManager.mDrillers[index].SceneObject.RenderableMeshes[0].MeshToObject;
        }
        public void SetDrillerRot(int index, Matrix rot)
        {
            mDrillerManager.mDrillers[index].SceneObject.RenderableMeshes[0].MeshToObject = rot;
        }

        // driller beam
        public ObjectVisibility GetDrillerBeamVisibility(int index)
        {
            // The beam is a separate scene object with its own position field, Position_DrillBeam,
            // so setting a driller's position here does not move its beam, and the reverse holds
            // too.
            return mDrillerManager.mDrillers[index].SceneObject_mDrillerBeam.Visibility;
        }
        public void SetDrillerBeamVisibility(int index, ObjectVisibility visibility)
        {
            mDrillerManager.mDrillers[index].SceneObject_mDrillerBeam.Visibility = visibility;
        }
        public Vector3 GetDrillerBeamPos(int index)
        {
            return mDrillerManager.mDrillers[index].Position_DrillBeam;
        }
        public void SetDrillerBeamPos(int index, Vector3 pos)
        {
            mDrillerManager.mDrillers[index].Position_DrillBeam = pos;
        }
        public Matrix GetDrillerBeamRot(int index)
        {
            return mDrillerManager.mDrillers[index].SceneObject_mDrillerBeam.RenderableMeshes[0].MeshToObject;
        }
        public void SetDrillerBeamRot(int index, Matrix rot)
        {
            mDrillerManager.mDrillers[index].SceneObject_mDrillerBeam.RenderableMeshes[0].MeshToObject = rot;
        }

        #endregion
        #region AI Functions

        /// <summary>
        /// Rate-limits ship firing. Each call adds the frame's elapsed time to
        /// mShipFireRequestTimer, and a request is granted only once the total reaches the minimum
        /// for its kind; granting resets the total to zero. Say the minimum is 100 ms and frames
        /// are 16 ms apart: calls one to six reach at most 96 ms and return, the seventh reaches
        /// 112 ms and fires, and the count starts again from zero. In survival mode after game
        /// over, the method returns before the timer is touched.
        /// </summary>
        private void AIEvent_HandleShipFireRequest(GameTime game_time, bool is_auto_fire_request)
        {
            if (IsSurvivalMode() && IsGameOver())
                return;

            // update timer
            mShipFireRequestTimer += game_time.ElapsedGameTime;

            // auto fire override based on if we're requested to do auto fire logic
            if (is_auto_fire_request)
            {
                // Auto-fire requests are checked against their own minimum. Both kinds share one
                // timer, so a granted request of either kind restarts the wait for the other.
                if (mShipFireRequestTimer.TotalMilliseconds < MIN_TIME_BEFORE_SHIP_AUTO_FIRE_REQUEST_GRANTED)
                    return;
            }
            else
            {
                // The achievement manager is notified only when the ship was actually asked to
                // fire, not for requests rejected by the timer.
                if (mShipFireRequestTimer.TotalMilliseconds < MIN_TIME_BEFORE_SHIP_FIRE_REQUEST_GRANTED)
                    return;
            }

            // reset timer
            mShipFireRequestTimer = TimeSpan.FromMilliseconds(0.0);

            // request ship to fire
            mSpaceShip.ShipFireRequested();

            // achievements
            mAchievementManager.ShipFireRequested();
        }
        /// <summary>
        /// Unlike normal fire there is no timer here; every call outside survival game over goes
        /// straight to the ship.
        /// </summary>
        private void AIEvent_HandlePowerShotRequest()
        {
            if (IsSurvivalMode() && IsGameOver())
                return;

            mSpaceShip.PowerShotRequested();
        }
        /// <summary>
        /// Uses the same survival game-over guard and always passes 1 to WaveBombRequested.
        /// </summary>
        private void AIEvent_HandleWaveBombRequest()
        {
            if (IsSurvivalMode() && IsGameOver())
                return;

            mSpaceShip.WaveBombRequested(1);
        }

        #endregion
        #region Accessibility Functions
        // sticky keys toggle
        // http://msdn.microsoft.com/en-us/library/windows/desktop/ms646307(v=vs.85).aspx

        // shortcut keys
        // http://msdn.microsoft.com/en-us/library/windows/desktop/ms646307(v=vs.85).aspx

        public enum Actions
        {
            /// <summary>
            /// Members number from 0 in the order listed, so the trailing Count equals 5, the
            /// number of states before it.
            /// </summary>
            GAMESTATE_SPLASH_SCREEN,
            GAMESTATE_MAIN_MENU,
            GAMESTATE_SHIP_SELECT_MENU,
            GAMESTATE_CREDITS,
            GAMESTATE_GAME,
            Count,
        }

        /// <summary>
        /// Byte size of SKEY: two 4-byte uints make 8. It is written to cbSize and passed as the
        /// size argument, so it must change if SKEY's fields change.
        /// </summary>
        static uint SKEYSize = 8;
        /// <summary>
        /// Byte size of FILTERKEY: six 4-byte uints make 24.
        /// </summary>
        static uint FKEYSize = 24;
        /// <summary>
        /// Records whether the startup sticky-keys snapshot has been taken; it is set once and
        /// never cleared, so the snapshot is kept for the rest of the run.
        /// </summary>
        static bool StartupAccessibilitySet = false;
        /// <summary>
        /// On the first call, reads the current system sticky-keys settings into StartupStickyKeys.
        /// Restore requests write that snapshot back. Any other request turns off the sticky-keys
        /// shortcut flags, but only when sticky keys were off in the snapshot. Because the snapshot
        /// is taken on whichever call comes first, that first call must happen before anything else
        /// changes the settings; otherwise a later restore would bring back the changed values.
        /// </summary>
        public static void ToggleAccessibilityShortcutKeys(bool ReturnToStarting)
        {
            if (!StartupAccessibilitySet)
            {
                //setup our sizes
                StartupStickyKeys.cbSize = SKEYSize;
                // cbSize is set on the snapshot before this read; copies made from it later
                // inherit the same size without setting it again.
                SystemParametersInfo(SPI_GETSTICKYKEYS, SKEYSize, ref StartupStickyKeys, 0);
                StartupAccessibilitySet = true;
            }

            // Restores the snapshot exactly as captured, including whatever shortcut flags were
            // set at startup. Calling this first captures the settings and writes the same values
            // straight back.
            if (ReturnToStarting)
            {
                SystemParametersInfo(SPI_SETSTICKYKEYS, SKEYSize, ref StartupStickyKeys, 0);
                return;
            }

            //Setup our toggle
            SKEY toggleSticky = StartupStickyKeys;

            // Tests the snapshot, not the live system state. If sticky keys were already on at
            // startup, nothing is changed. Because SKEY is a struct, toggleSticky is a copy, so
            // clearing its bits leaves StartupStickyKeys intact for a later restore.
            if ((toggleSticky.dwFlags & SKF_STICKYKEYSON) == 0)
            {
                //cancel shortcutkeys
                toggleSticky.dwFlags = toggleSticky.dwFlags & ~SKF_HOTKEYACTIVE;
                toggleSticky.dwFlags = toggleSticky.dwFlags & ~SKF_CONFIRMHOTKEY;

                // Each AND with a complement clears just that one bit and leaves the other flags
                // as they were. The final argument 0 passes no update flags, so the change is not
                // written to the user profile.
                SystemParametersInfo(SPI_SETSTICKYKEYS, SKEYSize, ref toggleSticky, 0);
            }
        }

        //Declare the structures ( These need to be set to their size, or they wont be initialized correctly )
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct FILTERKEY
        {
            /// <summary>
            /// Six uints in declared order with sequential layout, 24 bytes in all, which is the
            /// size FKEYSize records.
            /// </summary>
            public uint cbSize;
            public uint dwFlags;
            public uint iWaitMSec;
            public uint iDelayMSec;
            public uint iRepeatMSec;
            public uint iBounceMSec;
        }

        /// <summary>
        /// Two uints in sequential layout, 8 bytes, matching SKEYSize; dwFlags carries the bits
        /// tested and cleared by the toggle above.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SKEY
        {
            public uint cbSize;
            public uint dwFlags;
        }

        #endregion
        #region Save Data

        /// <summary>
        /// Holds the two volume values as plain floats; nothing here limits their range.
        /// </summary>
        public struct tUserPreferences
        {
            public float mMusicVolume;
            public float mEffectsVolume;
        }

        #endregion
        #region Replay Support
        /// <summary>
        /// Game camera first, then four numbered cameras; the trailing Count equals 5 and can size
        /// per-camera arrays or bound a cycle through them.
        /// </summary>
        public enum eReplayCameras
        {
            REPLAY_CAMERA_GAME_CAM,
            REPLAY_CAMERA_CAM_1,
            REPLAY_CAMERA_CAM_2,
            REPLAY_CAMERA_CAM_3,
            REPLAY_CAMERA_CAM_4,

            Count,
        }
        #endregion
    }
}

#region Camera Shake
/// <summary>
/// Declared outside the Orbitron namespace, so it is reachable without a using directive.
/// mShakeOffset holds the shake's offset vector, and mShakeTimer and mShakeDuration are plain
/// floats whose units are not fixed here.
/// </summary>
public struct tCameraShakeInfo
{
    public bool mShaking;
    public float mShakeMagnitude;
    public float mShakeDuration;
    public float mShakeTimer;
    public Microsoft.Xna.Framework.Vector3 mShakeOffset;

    /// <summary>
    /// Sets every field back to false, zero or Vector3.Zero, so an existing value can be reset in
    /// place. Because this is a struct, calling Init on a copy, such as one returned from a
    /// property, leaves the original unchanged.
    /// </summary>
    public void Init()
    {
        mShaking = false;
        mShakeMagnitude = 0.0f;
        mShakeDuration = 0.0f;
        mShakeTimer = 0.0f;
        mShakeOffset = Microsoft.Xna.Framework.Vector3.Zero;
    }
}
#endregion
