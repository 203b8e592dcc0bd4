/// <summary>
/// Soda stages, in numeric order: inactive, activating, looping, then ending.
/// </summary>
public enum SodaState
{
	SODA_INACTIVE = 0, 
	SODA_ACTIVATING = 1,
	SODA_LOOP = 2,
	SODA_ENDING = 3
}
