// Parameter of a diamond block.
public enum DiamondParam
{
	BLUE_DIAMOND = 0,
	RED_DIAMOND = 1
}
