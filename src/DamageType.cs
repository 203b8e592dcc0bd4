/// <summary>
/// What killed a character: the parameter of MESSAGE_DIE, as Character.MessageParam.
/// </summary>
public enum DamageType
{
	DAMAGE_NONE,
	DAMAGE_WATER,
	DAMAGE_FIRE,
	DAMAGE_COLLISION,
	DAMAGE_FALL,
	DAMAGE_BULLET,
	DAMAGE_ACID,
	DAMAGE_EXPLOSION
}
