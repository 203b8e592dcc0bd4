/*
 * Receives a touch event with its current and previous position and the touch index.
 */
using UnityEngine;

public interface InputListener
{         
	void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex);
}
