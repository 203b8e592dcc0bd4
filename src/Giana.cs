/*
 * Runs the player character on top of the Hero base class. It handles the per-tick update,
 * reactions to input (move, jump, look, shoot), collisions, death and respawn, the switch between
 * normal and punk forms, and two single-use gadgets: a bubble that floats her and a soda jet she
 * steers. The situation is held in three enums (GianaState, BubbleState, SodaState), and most
 * overrides check them before handing off to the base behaviour. Many changes happen in
 * AnimationEnd: a gadget that is starting enters its loop, a breaking bubble returns her to
 * falling, and a transition restores the saved state and unfreezes the world. Timing compares
 * Util.GetSystemTime milliseconds against stored timestamps.
 */
using UnityEngine;

public class Giana : Hero
{
	/// <summary>
	/// Stability value a bubble gets back on every tick without contact. Contact drains (1 +
	/// speed/64) per second, so at zero speed it lasts 650 ms, and at speed 64 it lasts 325 ms.
	/// </summary>
	const float BUBBLE_ENDURANCE        = 0.65f;
	/// <summary>
	/// Caps climbing speed at -225 and sinking speed at 112.5 (half). A total speed above 285 while
	/// touching something pops the bubble at once.
	/// </summary>
	const float BUBBLE_MAX_SPEED        = 225f;
	/// <summary>
	/// This value times 1.35 (21.6 units) is also how far above her position the soda jet sits.
	/// </summary>
	const float COLLISION_POINT_CHECK_X = 16f;	// the hand: half the box width
	const float COLLISION_POINT_CHECK_Y = 32f;	// half the box height
	/// <summary>
	/// Limits the wall scan above the level to at most 17 columns (start through start + 16,
	/// inclusive).
	/// </summary>
	const int BACK_BOX_MARGIN = 16;
	/// <summary>
	/// How far her position drops when a water splash kills her.
	/// </summary>
	const float LineHeight = 32f;
	
    /// <summary>
    /// Y grows downward here, so this negative value makes the death hop go up first. UpdateTimed
    /// then adds 15 per second to it.
    /// </summary>
    private float m_startDeathJumpVelocity = -6.0f;
	private float m_currentDeathJumpVelocity;
	
	public AudioClip m_audioJump;
	
	/// <summary>
	/// Lethal parameter of the current death. AnimationEnd checks it for LETHAL_PARAM_FIRE to chain
	/// the looping fire animation.
	/// </summary>
	private int			m_deathParam = 0;
	
	/// <summary>
	/// Mirrors the game-progress punk flag. It selects the animation set, allows shooting, and
	/// turns a hit into a transition instead of a death.
	/// </summary>
	private bool		m_punk = false;
    private GianaState  m_gianaState = GianaState.STATE_NORMAL;
    private SodaState   m_sodaState = SodaState.SODA_INACTIVE;
    private BubbleState m_bubbleState = BubbleState.BUBBLE_INACTIVE;
	
	/// <summary>
	/// While set, CheckGravity returns false, so the elevator controls her height.
	/// </summary>
	private bool        m_onElevator = false;
	
	/// <value>
	/// Hold value of the collision during flying for bubbles.
	/// </value>
	private CollisionSpecs m_bubbleCollision = CollisionSpecs.COLLISION_NONE;

    /// <summary>
    /// Drained while the bubble touches something and reset whenever it doesn't. It pops at zero.
    /// </summary>
    private float       m_bubbleStability = 0.65f;
    /// <summary>
    /// Per-millisecond change of the bubble's vertical velocity. Sinking uses half this rate.
    /// </summary>
    private float       m_bubbleAccelerationRate = 0.25f;

    /// <summary>
    /// Start of the death sequence. UpdateTimed restarts the level 2000 ms after it.
    /// </summary>
    private long        m_deathTimer = 0;
    /// <summary>
    /// Set when flying starts. Floor contact in the first 1000 ms after this doesn't drain
    /// stability.
    /// </summary>
    private long        m_bubbleStartTime = 0;
	/// <summary>
	/// Non-zero while a take-off triggered by MoveLeft/MoveRight is boosting. After 250 ms it is
	/// cleared and JumpStop ends the climb.
	/// </summary>
	private long        m_bubbleAutoTakeOffTime = 0;
    /// <summary>
    /// Marks contact during the current tick. BubbleBreak sets it and the end of UpdateTimed clears
    /// it, so only contact that keeps going wears the bubble down.
    /// </summary>
    private bool		m_bubbleBreaking = false;
    /// <summary>
    /// Units per second, positive downward. It is turned into per-tick movement with delta * 0.001.
    /// </summary>
    private float       m_bubbleVerticalVelocity = 0.0f;
    private float       m_bubbleExtraAcceleration = 0.0f;
	/// <summary>
	/// True while the jump input is held during flight. JumpStart sets it and JumpStop clears it.
	/// </summary>
	private bool 		m_bubbleFlyUp = false;
	/// <summary>
	/// Set on activation so the looping fly sound starts only on the first climbing tick.
	/// </summary>
	private bool		m_bubbleFirstUp = false;
    /// <summary>
    /// Keeps the fall-out sound from playing again on later ticks.
    /// </summary>
    private bool		m_fallenOutOfLevel = false; 
    /// <summary>
    /// Blocks a second gadget while one is in use. The soda ending or a hard bubble break clears
    /// it.
    /// </summary>
    private bool        m_gadgetActive = false;
	
	private bool        m_sprinterAchievementLocked = true;
	/// <summary>
	/// X where the current run began, or -1 when no run is being measured.
	/// </summary>
	private float       m_sprintStart = -1;
    
	private SodaJet					m_sodaJet;
    private long		            m_sodaStartTime = 0;
    /// <summary>
    /// Number of volleys in flight. Shoot refuses at 2, and UnlockNextBullet or BulletHit count
    /// down.
    /// </summary>
    private int                     m_shotCounter = 0;
    /// <summary>
    /// State and animation name saved by StartTransition and restored in AnimationEnd.
    /// </summary>
    private Character.CharacterState m_stateBeforeTransition;
    private string                  m_animationNameBeforeTransition;
	
	/// <summary>
	/// The machines that gave her each gadget. They are told through GadgetUsed when it is spent.
	/// </summary>
	private VendingMachine			m_bubbleMachineListener;
	private VendingMachine			m_sodaMachineListener;
	
	/// <summary>
	/// Gadget flags indexed by GadgetType. Index 0 is read as soda and index 1 as bubble.
	/// </summary>
	private bool[]					m_inventory = new bool[2];
	
	private Game					m_game;
	private GianaLevel				m_level;
	
	
	
	
	
	
	/// <summary>
	/// Caches the game and the current level and reads the punk form and the sprinter achievement
	/// lock from game progress.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		m_game = Game.GetGame();
		m_level = m_game.GetCurrentLevel();
		
		m_punk = m_game.GetGameProgress().IsPunk();
		
