/*
 * Holds one frame of replay state as plain fields and fixed-size arrays of value-type records. The
 * arrays stay null until Init is first called. After that, each Init reuses the same arrays: it
 * zeroes them through Cleared and then marks every particle and audio slot as free. Array lengths
 * come from the game's maximum object counts, so slot i of an array can stand for one object of
 * that type. The only sized-by-product array is the scanner projectile array.
 */
using System;
using Microsoft.Xna.Framework;
using SynapseGaming.LightingSystem.Core;

namespace Orbitron
{
    /// <summary>
    /// Everything the ReplaySystem records for one frame of a Countdown game.
    /// </summary>
    public class ReplayData
    {
        // Number of each recorded object type (as many as the game makes)
        public const int NUM_BOOSTGATES = OrbitronGame.MAX_BOOSTGATES;
        public const int NUM_RECONS = OrbitronGame.MAX_RECONS;
        public const int NUM_ATOMS = OrbitronGame.MAX_ATOMS;
        public const int NUM_QUARKS = OrbitronGame.MAX_QUARKS;
        public const int NUM_FIGHTERS = OrbitronGame.MAX_FIGHTERS;
        public const int NUM_SCANNERS = OrbitronGame.MAX_SCANNERS;
        /// <summary>
        /// This count is per scanner. Init sizes mScannerProjectileData to NUM_SCANNERS times this
        /// value, so with 3 scanners and 4 projectiles each it would hold 12 slots.
        /// </summary>
        public const int NUM_PROJECTILES_PER_SCANNER = OrbitronGame.MAX_SCANNER_PROJECTILES;
        public const int NUM_CARRIERS = OrbitronGame.MAX_CARRIERS;
        public const int NUM_SCOUTS = OrbitronGame.MAX_SCOUTS;
        public const int NUM_POWERCELLS = OrbitronGame.MAX_POWERCELLS;
        public const int NUM_MULTIPLIERS = OrbitronGame.MAX_MULTIPLIER_MODELS;
        public const int NUM_SWORDS = OrbitronGame.MAX_SWORDS;
        public const int NUM_DRILLERS = OrbitronGame.MAX_DRILLERS;

        // Events per frame
        public const int MAX_PARTICLE_EFFECT_EVENTS = 28;
        /// <summary>
        /// Sets the length of mAudioEventInfo, so a frame has room for at most this many recorded
        /// sounds.
        /// </summary>
        public const int MAX_AUDIO_EVENTS_PER_FRAME = 10;

        /// <summary>
        /// Each record is a struct, so the arrays hold the records inline. Array.Clear therefore
        /// zeroes every field: visibility goes to its zero value, the position to the origin, and
        /// the rotation to an all-zero matrix rather than the identity.
        /// </summary>
        public struct BoostgateData { public ObjectVisibility mBoostgate_Visibility; public Vector3 mBoostgate_Pos; public Matrix mBoostgate_Rot; }
        public struct ShipShieldData { public ObjectVisibility mShipShield_Visibility; public Vector3 mShipShield_Pos; public Matrix mShipShield_Rot; }
        public struct ReconData { public ObjectVisibility mVisibility; public Vector3 mRecon_Pos; public Matrix mRecon_Rot; }
        public struct AtomData { public ObjectVisibility mVisibility; public Vector3 mAtom_Pos; public Matrix mAtom_Rot; }
        public struct QuarkData { public ObjectVisibility mVisibility; public Vector3 mQuark_Pos; public Matrix mQuark_Rot; }
        public struct FighterData { public ObjectVisibility mVisibility; public Vector3 mFighter_Pos; public Matrix mFighter_Rot; }
        public struct ScannerData { public ObjectVisibility mVisibility; public Vector3 mScanner_Pos; public Matrix mScanner_Rot; }
        public struct ScannerProjectileData { public ObjectVisibility mVisibility; public Vector3 mScannerProjectile_Pos; public Matrix mScannerProjectile_Rot; }
        public struct CarrierData { public ObjectVisibility mVisibility; public Vector3 mCarrier_Pos; public Matrix mCarrier_Rot; }
        public struct ScoutData { public ObjectVisibility mVisibility; public Vector3 mScout_Pos; public Matrix mScout_Rot; }
        public struct PowerCellData { public ObjectVisibility mVisibility; public Vector3 mPowerCell_Pos; public Matrix mPowerCell_Rot; }
        public struct MultiplierData { public ObjectVisibility mVisibility; public Vector3 mMultiplier_Pos; public Matrix mMultiplier_Rot; }
        public struct SwordData { public ObjectVisibility mVisibility; public Vector3 mSword_Pos; public Matrix mSword_Rot; }
        /// <summary>
        /// A driller stores two transforms, one for its body and one for its beam, each with its
        /// own visibility.
        /// </summary>
        public struct DrillerData
        {
            public ObjectVisibility mVisibility; public Vector3 mDriller_Pos; public Matrix mDriller_Rot;
            public ObjectVisibility mDrillerBeam_Visibility; public Vector3 mDrillerBeam_Pos; public Matrix mDrillerBeam_Rot;
        }
        /// <summary>
        /// The Color is a plain value. After clearing it becomes transparent black until an event
        /// fills the slot.
        /// </summary>
        public struct ParticleEffectData { public int mParticleEvent_Type; public Vector3 mParticleEvent_Pos; public Color mParticleEvent_Color; }
        /// <summary>
        /// Being a string, this field is null after Array.Clear until Init sets it.
        /// </summary>
        public struct AudioEventData { public string mAudioEvent_String; }

