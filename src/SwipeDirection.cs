 /*
  * Swipe axis: horizontal (0) or vertical (1).
  */
 using UnityEngine;

public enum SwipeDirection
{
	SWIPE_HORIZONTAL = 0,
	SWIPE_VERTICALLY = 1
}
