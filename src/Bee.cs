/*
 * Defines a flying enemy that plays a looped buzz while it is active, not falling and on screen.
 * The buzz stops when the bee leaves the screen or dies. A bottom collision with water replaces
 * the normal death with a splash animation and sound. m_sound holds the loop created by the audio
 * player and is stopped and destroyed here.
 */
using System;
using UnityEngine;

public class Bee : FlyingEnemy
{
	/// <summary>
	/// Looped buzz source; it stays null until the bee first appears on screen.
	/// </summary>
	private AudioSource m_sound;
	
    public Bee()
    {
    }
    
    protected override void Start()
    {
        base.Start();
    }
    
    protected override void UpdateTimed(int delta)
    {
		// play looped buzz sound depending on screen visibility
 		if (!(m_state & CharacterState.STATE_INACTIVE).Equals(CharacterState.STATE_INACTIVE) &&
			!(m_state & CharacterState.STATE_FALLING).Equals(CharacterState.STATE_FALLING))
		{
			// The buzz checks run only when neither the inactive nor the falling bit is set in
			// m_state.
			if (Game.GetGame().GetCurrentLevel().IsSpriteOnScreen(gameObject) == true)
			{
				// The null check keeps repeated on-screen frames from stacking new loops.
				if (m_sound == null)
				{
					m_sound = Managers.AudioPlayer.PlayMultiSound("bee_fly", true);
				}
			}
			else if(m_sound != null && m_sound.isPlaying)
			{
				// Leaving the screen stops the loop and destroys its GameObject.
				m_sound.Stop();
				GameObject.Destroy (m_sound.gameObject);
			}
		}
		base.UpdateTimed (delta);
    }
	
	protected override void Die(string anim)
	{
		// The box grows before dying, 60 pixels tall above the origin, for the death animation.
		SetCollisionBox(new Rect(-32.0f, -60.0f, 64.0f, 60.0f));
		
		if (m_sound != null)
		{
			m_sound.Stop ();
			GameObject.Destroy (m_sound.gameObject);
		}
		
		// Any death other than "die_water" goes through the base class; water plays its own
		// animation and splash sound.
		if (anim != "die_water")
		{
			base.Die(anim);	
		}
		else
		{
			StartAnimation("die_water");
			Managers.AudioPlayer.PlaySound ("water_fall");
		}
	}
	
	protected override void CollisionOccured(CollisionSpecs specs, Vector2 position, int collisionId, CollisionBoxType cbox)
	{
		// A water hit is a bottom-wall collision whose id contains every bit of
		// m_waterCollisionId.
		if (specs == CollisionSpecs.COLLISION_BOTTOM_WALL && 
			(collisionId & m_waterCollisionId) == m_waterCollisionId)
		{
			// Shifts the bee down 32 and selects the second AnimSprite before Die, so "die_water"
			// plays on that sprite. Setting STATE_INACTIVE afterwards turns off the buzz logic.
			m_position.y += 32;
			SetCurrentAnimSpriteIndex(1);
			Die("die_water");
			SetState(CharacterState.STATE_INACTIVE);
		}
		else
		{
			base.CollisionOccured(specs, position, collisionId, cbox);
		}
	}
};