		m_sprinterAchievementLocked = !m_game.GetGameProgress().GetAchievementsManager().IsAchievementUnlocked(AchievementsManager.AchievementId.ACHIEVEMENT_SPRINTER);
	}
	
	
	
	
	
	
	/// <summary>
	/// SetAnimations runs before the first StartAnimation so that "stand_right" resolves to a clip
	/// of the current form. The gadget inventory starts empty.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		
		SetAnimations();
		StartAnimation("stand_right");
		
		m_groundCollisionBoxAdd = 2;
		
		m_inventory[0] = false;
		m_inventory[1] = false;
	}
	
	
	
	
	
	
	/// <summary>
	/// Per-tick update with delta in milliseconds. The order is: transition lock, base update,
	/// death motion, block-under-feet notification, soda and bubble motion, fall-out check, sprint
	/// check, held-direction fix-up, and finally clearing the tick's bubble-contact flag.
	/// </summary>
	protected override void UpdateTimed(int delta)
	{
		m_actionKeyActive = m_level.IsActionKeyActive();
		
		// A transition keeps her inactive every tick before the base update, so she doesn't move
		// while the world is frozen.
		if (m_gianaState == GianaState.STATE_TRANSITION_TO_PUNK || m_gianaState == GianaState.STATE_TRANSITION_TO_NORMAL)
		{
            SetState(CharacterState.STATE_INACTIVE);
        }

        base.UpdateTimed(delta);
		
		// A water death is excluded here until AnimationEnd stamps m_deathTimer and returns the
		// state to normal. Its 2000 ms countdown therefore starts after the sinking animation.
		if (m_dead && m_gianaState != GianaState.STATE_DIE_WATER)
		{
			if (Util.GetSystemTime() - m_deathTimer > 2000)
            {
                m_game.RestartCurrentLevel();
            }
            else
            {
                // Death-hop gravity of 15 per second. At delta 16 it adds 0.24 per tick, so a hop
                // starting at -6 rises for 25 ticks before falling.
                m_currentDeathJumpVelocity += 15.0f * delta * 0.001f;
                m_position.y += m_currentDeathJumpVelocity;
            }
		}
		
        // While she stands on a block, the level is told about the block under her and the ones 32
        // units either side. The y + 1 probes one unit below her feet, and each side probe is
        // skipped past the layer's edges.
        if ((m_currentGroundCollisionId & CollisionHandler.COLLISION_FLAG_BLOCK) == CollisionHandler.COLLISION_FLAG_BLOCK)
        {
            m_level.CollisionBlock(CollisionSpecs.COLLISION_BOTTOM_WALL, new Vector2(m_position.x, m_position.y + 1), delta);

            if (m_position.x - 32f >= 0)
            {
                m_level.CollisionBlock(CollisionSpecs.COLLISION_BOTTOM_WALL, new Vector2(m_position.x - 32f, m_position.y + 1), delta);
            }

            if (m_position.x + 32f < m_level.GetLayer(LayerType.Layer_GP).GetWidth())
            {
                m_level.CollisionBlock(CollisionSpecs.COLLISION_BOTTOM_WALL, new Vector2(m_position.x + 32f, m_position.y + 1), delta);
            }
        }

		// Gadget motion only runs while she is active, so a transition or death stops it.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE)
		{
		
            if (m_sodaState == SodaState.SODA_LOOP)
            {
            	// The jet follows her each tick, 21.6 units above her position, before it runs.
            	m_sodaJet.SetPosition(new Vector2(m_position.x, m_position.y - COLLISION_POINT_CHECK_X * 1.35f));
                m_sodaJet.Run(delta);

				// The soda lasts 5000 ms. The jet is hidden, released and dropped, and
				// AnimationEnd for the end animation returns to SODA_INACTIVE.
				if (Util.GetSystemTime() - m_sodaStartTime > 5000)
				{
					StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "soda_end_left" : "soda_end_right");
                    m_sodaState = SodaState.SODA_ENDING;
					m_sodaJet.Hide();
					m_sodaJet.Release();
					m_sodaJet = null;
				}
            }
            
		
			switch (m_bubbleState)
			{
			case BubbleState.BUBBLE_FLYING:

                bool ignoreBottomWallForAWhileAfterFlyingStart = false;
                // Floor contact right after take-off is ignored for 1000 ms so that starting from
                // the ground doesn't wear the bubble down.
                if (m_bubbleCollision == CollisionSpecs.COLLISION_BOTTOM_WALL && Util.GetSystemTime() - m_bubbleStartTime < 1000)
                {
                    ignoreBottomWallForAWhileAfterFlyingStart = true;
                }

				if (m_bubbleBreaking && !ignoreBottomWallForAWhileAfterFlyingStart)
				{
					// Total speed from the vertical and horizontal velocities.
					float vel = Mathf.Sqrt(m_bubbleVerticalVelocity*m_bubbleVerticalVelocity + m_horizontalVelocity*m_horizontalVelocity);
					
					// Drain per tick is (1 + vel/64) * 0.001 * delta. For example, at vel 128 and
					// delta 20 it is 3 * 0.02 = 0.06, so the 0.65 endurance lasts about 11 ticks.
					m_bubbleStability -= (1.0f + vel / 64.0f) * 0.001f * delta;
					
					if (m_bubbleStability < 0.0f)
						m_bubbleStability = 0.0f;
						
					// Hitting something faster than 285 pops the bubble regardless of remaining
					// stability.
					if (vel > BUBBLE_MAX_SPEED + 60.0f)
						m_bubbleStability = 0.0f;
				}
				else
				{
					// Any tick without contact refills stability completely.
					m_bubbleStability = BUBBLE_ENDURANCE;
				}
				
				if (m_bubbleStability <= 0.0f)
				{
					// A hard break switches to BUBBLE_BREAKING, but the rest of this case still
					// moves her this tick.
					BubbleBreak(true);
				}
				
				if (m_bubbleAutoTakeOffTime != 0)
				{
					// During an automatic take-off the turn rate is used as extra climb
					// acceleration.
					m_bubbleExtraAcceleration = BUBBLE_TURN_RATE;
					
					if (Util.GetSystemTime() - m_bubbleAutoTakeOffTime > 250)
					{
						m_bubbleAutoTakeOffTime = 0;
						
						// Ending the boost through JumpStop clears m_bubbleFlyUp, so the bubble
						// begins to sink unless jump is pressed again.
						JumpStop();
					}
				}
                else
                {
                    m_bubbleExtraAcceleration = 0.0f;
                }
				
				if (m_bubbleFlyUp)
				{
					if (m_bubbleFirstUp)
					{
						Managers.AudioPlayer.PlaySound("giana_bubble_fly", true);
					}
					
					m_bubbleFirstUp = false;
					// Climbing makes the velocity more negative by (0.25 + extra) per ms. At delta
					// 20 without a boost that is -5 per tick, reaching the -225 cap after 45
					// ticks.
					m_bubbleVerticalVelocity -= delta * (m_bubbleAccelerationRate + m_bubbleExtraAcceleration);
					m_bubbleVerticalVelocity = Mathf.Max(m_bubbleVerticalVelocity, -BUBBLE_MAX_SPEED);
				}
				else
				{
					// With jump released it sinks at half the rate, capped at +112.5.
					m_bubbleVerticalVelocity += delta * 0.5f * m_bubbleAccelerationRate;
					m_bubbleVerticalVelocity = Mathf.Min(m_bubbleVerticalVelocity, BUBBLE_MAX_SPEED * 0.5f);
				}
                
				float velocity = m_bubbleVerticalVelocity * delta * 0.001f;
				
				// While touching, movement into the wall is cut off. A ceiling allows only
				// downward (positive) movement and a floor only upward movement.
				if (m_bubbleBreaking)
				{
					if (m_bubbleCollision == CollisionSpecs.COLLISION_TOP_WALL)
						velocity = Mathf.Max(0, velocity);
						
					if (m_bubbleCollision == CollisionSpecs.COLLISION_BOTTOM_WALL)
						velocity = Mathf.Min(0, velocity);
				}
				
                m_position.y += velocity;
                
				// Velocity is passed by reference so the base ceiling check can change it.
				CheckCollisionsTop(ref m_bubbleVerticalVelocity);
				break;
			case BubbleState.BUBBLE_BREAKING:
                if (m_bubbleCollision == CollisionSpecs.COLLISION_BOTTOM_WALL)
                {
                    // A bubble breaking on the floor lifts her 0.08 units per ms, 1.28 units at
                    // delta 16.
                    m_position.y -= 0.4f * 0.2f * delta;
                }
                break;
			}
            
		}
		
		// As Punkgiana falls down and pass level's lowest limit, she should lose 1 life,
		// and that her fallen animation is played only once. 
		if ((m_state & CharacterState.STATE_GROUND) != CharacterState.STATE_GROUND &&
			!m_dead && !m_fallenOutOfLevel && m_position.y >= (m_collisionLayerHeight + m_collisionBox.height))
		{
			m_fallenOutOfLevel = true;
			Managers.AudioPlayer.PlaySound("giana_loose_life");
		}	
		
		
		// The sprint counts once she has moved more than 2500 units from the run's start x, in
		// either direction.
		if (m_sprinterAchievementLocked && m_sprintStart != -1 && Mathf.Abs(m_position.x - m_sprintStart) > 2500.0f)
		{
			m_sprinterAchievementLocked = false;
			m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACHIEVEMENT_SPRINTER);
		}
		
		// This is a bug fix for the following bug :
		// - Giana soda pops in pool of water and drops to ground => Giana falls.
		// - If the game is paused, when it is unpaused, Giana won't move.
		// Fix that sets Giana to move after soda is done.
		if (m_state == CharacterState.STATE_FALLING && m_moveState == CharacterMoveState.MOVE_NONE)
		{
			if (m_level.IsWalkingLeft())
			{
				MoveLeft();
			}
			else if (m_level.IsWalkingRight())
			{
				MoveRight();
			}
		}

        // Clears contact for the next tick. Only collisions reported then will drain the bubble.
        m_bubbleBreaking = false;
	}
	
	
	
	
	
	
	/// <summary>
	/// Puts her back at a checkpoint. The direction string "left" faces left and any other value
	/// faces right, and a direction still held is resumed.
	/// </summary>
	public void Respawn(GameObject respawnObject)
	{
		Checkpoint checkpoint = respawnObject.GetComponent<Checkpoint>();
		
		SetColliding(true);
		
		m_currentDeathJumpVelocity = 0.0f;
		
        m_deathParam = 0;
		// Re-read because dying may have cleared the punk flag in game progress.
		m_punk = m_game.GetGameProgress().IsPunk();
		
		Respawn(new Vector2(checkpoint.m_position.x, checkpoint.m_position.y), (checkpoint.m_gianaDirection == "left" ? CharacterDirection.DIR_LEFT : CharacterDirection.DIR_RIGHT));
        // CorrectPosition runs right after placement so she starts from a corrected position at
        // the checkpoint.
        CorrectPosition(0);
		
		if (m_level.IsLeftKeyActive())
		{
			MoveLeft();
		}
		else if (m_level.IsRightKeyActive())
		{
			MoveRight();
		}
	}
	
	
	
	
	
	/// <summary>
	/// Jump input. With the bubble READY it launches flight, during flight it only sets climbing,
	/// and otherwise it starts an ordinary jump from the ground.
	/// </summary>
	public override void JumpStart()
	{
		// A manual jump cancels any automatic take-off boost. MoveLeft/MoveRight set it again
		// after their own call.
		if (m_bubbleAutoTakeOffTime != 0)
		{
			m_bubbleAutoTakeOffTime = 0;
		}
		
		// Ignored while she is inactive or any soda phase is running.
		if ((m_state & CharacterState.STATE_INACTIVE) != CharacterState.STATE_INACTIVE && m_sodaState == SodaState.SODA_INACTIVE)
		{
			m_lookDir = LookDirection.LOOK_NONE;
			m_lookOffset = 0;
			
			// Set in every active case, but only the BUBBLE_FLYING update reads it.
			m_bubbleFlyUp = true;

			if (m_bubbleState == BubbleState.BUBBLE_READY)
			{
				m_bubbleStartTime = Util.GetSystemTime();
				StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "bubble_fly_left" : "bubble_fly_right");
                m_bubbleState = BubbleState.BUBBLE_FLYING;
			}
			else if (m_bubbleState != BubbleState.BUBBLE_FLYING)
			{
				// An ordinary jump only starts when she isn't already falling or jumping.
				if (m_state != CharacterState.STATE_FALLING && m_state != CharacterState.STATE_JUMPING)
				{
					m_blocked = false;
					
					// If a direction is held while she is stopped, she starts walking so the jump
					// carries her along.
					if (m_moveState == CharacterMoveState.MOVE_NONE)
					{
						if (m_level.IsWalkingLeft())
						{
							MoveLeft();
						}
						else if (m_level.IsWalkingRight())
						{
							MoveRight();
						}
					}
					
					Managers.AudioPlayer.PlaySound("giana_jump");
					
					SetState(CharacterState.STATE_JUMPING);
					m_jumpState = CharacterJumpState.JUMP_START;
					
					// Negative because upward is negative y.
					m_currentJumpVelocity = -m_startJumpVelocity;
					m_gravity = m_jumpGravity;
					
					m_game.GetGameProgress().GetAchievementsManager().IncreaseJumpCount();
					// Clears the ground id so UpdateTimed stops sending block-under-feet
					// notifications once she leaves the ground.
					m_currentGroundCollisionId = CollisionHandler.COLLISION_FLAG_NONE;
				}
			}
		}
	}
	
	
	
	
	
	/// <summary>
	/// During flight, releasing jump only stops the climb and the bubble keeps flying. Otherwise
	/// the base handles it.
	/// </summary>
	public override void JumpStop()
	{
		if (m_bubbleState == BubbleState.BUBBLE_FLYING)
		{
			m_bubbleFlyUp = false;
		}
		else
		{
			base.JumpStop();
		}
	}
	
	
	
	
	
	/// <summary>
	/// During BUBBLE_ACTIVATING input is ignored. With soda running, the direction steers the jet
	/// instead of her.
	/// </summary>
	public override void MoveLeft()
	{
		if (m_bubbleState == BubbleState.BUBBLE_ACTIVATING)
		{
			return;
		}
		
		if (m_sodaState == SodaState.SODA_INACTIVE)
		{
			m_lookDir = LookDirection.LOOK_NONE;
			m_lookOffset = 0;
			
			// Pressing a direction while the bubble hovers launches it. JumpStart changes the
			// state to FLYING, so the block below runs in the same call.
			if (m_bubbleState == BubbleState.BUBBLE_READY)
			{
				JumpStart();
				m_bubbleAutoTakeOffTime = Util.GetSystemTime();
			}
			
			if (m_bubbleState == BubbleState.BUBBLE_FLYING)
			{
				// Flying uses the walk move state, or turn when she is facing the other way.
				SetMoveState(CharacterMoveState.MOVE_WALK);
				
				if (m_direction == CharacterDirection.DIR_RIGHT)
				{
					SetMoveState(CharacterMoveState.MOVE_TURN);
					StartAnimation("bubble_fly_left");
				}
				
				// Restores the fly clip, for example after a look-up animation was showing.
				if (GetCurrentAnimationName() != "bubble_fly_left")
					StartAnimation("bubble_fly_left");
			}
			else
			{
				base.MoveLeft();
			}
		}
		else if (m_sodaState == SodaState.SODA_LOOP)
		{
			// -100 steers the jet one way and MoveRight's +100 the other way. MoveStop stops the
			// rotation.
			m_sodaJet.StartRotating(-100);
		}
	}
	
	
	
	
	
	/// <summary>
	/// Mirror of MoveLeft for the right direction.
	/// </summary>
	public override void MoveRight()
	{
		if (m_bubbleState == BubbleState.BUBBLE_ACTIVATING)
		{
			return;
		}
		
		if (m_sodaState == SodaState.SODA_INACTIVE)
		{
			m_lookDir = LookDirection.LOOK_NONE;
			m_lookOffset = 0;
			
			if (m_bubbleState == BubbleState.BUBBLE_READY)
			{
				JumpStart();
				m_bubbleAutoTakeOffTime = Util.GetSystemTime();
			}
			
			if (m_bubbleState == BubbleState.BUBBLE_FLYING)
			{
				SetMoveState(CharacterMoveState.MOVE_WALK);
				
				if (m_direction == CharacterDirection.DIR_LEFT)
				{
					SetMoveState(CharacterMoveState.MOVE_TURN);
					StartAnimation("bubble_fly_right");
				}
				
				if (GetCurrentAnimationName() != "bubble_fly_right")
					StartAnimation("bubble_fly_right");
			}
			else
			{
				base.MoveRight();
			}
		}
		else if (m_sodaState == SodaState.SODA_LOOP)
		{
			m_sodaJet.StartRotating(100);
		}
	}
	
	
	
	
	
	/// <summary>
	/// While soda runs, releasing the direction only stops the jet turning and her own movement is
	/// left as it is.
	/// </summary>
	public override void MoveStop()
	{
		if (m_sodaState == SodaState.SODA_LOOP)
		{
			m_sodaJet.StopRotating();
		}
		else
		{
			base.MoveStop();
		}
	}
	
	
	
	
	
    /// <summary>
    /// Gravity is off during any soda phase, while the bubble is activating or hovering, and on an
    /// elevator. In other cases the base decides.
    /// </summary>
    protected override bool CheckGravity()
    {
		if (m_sodaState != SodaState.SODA_INACTIVE || m_bubbleState == BubbleState.BUBBLE_ACTIVATING ||
			m_bubbleState == BubbleState.BUBBLE_READY || m_onElevator)
		{
    		return false;
		}

        return base.CheckGravity();
    }
	
	
	
	
	
	/// <summary>
	/// While any bubble phase is active the requested move state is applied directly, which skips
	/// the base handling and the sprint tracking.
	/// </summary>
	protected override void UpdateMoveStateChanges()
	{
		if (m_bubbleState != BubbleState.BUBBLE_INACTIVE)
		{
			if (m_moveState != m_newMoveState)
			{
				m_moveState = m_newMoveState;
			}
		}
		else
		{
			// CheckForSprinterAchievement compares m_newMoveState with m_moveState, so it has to
			// run before the base call applies the change.
			CheckForSprinterAchievement();
			base.UpdateMoveStateChanges();
		}
	}
    
    
    
    
	
	
	/// <summary>
	/// During flight or breaking, a landing while flying triggers a soft break with floor contact,
	/// and a request to fall is refused by resetting m_newState. Any other change is applied
	/// without the base logic.
	/// </summary>
	protected override void UpdateStateChanges()
	{
		if (m_bubbleState == BubbleState.BUBBLE_FLYING || m_bubbleState == BubbleState.BUBBLE_BREAKING)
		{
			if (m_bubbleState == BubbleState.BUBBLE_FLYING && m_newState == CharacterState.STATE_GROUND)
			{
				m_bubbleCollision = CollisionSpecs.COLLISION_BOTTOM_WALL;
				BubbleBreak(false);
				// Allows Giana's legs animation to continued being played after bubble pop
				m_state = m_newState;
			}
			else if (m_state != m_newState)
			{
				if (m_newState == CharacterState.STATE_FALLING)
				{
					m_newState = m_state;
				}
				else
				{
					m_state = m_newState;
				}
			}
		}
		else
		{
			base.UpdateStateChanges();
		}
	}
	
	
	
	
	
	/// <summary>
	/// Because levels with water are considered as super high level, and that Giana should not collide
	/// with right or left walls when she is coming from above the level, this mechanism has been copied 
	/// from the floating background's one, see FloatingBackground.CheckCollisionsLeftRight in order 
	/// to replace base.CheckCollisionsLeftRight method.
	/// </summary>
	protected override bool CheckCollisionsLeftRight()
	{
		// A negative y means she is above the top of the level, where the map is treated as one
		// tall column of its top row.
		if (m_position.y < 0)
		{
			return CheckCollisionsLeftRightAboveLevel();
		}
		else
		{
			return base.CheckCollisionsLeftRight();
		}
	}
	
	
	
	
	
	/// <summary>
	/// Checks the Giana's collisions left right only in case she is above Level.
	/// This is the Giana specific version of the floating background's mechanism, 
	/// see FloatingBackground.CheckCollisionsLeftRight method.
	/// </summary>
	private bool CheckCollisionsLeftRightAboveLevel()
	{
		// Wall check above the level. It runs only when her integer position has changed since the
		// last check. It clamps her to the layer edges, then scans the top collision row under the
		// leading part of her box.
		int check_y = (int)m_position.y;
		int last_checked_y = (int)m_lastCollisionLeftRightChecked.y;
		
		int check_x;
		int last_checked_x;
		
		if (m_direction == CharacterDirection.DIR_LEFT)
		{
			// Floor when she moves left and Ceil when she moves right, so the comparison rounds in
			// the direction of travel.
			check_x = (int)Mathf.Floor(m_position.x);
			last_checked_x = (int)Mathf.Floor(m_lastCollisionLeftRightChecked.x);
		}
		else
		{
			check_x = (int)Mathf.Ceil(m_position.x);
			last_checked_x = (int)Mathf.Ceil(m_lastCollisionLeftRightChecked.x);
		}
		
		if (check_x == last_checked_x && check_y == last_checked_y)
		{
			return false;
		}
		
		m_lastCollisionLeftRightChecked = m_position;
		
		// Left edge limit is half the box width. With a 32-wide box, x is clamped to 16.
		if (m_position.x < ((int)m_collisionBox.width >> 1))
		{
			m_position.x = ((int)m_collisionBox.width >> 1);
			CollisionOccured(CollisionSpecs.COLLISION_LEFT_WALL, new Vector2(), 1, CollisionBoxType.CBOX_CORE);
			return true;
		}
		else if (m_position.x > m_collisionLayerWidth - m_collisionBox.width)
		{
			m_position.x = m_collisionLayerWidth - m_collisionBox.width;
			CollisionOccured(CollisionSpecs.COLLISION_RIGHT_WALL, new Vector2(), 1, CollisionBoxType.CBOX_CORE);
			return true;
		}
		
		CollisionHandler instance = CollisionHandler.Instance;
		
		int check_point;
		
		// Left scan. For example, x = 100 and box.x = -16 give start = 84 and end = 100, and
		// columns 100 down to 84 are tested.
		int start = (int)Mathf.Max(0, Mathf.Floor(m_position.x) + m_collisionBox.x);
		int end = (int)Mathf.Min(m_collisionLayerWidth - 1, m_position.x);
		
		if (m_direction == CharacterDirection.DIR_LEFT)
		{
			// Above the level only the top map row is tested.
			check_y = 0;
			end = (int)Mathf.Min(end, start + BACK_BOX_MARGIN);
			
			for (check_point = end; check_point >= start; check_point--)
			{
				if (instance.HasCollisionFlag(check_point, check_y, CollisionType.Collide))
				{
					// A hit pushes her right by up to one unit and records a wall collision.
					m_position.x = Mathf.Floor(m_position.x + 1.0f);
					CollisionOccured(CollisionSpecs.COLLISION_LEFT_WALL, new Vector2(), 1, CollisionBoxType.CBOX_CORE);
					// The last-checked point is stored one unit off so the next call doesn't skip
					// the recheck.
					m_lastCollisionLeftRightChecked = new Vector2(m_position.x + 1, m_position.y);
					return true;
				}
			}
		}
		
		// Right scan. With x = 100, box.x = -16 and width 32: start = 115, end = 100, and columns
		// 100 through 115 are tested.
		start = (int)Mathf.Min(m_collisionLayerWidth - 1, Mathf.Ceil(m_position.x) + m_collisionBox.x + m_collisionBox.width - 1);
		end = (int)Mathf.Max(0, m_position.x);
		
		if (m_direction == CharacterDirection.DIR_RIGHT)
		{
			check_y = 0;
			end = (int)Mathf.Max(end, start - BACK_BOX_MARGIN);
			
			for (check_point = end; check_point <= start; check_point++)
			{
				if (instance.HasCollisionFlag(check_point, check_y, CollisionType.Collide))
				{
					// A hit pushes her left by up to one unit. The offset last-checked point works
					// as on the left side.
					m_position.x = Mathf.Ceil(m_position.x - 1);
					CollisionOccured(CollisionSpecs.COLLISION_RIGHT_WALL, new Vector2(), 1, CollisionBoxType.CBOX_CORE);
					m_lastCollisionLeftRightChecked = new Vector2(m_position.x - 1, m_position.y);
					return true;
				}	
			}
		}
		
		return false;
	}
    
    
    
    
	
	/// <summary>
	/// Collision callback, ignored once she is dead. It feeds bubble contact, block notifications,
	/// water death and head bumps.
	/// </summary>
	protected override void CollisionOccured(CollisionSpecs type, Vector2 position, int collisionId, CollisionBoxType cbox)
	{
		if (m_dead) return;
			
		if (m_bubbleState == BubbleState.BUBBLE_FLYING)
		{
			// Any real contact during flight marks this tick as contact; collectables don't count.
			// The side of the latest report is kept, including COLLISION_NONE, for the push-away
			// limits in UpdateTimed.
			if (type != CollisionSpecs.COLLISION_NONE && type != CollisionSpecs.COLLISION_COLLECTABLE)
			{
				BubbleBreak(false);
			}
			m_bubbleCollision = type;
		}

		base.CollisionOccured(type, position, collisionId, cbox);
		
        if ((collisionId & CollisionHandler.COLLISION_FLAG_BLOCK) == CollisionHandler.COLLISION_FLAG_BLOCK)
        {
            // A block hit at the reported position is passed on to the level with zero delta.
            m_level.CollisionBlock(type, position, 0, cbox);
        }

		if (type == CollisionSpecs.COLLISION_BOTTOM_WALL)
		{
            if ((collisionId & CollisionHandler.COLLISION_FLAG_BLOCK) == CollisionHandler.COLLISION_FLAG_BLOCK)
            {
                // Same three-point notification as in UpdateTimed (under her and 32 units either
                // side), sent on landing with zero delta.
                m_level.CollisionBlock(type, new Vector2(m_position.x, m_position.y + 1), 0);

                if (m_position.x - 32f >= 0)
                {
                    m_level.CollisionBlock(type, new Vector2(m_position.x - 32f, m_position.y + 1), 0);
                }

                if (m_position.x + 32f < m_level.GetLayer(LayerType.Layer_GP).GetWidth())
                {
                    m_level.CollisionBlock(type, new Vector2(m_position.x + 32f, m_position.y + 1), 0);
                }
            }

            if ((collisionId & CollisionHandler.COLLISION_FLAG_WATER_SPLASH) == CollisionHandler.COLLISION_FLAG_WATER_SPLASH)
            {
                // A water splash kills her outright: punk is cleared, she becomes inactive and
                // sinks by LineHeight. AnimationEnd later starts the restart countdown.
                m_blink = false;
				m_game.GetGameProgress().SetPunk(false);
				
                m_dead = true;
                SetState(CharacterState.STATE_INACTIVE);
				m_gianaState = GianaState.STATE_DIE_WATER;
				m_position.y += LineHeight;
				StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "die_water_left" : "die_water_right");
				Managers.AudioPlayer.PlaySound("water_fall");
            }		
		}
		else if (type == CollisionSpecs.COLLISION_TOP_WALL)
		{
			if (m_bubbleState == BubbleState.BUBBLE_FLYING)
			{
				// A ceiling pops a flying bubble immediately, without the stability drain.
				BubbleBreak(true);
			}
			
			if ((m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING)
			{
				m_jumpState = CharacterJumpState.JUMP_FALL_START_OBSTACLE;
				SetState(CharacterState.STATE_FALLING);
				
				// A head bump turns 60% of the jump speed into falling speed, capped at the
				// maximum. For example, a jump velocity of -10 gives a falling velocity of 6.
				m_currentFallingVelocity = Mathf.Min(-m_currentJumpVelocity * 0.6f, m_maxFallingVelocity);
				
				Managers.AudioPlayer.PlaySound("head_obstacle");
			}
		}
	}
	
	
	
	
    /// <summary>
    /// Sets the look offset and animation. It does nothing when she is already looking up, using
    /// soda, in a non-flying bubble phase, or inactive.
    /// </summary>
    public override void LookUp(int move)
    {
        if (m_lookDir == LookDirection.LOOK_UP || m_sodaState != SodaState.SODA_INACTIVE ||
			m_bubbleState == BubbleState.BUBBLE_READY || m_bubbleState == BubbleState.BUBBLE_ACTIVATING ||
			m_bubbleState == BubbleState.BUBBLE_BREAKING || (m_state & CharacterState.STATE_INACTIVE) ==
			CharacterState.STATE_INACTIVE)
		{
            return;
		}

        // During flight she can look while moving, using the bubble look clips.
        if (m_bubbleState == BubbleState.BUBBLE_FLYING)
        {
            m_lookOffset = move;
            m_lookDir = LookDirection.LOOK_UP;

            StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "bubble_look_up_left" : "bubble_look_up_right");
        }
        else
        {
            // On foot, looking requires standing still. In the air the offset is set but the clip
            // isn't changed.
            if (m_moveState != CharacterMoveState.MOVE_NONE)
			{
                return;
			}
		
	        m_lookOffset = move;
	        m_lookDir = LookDirection.LOOK_UP;
	        
	        if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING &&
	            (m_state & CharacterState.STATE_JUMPING) != CharacterState.STATE_JUMPING)
	        {
	            StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "look_up_left" : "look_up_right");
	        }
        }
    }
	
	
	
	
    /// <summary>
    /// Counterpart of LookUp for looking down, with the same guards and air rule.
    /// </summary>
    public override void LookDown(int move)
    {
        if (m_lookDir == LookDirection.LOOK_DOWN || m_sodaState != SodaState.SODA_INACTIVE ||
			m_bubbleState == BubbleState.BUBBLE_READY || m_bubbleState == BubbleState.BUBBLE_ACTIVATING ||
			m_bubbleState == BubbleState.BUBBLE_BREAKING || (m_state & CharacterState.STATE_INACTIVE) ==
			CharacterState.STATE_INACTIVE)
        {
            return;
        }

        if (m_bubbleState == BubbleState.BUBBLE_FLYING)
        {
            m_lookOffset = move;
            m_lookDir = LookDirection.LOOK_DOWN;

            StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "bubble_look_down_left" : "bubble_look_down_right");
        }
        else
        {
            if (m_moveState != CharacterMoveState.MOVE_NONE) return;

            m_lookOffset = move;
            m_lookDir = LookDirection.LOOK_DOWN;

            if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING &&
                (m_state & CharacterState.STATE_JUMPING) != CharacterState.STATE_JUMPING)
            {
                StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "look_down_left" : "look_down_right");
            }
        }
    }
	
	
	
	
    /// <summary>
    /// Clears the look and restores the fly or stand clip. BUBBLE_ACTIVATING is not among its
    /// guards, unlike LookUp and LookDown.
    /// </summary>
    public override void LookEnd()
    {
        if (m_lookDir == LookDirection.LOOK_NONE ||	m_sodaState != SodaState.SODA_INACTIVE ||
			m_bubbleState == BubbleState.BUBBLE_READY || m_bubbleState == BubbleState.BUBBLE_BREAKING ||
			(m_state & CharacterState.STATE_INACTIVE) == CharacterState.STATE_INACTIVE)
        {
            return;
        }

        if (m_bubbleState == BubbleState.BUBBLE_FLYING)
        {
            m_lookOffset = 0;
            m_lookDir = LookDirection.LOOK_NONE;

            StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "bubble_fly_left" : "bubble_fly_right");
        }
        else
        {
            if (m_moveState != CharacterMoveState.MOVE_NONE)
			{
                return;
			}
		
	        m_lookOffset = 0;
	        m_lookDir = LookDirection.LOOK_NONE;
	        
	        if ((m_state & CharacterState.STATE_FALLING) != CharacterState.STATE_FALLING &&
	            (m_state & CharacterState.STATE_JUMPING) != CharacterState.STATE_JUMPING)
	        {
	            StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "stand_left" : "stand_right");
	        }
        }

    }
	
	
	
	
	
	
	/// <summary>
	/// A soft break (hard == false) only marks contact for this tick, so stability drains. The
	/// first hard break restores normal move rates, frees the gadget slot, swaps the sounds and
	/// enters BUBBLE_BREAKING. Later hard calls change nothing.
	/// </summary>
	private void BubbleBreak(bool hard)
	{
		m_bubbleBreaking = true;
		
		if (hard)
        {
			if (m_bubbleState != BubbleState.BUBBLE_BREAKING)
	        {
	            m_rebounding = false;
	            m_gadgetActive = false;
	
	            m_accelerationRate = ACCELERATION_RATE;
	            m_slowdownRate = SLOWDOWN_RATE;
	            m_turnRate = TURN_RATE;
	
				m_blocked = false;
				
				Managers.AudioPlayer.StopSound("giana_bubble_fly");
				Managers.AudioPlayer.PlaySound("giana_bubble_break");
				
				// Cleared because the breaking phase has its own handling and no longer drains
				// stability.
				m_bubbleBreaking = false;
				m_bubbleState = BubbleState.BUBBLE_BREAKING;
				StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "bubble_break_left" : "bubble_break_right");
			}
        }
	}

	
	
	
	
	/// <summary>
	/// Only an object whose flags equal FLAG_FIREBALL exactly is picked up. Any other flag, or a
	/// combination of flags, is ignored.
	/// </summary>
	protected override void CollectOccured(LevelObject gameObject)
	{
		if (gameObject.GetFlags() == LevelObject.FLAG_FIREBALL)
		{
			m_level.PickupBall(gameObject);
		}
	}


	
	
	
	
	/// <summary>
	/// Reports the cached form flag, which StartTransition and AnimationEnd keep in line with game
	/// progress.
	/// </summary>
	public bool IsPunk()
    {
		return m_punk;
	}
    
	
    
    
    
	
	/// <summary>
	/// Score changes are sent to the level.
	/// </summary>
	protected override void UpdateScore(int score)
	{
		m_level.UpdateScore(score);
	}
	
	
	
	
	
    /// <summary>
    /// Empty override, so soda push vectors have no effect on her.
    /// </summary>
    public override void OnSodaCollision(ref Vector2 pushVector)
    {
    }


    /// <summary>
    /// Starts a form change and freezes the world. Leaving punk takes effect at once (flag,
    /// progress, animation set). Becoming punk waits for AnimationEnd.
    /// </summary>
    public void StartTransition()
    {
        m_stateBeforeTransition = m_state;
        m_state = CharacterState.STATE_INACTIVE;
		
		if (m_punk)
		{
			m_gianaState = GianaState.STATE_TRANSITION_TO_NORMAL;
			
			m_game.GetGameProgress().SetPunk(false);
			m_punk = false;
			SetAnimations();
		}
		else
		{
        	m_gianaState = GianaState.STATE_TRANSITION_TO_PUNK;
		}
		
		Managers.AudioPlayer.PlaySound(m_gianaState == GianaState.STATE_TRANSITION_TO_NORMAL ? "giana_transition_normal" : "giana_transition_punk");

        // The logical animation name is saved after any set swap. AnimationEnd replays it, or
        // remaps it when it names a shooting clip.
        m_animationNameBeforeTransition = GetCurrentAnimationName();

        switch (m_direction)
        {
        case CharacterDirection.DIR_LEFT :
			StartAnimationEx(m_gianaState == GianaState.STATE_TRANSITION_TO_NORMAL ? "transition_left_normal" : "transition_left_punk", 2);
            
			break;
        case CharacterDirection.DIR_RIGHT :
			StartAnimationEx(m_gianaState == GianaState.STATE_TRANSITION_TO_NORMAL ? "transition_right_normal" : "transition_right_punk", 2);
	
			break;
        }
		
		m_level.FreezeWorld();
    }
    
    
    
    
    
    /// <summary>
    /// Messages are dropped while the level is inactive. A deadly collision is routed by its lethal
    /// parameter.
    /// </summary>
    public override void SendMessage(int message, int param)
    {
		if (!GianaLevel.s_active)
		{
			// Prevents death while level is inactive.
			return;
		}
		
        switch(message)
        {
        case LevelObject.MESSAGE_DEADLY_COLLISION :
            switch (param)
            {
            // A forced kill clears punk and restarts the level immediately, without a death
            // animation.
            case LevelObject.LETHAL_PARAM_FORCE :
				m_game.GetGameProgress().SetPunk(false);
				m_game.RestartCurrentLevel();
                break;
            case LevelObject.LETHAL_PARAM_FIRE :
                DeadlyCollision(LETHAL_PARAM_FIRE);
                break;
            case LevelObject.LETHAL_PARAM_NORMAL :
                DeadlyCollision(LETHAL_PARAM_NORMAL);
                break;
            }
            break;
        }
    }

    /// <summary>
    /// Picks a shooting clip: a jump clip in the air, a stand clip when idle on the ground, and a
    /// walk clip for any movement.
    /// </summary>
    private void StartShootingAnimation()
    {
        if ((m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING || (m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
        {
            StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "shoot_jump_left" : "shoot_jump_right");
        }
        else if ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND)
        {
            switch (m_moveState)
            {
                case CharacterMoveState.MOVE_NONE:
                    StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "shoot_stand_left" : "shoot_stand_right");
                break;
                case CharacterMoveState.MOVE_WALK :
                case CharacterMoveState.MOVE_RUN :
                case CharacterMoveState.MOVE_SLOWDOWN :
                case CharacterMoveState.MOVE_TURN :
                    StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "shoot_walk_left" : "shoot_walk_right");
                break;
            }
        }
    }

    /// <summary>
    /// Ends shooting and restores the clip that fits her state. Facing left while turning plays
    /// "turn_right" and facing right plays "turn_left".
    /// </summary>
    private void EndShootingAnimation()
    {
        m_isShooting = false;
        
        if ((m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND)
        {
            switch (m_moveState)
            {
                case CharacterMoveState.MOVE_NONE:
                    StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "stand_left" : "stand_right");
                break;
                case CharacterMoveState.MOVE_RUN:
                    StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "run_left" : "run_right");
                break;
                case CharacterMoveState.MOVE_WALK:
                case CharacterMoveState.MOVE_SLOWDOWN:
                    StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "left" : "right");
                break;
                case CharacterMoveState.MOVE_TURN:
                    StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "turn_right" : "turn_left"); 
                break;
            }
        }
        else if ((m_state & CharacterState.STATE_JUMPING) == CharacterState.STATE_JUMPING)
        {
            if (m_jumpState == CharacterJumpState.JUMP_START)
            {
                StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "jump_start_left" : "jump_start_right");
            }
            else if (m_jumpState == CharacterJumpState.JUMP_LOOP)
            {
                StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "jump_loop_left" : "jump_loop_right");
            }
        }
        else if ((m_state & CharacterState.STATE_FALLING) == CharacterState.STATE_FALLING)
        {
            if (m_jumpState == CharacterJumpState.JUMP_FALL_START)
            {
                StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "fall_start_left" : "fall_start_right");
            }
            else if (m_jumpState == CharacterJumpState.JUMP_FALL_LOOP)
            {
                StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "fall_loop_left" : "fall_loop_right");
            }
        }
    }

    /// <summary>
    /// Shoot input. Any bubble past activating is popped hard instead of firing. Otherwise, as punk
    /// and with fewer than 2 volleys out, it fires a volley.
    /// </summary>
    public void Shoot()
    {

		// The look offset is reset even when the shot is refused.
		m_lookOffset = 0;

        if (m_dead)
        {
            return;
        }
        
        if (m_sodaState != SodaState.SODA_INACTIVE)
        {
            return;
        }
        
        if (m_bubbleState != BubbleState.BUBBLE_INACTIVE)
        {
            if (m_bubbleState != BubbleState.BUBBLE_ACTIVATING)
            	BubbleBreak(true);
        }
        else
        {
            if (m_shotCounter >= 2)
                return;

            if (m_punk == false)
                return;

            m_isShooting = true;
            StartShootingAnimation();
            ++m_shotCounter;

            Managers.AudioPlayer.PlaySound("giana_shoot");
            Vector2 shotPosition = new Vector2(0, 0);
            // Shots spawn at her hand: 32 above her position and 16 ahead in her facing direction.
            shotPosition.y = m_position.y - COLLISION_POINT_CHECK_Y;
            shotPosition.x = m_position.x + ((m_direction == CharacterDirection.DIR_LEFT) ? -COLLISION_POINT_CHECK_X : COLLISION_POINT_CHECK_X);

            GameObject mainShot = CreateGianaShot(1);
            GianaShot shot = mainShot.GetComponent<GianaShot>();
            // 0 means fire left and 1 fire right. The last argument is the shot's index.
            shot.StartShoot((m_direction == CharacterDirection.DIR_LEFT) ? 0 : 1, GetComponent<Character>(), 1);
            
            LevelObject levelObject = mainShot.GetComponent<LevelObject>();
            levelObject.SetPosition(shotPosition);

            m_level.AddBullet(shot);

            // Indices 2 to 4 add three child shots at the same spot, linked to the main shot. Each
            // of the four is registered with the level.
            for (int shotCounter = 2; shotCounter < 5; ++shotCounter)
            {
                GameObject neighbourShot = CreateGianaShot(shotCounter);
                GianaShot neighbourShotComponent = neighbourShot.GetComponent<GianaShot>();
                neighbourShotComponent.StartShoot((m_direction == CharacterDirection.DIR_LEFT) ? 0 : 1, GetComponent<Character>(), shotCounter);
                levelObject = neighbourShot.GetComponent<LevelObject>();
                levelObject.SetPosition(shotPosition);

                shot.AddChildShot(neighbourShotComponent);
                m_level.AddBullet(neighbourShotComponent);
            }
        }
    }

    /// <summary>
    /// Loads the shot prefab by resource path on each call and returns null if it isn't found. The
    /// new shot is named with its index and placed under her parent.
    /// </summary>
    private GameObject CreateGianaShot(int shotIndex)
    {
        GameObject girlShotPrefab = (GameObject)Resources.Load("prefabs/gianashot", typeof(GameObject));
        if (girlShotPrefab == null)
        {
            return null;
        }

        GameObject newShot = (GameObject)Instantiate(girlShotPrefab);
        newShot.name = "gianashot_" + shotIndex;
        newShot.transform.parent = transform.parent.transform;

        return newShot;
    }
    
    /// <summary>
    /// Frees one volley slot, never going below zero. BulletHit does the same.
    /// </summary>
    public void UnlockNextBullet()
    {
        m_shotCounter = Mathf.Max(0, m_shotCounter - 1);
    }
    
    public override void BulletHit()
    {
    	m_shotCounter = Mathf.Max(0, m_shotCounter - 1);
    }
	
	/// <summary>
	/// Measures runs. Leaving standstill for anything but a turn, or leaving a turn for anything
	/// but standstill, starts a run at the current x. Changing to standstill or a turn ends the
	/// run. For example, NONE→WALK starts, WALK→RUN keeps it, and RUN→TURN sets -1.
	/// </summary>
	private void CheckForSprinterAchievement()
	{
		if (m_sprinterAchievementLocked && m_newMoveState != m_moveState)
			{
			switch (m_moveState)
			{
			case CharacterMoveState.MOVE_NONE :
				if (m_newMoveState != CharacterMoveState.MOVE_TURN)
				{
					m_sprintStart = m_position.x;
			}
				break;
			case CharacterMoveState.MOVE_TURN :
				if (m_newMoveState != CharacterMoveState.MOVE_NONE)
				{
					m_sprintStart = m_position.x;
				}
				break;
			}
			
			switch (m_newMoveState)
			{
			case CharacterMoveState.MOVE_NONE :
			case CharacterMoveState.MOVE_TURN :
			m_sprintStart = -1;
				break;
			}
		}
	}
	
	
	
	
	
	/// <summary>
	/// Stores a gadget from a machine, shows its input key and remembers the machine so it can be
	/// told when the gadget is used.
	/// </summary>
	public void GadgetCollected(VendingMachine source)
	{
		Managers.AudioPlayer.PlaySound("gadget");
		m_inventory[(int)source.GetGadgetType()] = true;
		
		if (source.GetGadgetType() == VendingMachine.GadgetType.GADGET_BUBBLE)
		{
			Game.GetGame().SetKeyVisible((int)DPadKey.KEY_BUBBLE, true);
			m_bubbleMachineListener = source;
		}
		else
		{
			Game.GetGame().SetKeyVisible((int)DPadKey.KEY_SODA, true);
			m_sodaMachineListener = source;
		}
		
		Game.GetGame().SetKeyVisible((source.GetGadgetType() == VendingMachine.GadgetType.GADGET_BUBBLE) ? (int)DPadKey.KEY_BUBBLE : (int)DPadKey.KEY_SODA, true);
	}




	
	/// <summary>
	/// Possible only on the ground, with no gadget active and a bubble in the inventory. It swaps
	/// in the bubble move rates, uses up the item, hides the key and notifies the machine.
	/// AnimationEnd then moves it to READY.
	/// </summary>
	public void ActivateBubble()
    {
        if (m_gadgetActive == false && (m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND && m_inventory[1] == true)
        {
            m_gadgetActive = true;
            m_rebounding = true;
			m_bubbleStability = BUBBLE_ENDURANCE;
			m_bubbleCollision = CollisionSpecs.COLLISION_NONE;
			m_bubbleBreaking = false;
			
			Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACHIEVEMENT_BUBBLE_HEAD);
            
            // Override default move values
            m_accelerationRate = BUBBLE_ACCELERATION_RATE;
            m_slowdownRate = BUBBLE_SLOWDOWN_RATE;
            m_turnRate = BUBBLE_TURN_RATE;
			
            m_bubbleState = BubbleState.BUBBLE_ACTIVATING;
            StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "bubble_start_left" : "bubble_start_right");
            
			m_bubbleFirstUp = true;

			Managers.AudioPlayer.PlaySound("giana_bubble_start");
			
			m_bubbleVerticalVelocity = 0.0f;
            m_blocked = false;
            
            SetMoveState(CharacterMoveState.MOVE_NONE);
			
			m_inventory[1] = false;
			Game.GetGame().SetKeyVisible((int)DPadKey.KEY_BUBBLE, false);
			
			m_bubbleMachineListener.GadgetUsed();
        }
    }

    /// <summary>
    /// Like ActivateBubble, but she must also be standing still. The jet itself is created when the
    /// start animation ends.
    /// </summary>
    public void ActivateSoda()
    {
        if (m_gadgetActive == false && (m_state & CharacterState.STATE_GROUND) == CharacterState.STATE_GROUND && m_moveState == CharacterMoveState.MOVE_NONE && m_inventory[0])
        {
			Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACHIEVEMENT_REFRESHED);
		
            m_gadgetActive = true;

            m_sodaState = SodaState.SODA_ACTIVATING;
            
            StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "soda_start_left" : "soda_start_right");

            m_blocked = false;
			
			m_inventory[0] = false;
			Game.GetGame().SetKeyVisible((int)DPadKey.KEY_SODA, false);
			
			m_sodaMachineListener.GadgetUsed();
        }
    }
    
    /// <summary>
    /// Advances every animation-driven phase: shooting, fire death, soda and bubble phases, and
    /// form transitions. Several switches can each act on the same call.
    /// </summary>
    public override void AnimationEnd()
    {
        if (m_isShooting)
            EndShootingAnimation();

        if (m_dead && m_deathParam == LETHAL_PARAM_FIRE)
        {
            StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "die_fire_loop_left" : "die_fire_loop_right");
        }

        switch (m_sodaState)
        {
        case SodaState.SODA_ACTIVATING :
            StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "soda_loop_left" : "soda_loop_right");
            m_sodaState = SodaState.SODA_LOOP;
            m_sodaStartTime = Util.GetSystemTime();
			// The jet is created 21.6 units above her, with 15 when facing right and 165 otherwise
			// as its starting value.
			m_sodaJet = SodaJet.Create(gameObject, new Vector2(m_position.x, m_position.y - COLLISION_POINT_CHECK_X * 1.35f), m_direction == CharacterDirection.DIR_RIGHT ?  15 : 165);
			m_sodaJet.SetPosition(new Vector2(m_position.x, m_position.y - COLLISION_POINT_CHECK_X * 1.35f));

			break;
        case SodaState.SODA_ENDING :
            m_gadgetActive = false;
            StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "stand_left" : "stand_right");
            m_sodaState = SodaState.SODA_INACTIVE;
			
            break;
        }

        switch (m_bubbleState)
        {
       	// Once the start animation ends the bubble hovers in READY. Gravity stays off until a jump
       	// or direction launches it.
       	case BubbleState.BUBBLE_ACTIVATING :
            StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "bubble_stand_left" : "bubble_stand_right");
            m_bubbleState = BubbleState.BUBBLE_READY;
			break;
		// When the break animation ends she is released into a fall, her position is corrected,
		// and a held direction is resumed.
		case BubbleState.BUBBLE_BREAKING :
            m_blocked = false;
            CorrectPosition(0);
            m_bubbleState = BubbleState.BUBBLE_INACTIVE;
            SetState(CharacterState.STATE_FALLING);
            if (Game.GetGame().GetCurrentLevel().IsLeftKeyActive())
            {
                MoveLeft();
            }
            else if (Game.GetGame().GetCurrentLevel().IsRightKeyActive())
            {
                MoveRight();
            }
			break;
        }

        switch (m_gianaState)
        {
        case GianaState.STATE_TRANSITION_TO_PUNK:
			Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACHIEVEMENT_PUNKER);
			
            Game.GetGame().GetGameProgress().SetPunk(true);
            m_punk = true;
            // The punk animation set is loaded before the saved animation name is replayed, so
            // that name maps to the punk clip.
            SetAnimations();

			m_state = m_stateBeforeTransition;
            m_gianaState = GianaState.STATE_NORMAL;

            Game.GetGame().GetCurrentLevel().UnfreezeWorld();

            // A held direction is resumed, or a stale one stopped. If she was standing still or
            // facing the other way, the held side starts her moving. Otherwise the saved clip
            // plays again.
            if ((m_moveState == CharacterMoveState.MOVE_NONE || m_direction == CharacterDirection.DIR_RIGHT) && Game.GetGame().GetCurrentLevel().IsWalkingLeft())
            {
                MoveLeft();
            }
            else if ((m_moveState == CharacterMoveState.MOVE_NONE || m_direction == CharacterDirection.DIR_LEFT) && Game.GetGame().GetCurrentLevel().IsWalkingRight())
            {
                MoveRight();
            }
            else if (m_moveState != CharacterMoveState.MOVE_NONE && !Game.GetGame().GetCurrentLevel().IsWalkingLeft() && !Game.GetGame().GetCurrentLevel().IsWalkingRight())
            {
                MoveStop();
            } 
            else
            {
                StartAnimation(m_animationNameBeforeTransition);
            }
            break;
		case GianaState.STATE_TRANSITION_TO_NORMAL:
            // The normal set maps no shoot_* names, so saved shooting clips are swapped for plain
            // walk, stand or jump-start names before being replayed.
            if (m_animationNameBeforeTransition.IndexOf("shoot") != -1)
            {
                if (m_animationNameBeforeTransition == "shoot_walk_left")
                {
                    m_animationNameBeforeTransition = "left";
                }
                else if (m_animationNameBeforeTransition == "shoot_walk_right")
                {
                    m_animationNameBeforeTransition = "right";
                }
                else if (m_animationNameBeforeTransition == "shoot_stand_left")
                {
                    m_animationNameBeforeTransition = "stand_left";
                }
                else if (m_animationNameBeforeTransition == "shoot_stand_right")
                {
                    m_animationNameBeforeTransition = "stand_right";
                }
                else if (m_animationNameBeforeTransition == "shoot_jump_left")
                {
                    m_animationNameBeforeTransition = "jump_start_left";
                }
                else if (m_animationNameBeforeTransition == "shoot_jump_right")
                {
                    m_animationNameBeforeTransition = "jump_start_right";
                }
            }

            m_state = m_stateBeforeTransition;
			
			m_gianaState = GianaState.STATE_NORMAL;
            Game.GetGame().GetCurrentLevel().UnfreezeWorld();
			
            if ((m_moveState == CharacterMoveState.MOVE_NONE || m_direction == Character.CharacterDirection.DIR_RIGHT) && Game.GetGame().GetCurrentLevel().IsWalkingLeft())
            {
                MoveLeft();
            }
            else if ((m_moveState == CharacterMoveState.MOVE_NONE || m_direction == CharacterDirection.DIR_LEFT) && Game.GetGame().GetCurrentLevel().IsWalkingRight())
            {
                MoveRight();
            }
            else if (m_moveState != CharacterMoveState.MOVE_NONE && !Game.GetGame().GetCurrentLevel().IsWalkingLeft() && !Game.GetGame().GetCurrentLevel().IsWalkingRight())
            {
                MoveStop();
            }
            else
            {
                StartAnimation(m_animationNameBeforeTransition);
            }
            // The hit that began this downgrade is passed to the base once she is back in normal
            // form.
            base.DeadlyCollision(LETHAL_PARAM_NORMAL);
			break;
		case GianaState.STATE_DIE_WATER :
            // After the sinking animation, stamping the timer and clearing DIE_WATER starts the
            // 2000 ms restart in UpdateTimed.
            SetState(CharacterState.STATE_INACTIVE);
            m_deathTimer = Util.GetSystemTime();
            m_gianaState = GianaState.STATE_NORMAL;
			break;
        }
    }
    
    
    
	
    /// <summary>
    /// Ignored if she is already dead or blinking. A bubble absorbs the hit by popping, and punk
    /// form absorbs it by transitioning. Otherwise she dies: soda is cancelled, punk is cleared,
    /// collision is turned off, the hop starts and the timer is stamped.
    /// </summary>
    public override void DeadlyCollision(int param)
    {
        if (m_dead != false || (m_heroState & HERO_BLINKING) == HERO_BLINKING)
        {
            return;
        }
        
        m_deathParam = param;

        if (m_bubbleState == BubbleState.BUBBLE_FLYING || m_bubbleState == BubbleState.BUBBLE_READY)
        {
        	BubbleBreak(true);
			base.DeadlyCollision(param);
        }
        else if (IsPunk())
        {
			base.DeadlyCollision(param);
			
			StartTransition();
        }
        else
        {
        	if (m_sodaState != SodaState.SODA_INACTIVE)
			{
				m_sodaState = SodaState.SODA_INACTIVE;
				
				if (m_sodaJet != null)
				{
					m_sodaJet.Hide();
					m_sodaJet.Release();
					m_sodaJet = null;
				}
			}
			
			m_game.GetGameProgress().SetPunk(false);
            
			Managers.AudioPlayer.PlaySound("giana_loose_life");
			
            m_collide = false;
            m_dead = true;
            
            m_currentDeathJumpVelocity = m_startDeathJumpVelocity;
            
			SetState(CharacterState.STATE_INACTIVE);
			
			if (param == LETHAL_PARAM_FIRE)
			{
				StartAnimation("die_fire_start");
			}
			else
			{
                StartAnimation((m_direction == CharacterDirection.DIR_LEFT) ? "die_left" : "die_right");
			}
			
            m_deathTimer = Util.GetSystemTime();
            // Moves her sprite to the dead-hero draw depth for the death hop.
            m_ZOrder = GfxManager.ZPOS_HERO_DEAD;
        }
    }
    
    
	
    /// <summary>
    /// Feeds enemy events to achievements. A bounce count of 3 or more unlocks both the double and
    /// triple achievements, because both checks run.
    /// </summary>
    public override void OnHeroEvent(Hero.HeroEvent heroEvent)
    {
		switch (heroEvent)
        {
        	case Hero.HeroEvent.HERO_EVENT_ENEMY_KILLED :
            	m_game.GetGameProgress().GetAchievementsManager().IncreaseKillCount();
				break;
			case Hero.HeroEvent.HERO_EVENT_ENEMY_KILLED_BY_JUMP :
				m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACHIEVEMENT_AIR_JUMP);
				break;
			case Hero.HeroEvent.HERO_EVENT_BOUNCE_OFF_ENEMY :
	            if (m_bounceCount >= 2)
	            {
					m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACHIEVEMENT_DOUBLE_JUMP);
	            }
	            if (m_bounceCount >= 3)
	            {
					m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACHIEVEMENT_TRIPLE_JUMP);
	            }
				break;
        }
	}
	
	
	
	
	
	/// <summary>
	/// Boarding an elevator grounds her. The flag turns off gravity until it is cleared.
	/// </summary>
	public void SetOnElevator(bool status)
	{
		if (status)
		{
			SetState(CharacterState.STATE_GROUND);
		}
		
		m_onElevator = status;
	}
	
	
	
	
	public bool IsRidingElevator()
	{
		return m_onElevator;
	}
	
	
	
	
	public bool HasSoda()
	{
		return m_inventory[0];
	}
	
	
	
	
	public bool HasBubbleGum()
	{
		return m_inventory[1];
	}
	

    
    
	/// <summary>
	/// A killing object while the bubble hovers or flies pops it and calls the base DeadlyCollision
	/// directly, which skips this class's punk and death branches.
	/// </summary>
	protected override void CollisionWithGameObject(LevelObject gameObject, Rect gameObjectRect)
	{
		if ((gameObject.GetFlags() & LevelObject.FLAG_KILL) == LevelObject.FLAG_KILL)
		{
			if (m_bubbleState == BubbleState.BUBBLE_READY || m_bubbleState == BubbleState.BUBBLE_FLYING)
			{
				BubbleBreak(true);
				base.DeadlyCollision(LevelObject.LETHAL_PARAM_NORMAL);
			}
			else
			{
				base.CollisionWithGameObject(gameObject, gameObjectRect);
			}
		}
		else
		{
			base.CollisionWithGameObject(gameObject, gameObjectRect);
		}
	}

	
	
	
	
    /// <summary>
    /// Maps logical animation names to the clips of the current form and selects sprite sheet 0 for
    /// normal or 1 for punk. Only the punk branch defines shoot_* names, and only the normal branch
    /// defines die_fire_* names.
    /// </summary>
    private void SetAnimations()
    {
        GlobalAnimSet lGlobalAnimSet = GetComponent<GlobalAnimSet>();
        
        if (m_punk == false)
        {
            SetCurrentAnimSpriteIndex(0);

            lGlobalAnimSet.SetAnimName("left", "normal_l_walk");
            lGlobalAnimSet.SetAnimName("right", "normal_r_walk");
            lGlobalAnimSet.SetAnimName("stand_left", "normal_l_stand");
            lGlobalAnimSet.SetAnimName("stand_right", "normal_r_stand");
            lGlobalAnimSet.SetAnimName("run_left", "normal_l_run");
            lGlobalAnimSet.SetAnimName("run_right", "normal_r_run");
            lGlobalAnimSet.SetAnimName("turn_left", "normal_l_turn");
            lGlobalAnimSet.SetAnimName("turn_right", "normal_r_turn");
            lGlobalAnimSet.SetAnimName("jump_start_left", "normal_l_jump_start");
            lGlobalAnimSet.SetAnimName("jump_start_right", "normal_r_jump_start");
            lGlobalAnimSet.SetAnimName("jump_loop_left", "normal_l_jump_loop");
            lGlobalAnimSet.SetAnimName("jump_loop_right", "normal_r_jump_loop");
			lGlobalAnimSet.SetAnimName("fall_start_obstacle_left", "normal_l_fall_start_obstacle");
            lGlobalAnimSet.SetAnimName("fall_start_obstacle_right", "normal_r_fall_start_obstacle");
            lGlobalAnimSet.SetAnimName("fall_start_left", "normal_l_fall_start");
            lGlobalAnimSet.SetAnimName("fall_start_right", "normal_r_fall_start");
            lGlobalAnimSet.SetAnimName("fall_loop_left", "normal_l_fall_loop");
            lGlobalAnimSet.SetAnimName("fall_loop_right", "normal_r_fall_loop");
            lGlobalAnimSet.SetAnimName("die_left", "normal_l_die");
            lGlobalAnimSet.SetAnimName("die_right", "normal_r_die");
            lGlobalAnimSet.SetAnimName("die_water_left", "normal_l_die_water");
            lGlobalAnimSet.SetAnimName("die_water_right", "normal_r_die_water");
			lGlobalAnimSet.SetAnimName("die_fire_start", "normal_l_die_fire_start");
			lGlobalAnimSet.SetAnimName("die_fire_loop_left", "normal_l_die_fire_loop");
			lGlobalAnimSet.SetAnimName("die_fire_loop_right", "normal_r_die_fire_loop");
			lGlobalAnimSet.SetAnimName("look_up_right", "normal_r_watch_up");
			lGlobalAnimSet.SetAnimName("look_up_left", "normal_l_watch_up");
			lGlobalAnimSet.SetAnimName("look_down_left", "normal_l_watch_down");
			lGlobalAnimSet.SetAnimName("look_down_right", "normal_r_watch_down");
            lGlobalAnimSet.SetAnimName("bubble_start_left", "normal_l_bubble_start");
            lGlobalAnimSet.SetAnimName("bubble_stand_left", "normal_l_bubble_stand");
            lGlobalAnimSet.SetAnimName("bubble_fly_left", "normal_l_bubble_fly");
            lGlobalAnimSet.SetAnimName("bubble_break_left", "normal_l_bubble_break");
            lGlobalAnimSet.SetAnimName("bubble_look_up_left", "normal_l_bubble_fly_watch_up");
            lGlobalAnimSet.SetAnimName("bubble_look_down_left", "normal_l_bubble_fly_watch_down");
            lGlobalAnimSet.SetAnimName("bubble_start_right", "normal_r_bubble_start");
            lGlobalAnimSet.SetAnimName("bubble_stand_right", "normal_r_bubble_stand");
            lGlobalAnimSet.SetAnimName("bubble_fly_right", "normal_r_bubble_fly");
            lGlobalAnimSet.SetAnimName("bubble_break_right", "normal_r_bubble_break");
            lGlobalAnimSet.SetAnimName("bubble_look_up_right", "normal_r_bubble_fly_watch_up");
            lGlobalAnimSet.SetAnimName("bubble_look_down_right", "normal_r_bubble_fly_watch_down");
            lGlobalAnimSet.SetAnimName("soda_start_left", "normal_l_sodajet_start");
            lGlobalAnimSet.SetAnimName("soda_loop_left", "normal_l_sodajet_loop");
            lGlobalAnimSet.SetAnimName("soda_end_left", "normal_l_sodajet_end");
            lGlobalAnimSet.SetAnimName("soda_start_right", "normal_r_sodajet_start");
            lGlobalAnimSet.SetAnimName("soda_loop_right", "normal_r_sodajet_loop");
            lGlobalAnimSet.SetAnimName("soda_end_right", "normal_r_sodajet_end");
        }
        else
        {
            SetCurrentAnimSpriteIndex(1);
            
            lGlobalAnimSet.SetAnimName("left", "punk_l_walk");
            lGlobalAnimSet.SetAnimName("right", "punk_r_walk");
            lGlobalAnimSet.SetAnimName("stand_left", "punk_l_stand");
            lGlobalAnimSet.SetAnimName("stand_right", "punk_r_stand");
            lGlobalAnimSet.SetAnimName("run_left", "punk_l_run");
            lGlobalAnimSet.SetAnimName("run_right", "punk_r_run");
            lGlobalAnimSet.SetAnimName("turn_left", "punk_l_turn");
            lGlobalAnimSet.SetAnimName("turn_right", "punk_r_turn");
            lGlobalAnimSet.SetAnimName("jump_start_left", "punk_l_jump_start");
            lGlobalAnimSet.SetAnimName("jump_start_right", "punk_r_jump_start");
            lGlobalAnimSet.SetAnimName("jump_loop_left", "punk_l_jump_loop");
            lGlobalAnimSet.SetAnimName("jump_loop_right", "punk_r_jump_loop");
            lGlobalAnimSet.SetAnimName("fall_start_left", "punk_l_fall_start");
            lGlobalAnimSet.SetAnimName("fall_start_right", "punk_r_fall_start");
			lGlobalAnimSet.SetAnimName("fall_start_obstacle_left", "punk_l_fall_start_obstacle");
            lGlobalAnimSet.SetAnimName("fall_start_obstacle_right", "punk_r_fall_start_obstacle");
            lGlobalAnimSet.SetAnimName("fall_loop_left", "punk_l_fall_loop");
            lGlobalAnimSet.SetAnimName("fall_loop_right", "punk_r_fall_loop");
            lGlobalAnimSet.SetAnimName("die_left", "punk_l_die");
            lGlobalAnimSet.SetAnimName("die_right", "punk_r_die");
            lGlobalAnimSet.SetAnimName("die_water_left", "punk_l_die_water");
            lGlobalAnimSet.SetAnimName("die_water_right", "punk_r_die_water");
            lGlobalAnimSet.SetAnimName("shoot_stand_left", "punk_l_shoot_stand");
            lGlobalAnimSet.SetAnimName("shoot_stand_right", "punk_r_shoot_stand");
            lGlobalAnimSet.SetAnimName("shoot_walk_left", "punk_l_shoot_walk");
            lGlobalAnimSet.SetAnimName("shoot_walk_right", "punk_r_shoot_walk");
            lGlobalAnimSet.SetAnimName("shoot_jump_left", "punk_l_shoot_jump");
            lGlobalAnimSet.SetAnimName("shoot_jump_right", "punk_r_shoot_jump");
			lGlobalAnimSet.SetAnimName("look_up_right", "punk_r_watch_up");
			lGlobalAnimSet.SetAnimName("look_up_left", "punk_l_watch_up");
			lGlobalAnimSet.SetAnimName("look_down_left", "punk_l_watch_down");
			lGlobalAnimSet.SetAnimName("look_down_right", "punk_r_watch_down");
            lGlobalAnimSet.SetAnimName("bubble_start_left", "punk_l_bubble_start");
            lGlobalAnimSet.SetAnimName("bubble_stand_left", "punk_l_bubble_stand");
            lGlobalAnimSet.SetAnimName("bubble_fly_left", "punk_l_bubble_fly");
            lGlobalAnimSet.SetAnimName("bubble_break_left", "punk_l_bubble_break");
            lGlobalAnimSet.SetAnimName("bubble_look_up_left", "punk_l_bubble_fly_watch_up");
            lGlobalAnimSet.SetAnimName("bubble_look_down_left", "punk_l_bubble_fly_watch_down");
            lGlobalAnimSet.SetAnimName("bubble_start_right", "punk_r_bubble_start");
            lGlobalAnimSet.SetAnimName("bubble_stand_right", "punk_r_bubble_stand");
            lGlobalAnimSet.SetAnimName("bubble_fly_right", "punk_r_bubble_fly");
            lGlobalAnimSet.SetAnimName("bubble_break_right", "punk_r_bubble_break");
            lGlobalAnimSet.SetAnimName("bubble_look_up_right", "punk_r_bubble_fly_watch_up");
            lGlobalAnimSet.SetAnimName("bubble_look_down_right", "punk_r_bubble_fly_watch_down");
            lGlobalAnimSet.SetAnimName("soda_start_left", "punk_l_sodajet_start");
            lGlobalAnimSet.SetAnimName("soda_loop_left", "punk_l_sodajet_loop");
            lGlobalAnimSet.SetAnimName("soda_end_left", "punk_l_sodajet_end");
            lGlobalAnimSet.SetAnimName("soda_start_right", "punk_r_sodajet_start");
            lGlobalAnimSet.SetAnimName("soda_loop_right", "punk_r_sodajet_loop");
            lGlobalAnimSet.SetAnimName("soda_end_right", "punk_r_sodajet_end");
        }
    }
}
