/*
 * Defines a projectile that flies in a straight line and, once told it hit something, plays "hit"
 * and destroys itself when that animation ends. The shooter calls a Setup overload to give the
 * direction and the owner before the bullet moves. Callers test it against the tile collision map
 * and characters with the Check methods, then call Hit, which informs the shooter.
 */
using UnityEngine;

public class Bullet : LevelObject
{

	public enum HitTarget
	{
		HERO = 0,
		ENEMY,
		WATER,
		ENVIRONMENT
	}
	
	public enum EnvironmentCollision
	{
		NONE = 0,
		GROUND_COLLISION,
		WATER_COLLISION,
		OTHER_COLLISION
	}
	
	public enum BulletDir
	{
		LEFT = 0,
		RIGHT,
		DOWN
	}
	
	protected const int BULLET_DIR_LEFT = (int)BulletDir.LEFT;
	protected const int BULLET_DIR_RIGHT = (int)BulletDir.RIGHT;
	protected const int BULLET_DIR_DOWN = (int)BulletDir.DOWN;
	
	protected enum BulletState
	{
		BULLET_START = 0,
		BULLET_FLY,
		BULLET_HIT
	}
	
	/// <summary>
	/// Direction multiplied by m_velocity each frame; y points down in level space.
	/// </summary>
	protected Vector2 m_directionVector;
	protected float m_velocity;
	protected BulletState m_state;
	
	private Rect m_collisionRect;
	private int m_collisionLayerWidth;
	private int m_collisionLayerHeight;
	
	protected Character m_shooter;
	
	/// <summary>
	/// Set only by the int overload of Setup.
	/// </summary>
	protected int m_bulletDir;

    public Bullet()
    {

    }
	
	public void Setup(int dir, Character shooter)
	{
		// DOWN gives (0,1) and RIGHT gives (1,0); any other value, LEFT included, gives (-1,0).
		if (dir == (int)BulletDir.DOWN)
		{
			m_directionVector.x = 0.0f;
			m_directionVector.y = 1.0f;
		}
		else
		{
			m_directionVector.x = (dir == (int)BulletDir.RIGHT) ? +1.0f : -1.0f;
			m_directionVector.y = 0.0f;
		}
		m_bulletDir = dir;
		m_shooter = shooter;
	}
	
	/// <summary>
	/// The vector is used as given, so a non-unit length scales the speed; m_bulletDir is left
	/// unchanged.
	/// </summary>
	public void Setup(Vector2 dir, Character shooter)
	{
		m_directionVector = dir;
		m_shooter = shooter;
	}

	protected override void Start()
	{
		base.Start(); // call superclasses Start
		
		// Caches the gameplay layer size so the tile scans in CheckEnvironmentCollision can be
		// clamped to it.
		TiledLayer main = Game.GetGame().GetCurrentLevel().GetLayer(LayerType.Layer_GP);
		
		m_collisionLayerWidth = main.GetWidth();
		m_collisionLayerHeight = main.GetHeight();
	}
	
	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
		
