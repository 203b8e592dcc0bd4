/// <summary>
/// Parameter of an item block: what comes out of it.
/// </summary>
public enum ItemParam
{
	DIAMOND = 0,
	ITEM = 1
}
