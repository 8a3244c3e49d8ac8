/*
 * Runs one atom enemy. Once enabled, it takes a spawn point on the ring and a random height, then
 * drifts along the ring towards the ship while it spins. Enable calls SetupAtom and counts the
 * atom as active. Each live Update moves it on and turns its spin into the mesh transform; in
 * playback, Update copies the recorded visibility, position and rotation by index instead. Disable
 * saves the last position and hides the atom. BreakApart must come after Disable, because it
 * spawns the quarks from that saved position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;

namespace Orbitron
{
    //===============================================
    // * Atom
    // *
    // * The mine of the wave tables: drifts slowly around the ring towards the
    // * ship, spinning, and breaks apart into three Quarks when shot
    //===============================================
    class Atom : ObjectEntity
    {
        private enum Actions
        {
            ATOM_INACTIVE_AND_WAITING,
            ATOM_ACTIVE,

            Count, // Keep Last!
        };

        private const float ATOM_SPIN_SPEED                     = (0.05f);
        private const float ATOM_HORIZONTAL_MOVEMENT_SPEED      = (0.0003f);
        private const float ATOM_TOP_MOST_VERTICAL_POSITION     = (355.0f);
        private const float ATOM_BOTTOM_MOST_VERTICAL_POSITION  = (-410.0f);
        /// <summary>
        /// This is in milliseconds. SetupAtom loads it into mInvincibileTimer, and IsValidTimeToDie
        /// stays false until UpdateInvincibleTimer counts it down to 0, which takes about 60 frames
        /// at 16.7 ms each.
        /// </summary>
        private const float INVINCIBLE_TIME_WHEN_SPAWNED        = 1000.0f;

        private Actions mState;
        private float mSpin;
        private float mVerticalPosition;
        /// <summary>
        /// Disable fills this only when the atom was active, so it keeps the last live position for
        /// BreakApart.
        /// </summary>
        private Vector3 mPositionWhenDisabled;

        public override void Initialize(OrbitronGame orbitron_game, SceneInterface sceneinterface, string path, Matrix worldmatrix, float object_to_ring_distance_offset)
        {
            OrbitronGame = orbitron_game;
            Model = orbitron_game.Content.Load<Model>(path);
            ModelMesh = Model.Meshes[0];

            SceneObject = new SceneObject(ModelMesh);
            SceneObject.World = worldmatrix;
            SetDefaultObjectVisibilityOptions();
            sceneinterface.ObjectManager.Submit(SceneObject);

            mObjectToRingDistanceOffset = object_to_ring_distance_offset;
            // SetupAtom overwrites this on every Enable; this value only holds until then.
            mObjectToRingPosOffset = (5.88318539f);
            // The atom starts inactive, so the first Disable does not decrement the active-enemy
            // count.
            mState = Actions.ATOM_INACTIVE_AND_WAITING;
            mSpin = 0.0f;
            mHorizontalMovementSpeed = 0.0f;
            mInvincibileTimer = 0.0f;

            LoadContent(orbitron_game, sceneinterface, worldmatrix);
            CreateParticles();
        }

        public override void SetDefaultObjectVisibilityOptions()
        {
            SceneObject.Visibility = ObjectVisibility.Rendered;
        }

        public override void LoadContent(OrbitronGame orbitron_game, SceneInterface sceneinterface, Matrix worldmatrix)
        {
        }

        public override void UnloadContent()
        {
        }

        public override void CreateParticles()
        {
        }

        public override void GameStart(GameTime game_time)
        {
            Disable();
        }

        public override void HandleGameOver_SettingUpForReplay(GameTime game_time)
        {
        }

        public override void GameEnd()
        {
            Disable();
        }

        public override void Update(GameTime game_time, SceneObject ringworld, int index)
        {
            // Replays play back what was recorded; live, only an active atom moves
            if (!OrbitronGame.IsReplaySystemRecording() || mState == Actions.ATOM_ACTIVE)
            {
                UpdatePosition(game_time, index);
            }
        }

        // * BreakApart - Atom Class
        // *
        // * Splits the atom into three Quarks where it was before it was disabled
        // *
        public void BreakApart(GameTime game_time, float atoms_ring_offset_pos)
        {
            // This uses the position Disable saved, not Position, which Disable has already reset
            // to zero.
            OrbitronGame.SpawnQuarks(game_time, mPositionWhenDisabled, atoms_ring_offset_pos, mSpin);
        }

        private void SetupAtom(GameTime game_time)
        {
            mObjectToRingPosOffset = OrbitronGame.GetEnemySpawnPosition(false, OrbitronGame.IsGuardianMode());
            mVerticalPosition = RNG.GetRandomFloat(ATOM_TOP_MOST_VERTICAL_POSITION, ATOM_BOTTOM_MOST_VERTICAL_POSITION);

            // Drift towards the player
            mHorizontalMovementSpeed = OrbitronGame.GetFrameBasedTimer(game_time, ATOM_HORIZONTAL_MOVEMENT_SPEED);
            // The speed is fixed here at spawn and added to the ring offset on every
            // CalculatePosition. If the ship is left of the atom, the speed is negated, so the
            // atom moves left towards it and IsMovingLeft becomes true.
            if (OrbitronGame.IsObject1LeftOfObject2(OrbitronGame.GetSpaceshipHorizontalPosOffset(), mObjectToRingPosOffset))
            {
                mHorizontalMovementSpeed = -mHorizontalMovementSpeed;
            }

            mState = Actions.ATOM_ACTIVE;
            mInvincibileTimer = INVINCIBLE_TIME_WHEN_SPAWNED;
            SetDefaultObjectVisibilityOptions();

            // CalculatePosition also adds one step of movement, so the atom is placed one step
            // past its spawn point before the warp-in effect is shown there.
            CalculatePosition();
            OrbitronGame.Do_WarpIn_SpawnEffect(Position);
        }

        private void UpdatePosition(GameTime game_time, int index)
        {
            // Recording means live play, so the atom computes its own motion; otherwise the
            // recorded frame for this index replaces it.
            if (OrbitronGame.IsReplaySystemRecording())
            {
                UpdateInvincibleTimer(game_time);
                CalculatePosition();
                CalculateRotation(game_time);
            }
            else
            {
                SceneObject.Visibility = OrbitronGame.mReplaySystem.GetAtomVisibility(index);
                Position = OrbitronGame.mReplaySystem.GetAtomPos(index);
                SceneObject.RenderableMeshes[0].MeshToObject = OrbitronGame.mReplaySystem.GetAtomRot(index);
            }

            SceneObject.CalculateBounds();
            UpdateAudio();
        }

        private void CalculatePosition()
        {
            // The angle advances by the same speed each frame, so a negative speed walks the atom
            // the other way round the ring.
            mObjectToRingPosOffset += mHorizontalMovementSpeed;

            // The X and Y rotations both use the same angle on top of the ring's own rotation. The
            // rotated right vector, scaled by the distance offset, gives the atom's point on the
            // ring.
            Matrix ROT = OrbitronGame.RING_ROTATION_MATRIX * Matrix.CreateRotationX(mObjectToRingPosOffset) * Matrix.CreateRotationY(mObjectToRingPosOffset);
            Vector3 final_pos = OrbitronGame.RING_POSITION + (Vector3.Transform(OrbitronGame.RING_ROTATION_RIGHT, ROT) * mObjectToRingDistanceOffset);
            final_pos.Y += mVerticalPosition;
            Position = final_pos;
        }

        private void CalculateRotation(GameTime game_time)
        {
            float spin = game_time.ElapsedGameTime.Milliseconds * OrbitronGame.GetFrameBasedTimer(game_time, ATOM_SPIN_SPEED);
            // The step is negated when the atom moves left, so the spin follows the drift. The %
            // keeps the angle within plus or minus 360 degrees.
            mSpin = (mSpin + (IsMovingLeft() ? -spin : spin)) % 360.0f;

            // The fixed -1.6 radian turn about X is applied first, then the spin about Y, then the
            // move to Position.
            Matrix rotation = Matrix.CreateRotationX(-1.6f) * Matrix.CreateRotationY(MathHelper.ToRadians(mSpin));
            SceneObject.RenderableMeshes[0].MeshToObject = rotation * Matrix.CreateTranslation(Position);
        }

        public override void Enable(GameTime game_time)
        {
            SetupAtom(game_time);
            OrbitronGame.IncrementNumActiveEnemies();
        }

        public override void Disable()
        {
            // This guard means repeated Disable calls, such as GameStart followed by GameEnd,
            // decrement the active count only once and leave the saved position alone.
            if (mState != Actions.ATOM_INACTIVE_AND_WAITING)
            {
                mPositionWhenDisabled = Position;
                mState = Actions.ATOM_INACTIVE_AND_WAITING;
                OrbitronGame.DecrementNumActiveEnemies();
            }

            Position = Vector3.Zero;
            SceneObject.RenderableMeshes[0].MeshToObject = Matrix.CreateTranslation(Position);
            SceneObject.Visibility = ObjectVisibility.None;
        }

        public override bool IsValidTimeToDie()
        {
            return (mInvincibileTimer <= 0.0f);
        }

        public override bool IsMovingLeft()
        {
            return (mHorizontalMovementSpeed < 0);
        }

        public override bool IsActive()
        {
            return (mState != Actions.ATOM_INACTIVE_AND_WAITING);
        }
    }
}
