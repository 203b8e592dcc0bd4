/// <summary>
/// The collision values written for the collision image's pure colours.
/// </summary>
public class BaseCollisionData
{
	public enum COLLISION
	{
		COLLISION_BLOCK = 0x21,		// red: Collide | Normal
		COLLISION_GROUND = 0x22,	// green: Collide | Slope
		COLLISION_TRIGGER = 0x24	// blue: Collide | Deadly (water)
	}
}
