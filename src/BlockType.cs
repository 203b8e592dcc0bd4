/// <summary>
/// Kinds of level block, as TiledLevel's BLOCK_ constants.
/// </summary>
public enum BlockType
{
	BLOCKTYPE_DIAMOND = 0,
	BLOCKTYPE_ITEM = 1,
	BLOCKTYPE_BIGDIAMOND = 2,
	BLOCKTYPE_WALL = 3,
	BLOCKTYPE_CRUMBLING = 4,
	BLOCKTYPE_CRUMBLING_SNOW = 5,
	BLOCKTYPE_SPIKE = 6
}
