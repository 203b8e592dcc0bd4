/// <summary>
/// Enemy flag bits beside Enemy's ENEMY_FLAG_ constants (1 and 2).
/// </summary>
public enum ENEMY_FLAGS
{
	FLAG_TYPE_BOMBABLE = 4
}
