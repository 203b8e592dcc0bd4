/// <summary>
/// Numbered lifecycle stages of a bubble, from inactive through flying to breaking.
/// </summary>
public enum BubbleState {
	BUBBLE_INACTIVE = 0, 
	BUBBLE_ACTIVATING = 1,
	BUBBLE_READY = 2,
	BUBBLE_FLYING = 3,
	BUBBLE_BREAKING = 4
}
