  /*
   * Two collision box kinds: a core box and an extended one.
   */
  using UnityEngine;

  public enum CollisionBoxType
  {
    CBOX_CORE = 0,
    CBOX_EXTENDED = 1
  }
