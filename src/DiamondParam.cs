/// <summary>
/// Parameter of a diamond block.
/// </summary>
public enum DiamondParam
{
	BLUE_DIAMOND = 0,
	RED_DIAMOND = 1
}