        // Basic info
        public int mPoints;
        public int mMultiplier;
        public bool mMotionBlurActive;
        public TimeSpan mGameModeTimer;

        // Ship
        public Vector3 mShip_Pos;
        public float mShip_SpeedIncreasePerFrame;
        public Matrix mShip_Rot;
        public float mShip_ObjectToRingPosOffset;
        public bool mShip_IsMovingLeft;
        public int mShipProjectile_FiringIndex;
        public bool mShipProjectile_IsFiringPowerShot;
        public bool mShip_IsDead;

        // Camera
        public Matrix mCam_ViewMatrix;
        public Vector3 mCam_ViewPosition;

        // Objects
        public ShipShieldData mShipShieldData;
        /// <summary>
        /// Every array below starts out null and is only allocated by Init.
        /// </summary>
        public BoostgateData[] mBoostgateData;
        public ReconData[] mReconData;
        public AtomData[] mAtomData;
        public QuarkData[] mQuarkData;
        public FighterData[] mFighterData;
        public ScannerData[] mScannerData;
        public ScannerProjectileData[] mScannerProjectileData;
        public CarrierData[] mCarrierData;
        public ScoutData[] mScoutData;
        public PowerCellData[] mPowerCellData;
        public MultiplierData[] mMultiplierData;
        public SwordData[] mSwordData;
        public DrillerData[] mDrillerData;

        // Events (a type of -1 and an empty string mark a free slot)
        public ParticleEffectData[] mParticleEffectsData;
        public AudioEventData[] mAudioEventInfo;

        //------------------------------------------------------------------------------
        // Allocates the arrays on the first call, clears them on later calls, and frees the event slots
        public void Init()
        {
            // Each call reuses the existing array when there is one, so calling Init every frame
            // allocates only once.
            mBoostgateData = Cleared(mBoostgateData, NUM_BOOSTGATES);
            mReconData = Cleared(mReconData, NUM_RECONS);
            mAtomData = Cleared(mAtomData, NUM_ATOMS);
            mQuarkData = Cleared(mQuarkData, NUM_QUARKS);
            mFighterData = Cleared(mFighterData, NUM_FIGHTERS);
            mScannerData = Cleared(mScannerData, NUM_SCANNERS);
            // Scanner projectiles are stored in one flat array covering all scanners, not one
            // array per scanner.
            mScannerProjectileData = Cleared(mScannerProjectileData, NUM_SCANNERS * NUM_PROJECTILES_PER_SCANNER);
            mCarrierData = Cleared(mCarrierData, NUM_CARRIERS);
            mScoutData = Cleared(mScoutData, NUM_SCOUTS);
            mPowerCellData = Cleared(mPowerCellData, NUM_POWERCELLS);
            mMultiplierData = Cleared(mMultiplierData, NUM_MULTIPLIERS);
            mSwordData = Cleared(mSwordData, NUM_SWORDS);
            mDrillerData = Cleared(mDrillerData, NUM_DRILLERS);
            mParticleEffectsData = Cleared(mParticleEffectsData, MAX_PARTICLE_EFFECT_EVENTS);
            mAudioEventInfo = Cleared(mAudioEventInfo, MAX_AUDIO_EVENTS_PER_FRAME);

            // Clearing leaves each type at 0, which is not the -1 free marker. This loop restores
            // the marker on every particle slot.
            for (int i = 0; i < MAX_PARTICLE_EFFECT_EVENTS; ++i)
            {
                mParticleEffectsData[i].mParticleEvent_Type = -1;
            }
            // Cleared strings are null rather than empty. This loop sets every audio slot to the
            // empty string that marks it free.
            for (int i = 0; i < MAX_AUDIO_EVENTS_PER_FRAME; ++i)
            {
                mAudioEventInfo[i].mAudioEvent_String = "";
            }
        }

        /// <summary>
        /// When the array is null, this allocates a new array of the given size. Otherwise it
        /// zeroes the existing array and returns it, ignoring size, so a reused array keeps its
        /// first length. All callers pass constants, so that length never changes between calls.
        /// </summary>
        private static T[] Cleared<T>(T[] array, int size)
        {
            if (array == null)
            {
                return new T[size];
            }
            Array.Clear(array);
            return array;
        }
    }
}