		switch (m_state)
		{
		// BULLET_START lasts one update, so the bullet does not move on its first frame.
		case BulletState.BULLET_START:
			m_state = BulletState.BULLET_FLY;
			break;
		
		case BulletState.BULLET_FLY:
			DoMove(delta);
			break;
		
		case BulletState.BULLET_HIT:
			break;
		}
	}
	
	protected virtual void DoMove(int delta)
	{
		// Example: velocity 600, direction (1,0), delta 16 ms moves x by 600*16*0.001 = 9.6.
		m_position.x += m_directionVector.x * m_velocity * delta * 0.001f;
		m_position.y += m_directionVector.y * m_velocity * delta * 0.001f;
	}
	
	private void SetDirection(Vector2 dir)
	{
		m_directionVector = dir;
	}

	private Vector2 GetDirection()
	{
		return m_directionVector;
	}
	
	public virtual void Hit(HitTarget target) // hit object as response to collision
	{
		// m_shooter must have been set by Setup, because it is dereferenced here.
		m_state = BulletState.BULLET_HIT;
		m_shooter.BulletHit();
		
			StartAnimation("hit");
	}
	
	public virtual EnvironmentCollision CheckEnvironmentCollision()
	{
		// The x range runs from the floored position plus the box x offset up to the position; the
		// values index CollisionHandler cells directly.
		int minX = (int) (Mathf.Floor(m_position.x) + m_collisionBox.x);
		int maxX = (int) (m_position.x);
		
		// Correct values to bound of collision map
		minX = Mathf.Max(0, minX);
		maxX = Mathf.Min(m_collisionLayerWidth - 1, maxX);
		
		// The y range runs from ceil(y)-1 up to ceil(y)+box.y, so a negative box.y reaches upward.
		// For position (10.4, 20.2) and box (-3, -4), cells x 7..10 and y 17..20 are scanned.
		int minY = (int) (Mathf.Ceil(m_position.y) - 1);
		int maxY = (int) (Mathf.Ceil(m_position.y) + m_collisionBox.y);

		// Correct values to bound of collision map
		minY = Mathf.Min(m_collisionLayerHeight - 1, minY);
		maxY = Mathf.Max(0, maxY);
		
		// Scans from right to left and bottom to top, returning at the first match; within a cell,
		// Deadly is checked before Collide, so water wins there.
		for (int x = maxX; x >= minX; --x)
		{
			for (int y = minY; y >= maxY; --y)
			{
				if ((CollisionHandler.Instance.GetCollision(x, y) & (int) CollisionType.Deadly) == (int) CollisionType.Deadly)
				{
					return EnvironmentCollision.WATER_COLLISION;
				}
				if ((CollisionHandler.Instance.GetCollision(x, y) & (int) CollisionType.Collide) == (int) CollisionType.Collide)
				{
					return EnvironmentCollision.GROUND_COLLISION;
				}
			}
		}

		// When the box lies wholly outside the map, clamping leaves an empty range, the loops do
		// nothing, and these checks report OTHER_COLLISION.
		if (minX > m_collisionLayerWidth -1)
		{
			return EnvironmentCollision.OTHER_COLLISION; // Bullet is already behind the collision layer
		}
		
		if (maxY > m_collisionLayerHeight -1)
		{
			return EnvironmentCollision.OTHER_COLLISION; // Bullet is already in the ground
		}
		
		if (maxX < 0)
		{
			return EnvironmentCollision.OTHER_COLLISION; // Bullet is already before the collision layer
		}
		
		if (minY < 0)
		{
			return EnvironmentCollision.OTHER_COLLISION; // Bullet is already above the collision layer
		}

		return EnvironmentCollision.NONE;
	}
	
	public virtual bool CheckEnemyCollision(Enemy enemy)
	{
		return CheckCharacterCollision(enemy);
	}
	
	public virtual bool CheckHeroCollision(Hero hero)
	{
		return CheckCharacterCollision(hero);
	}

	protected bool CheckCharacterCollision(Character character)
	{
		// Collision detection
		m_collisionRect = m_collisionBox;
		// Only the size of m_collisionBox is kept; its x and y are replaced by the bullet
		// position, while the character box is offset by the character's position.
		m_collisionRect.x = m_position.x;
		m_collisionRect.y = m_position.y;
		
		// Characters with collision switched off are never hit.
		if (character.IsColliding()) 
		{
			Rect heroCollisionBox = character.GetCollisionBox();
			heroCollisionBox.x += character.GetPosition().x;
			heroCollisionBox.y += character.GetPosition().y;
		
			if (Util.RectsIntersect(m_collisionRect, heroCollisionBox))
			{
				return true;
			}
		}
		return false;
	}

	public override void AnimationEnd()
	{
		switch (m_state)
		{
		case BulletState.BULLET_HIT:
			// The bullet outlives the hit only as long as the "hit" animation.
			GameObject.Destroy(gameObject); // destroy when hit animation ends
			break;	
		}
	}
};
