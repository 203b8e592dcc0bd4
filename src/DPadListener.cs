  /*
   * Directional-pad keys, plus a listener notified of key presses and releases, swipe movement and
   * swipe end.
   */
  using UnityEngine;

  public enum DPadKey {
  	KEY_LEFT,
	KEY_RIGHT,
	KEY_JUMP,
	KEY_FIRE,
	KEY_BUBBLE,
	KEY_SODA,
	KEY_PAUSE,
	/// <summary>
	/// KEY_MAX is 7, the count of the keys above it.
	/// </summary>
	KEY_MAX
  };

   public interface DPadListener {
   	  void OnPadPress(DPadKey key);
	  void OnPadRelease(DPadKey key);
	  void Swipe(SwipeDirection dir, int move);
	  void SwipeEnd(SwipeDirection dir);
  };
