/*
 * Touch phases: begin, move, release or cancel, numbered 0 to 3.
 */
using UnityEngine;

public enum TouchEvent
{
	TOUCH_EVENT_BEGIN = 0,
	TOUCH_EVENT_MOVE = 1,
	TOUCH_EVENT_RELEASE = 2,
	TOUCH_EVENT_CANCEL = 3
}
