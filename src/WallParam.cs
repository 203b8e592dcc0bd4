/// <summary>
/// Parameter of a wall block; 3 and 4 are the hidden kinds.
/// </summary>
public enum WallParam
{
	WALL_SINGLE = 0,
	WALL_ROCK = 1,
	WALL_DIAMOND = 2,
	WALL_DIAMOND_BIG = 3,
	WALL_WARP_TO_SECRET = 4
}
