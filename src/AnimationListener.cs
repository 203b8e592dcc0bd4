/*
 * Callback interface through which animation playback reports ending, restarting, starting a frame
 * transform, and advancing frames.
 */
using UnityEngine;
	
public interface AnimationListener {
	void AnimationEnd ();
	void AnimationRestart ();
	void AnimationStartFrame (Vector2 offset, Vector2 scale, float rotate);
	void AnimationNextFrame (int delta);
}
