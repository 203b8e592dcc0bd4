// Parameter of an item block: what comes out of it.
public enum ItemParam
{
	DIAMOND = 0,
	ITEM = 1
}
