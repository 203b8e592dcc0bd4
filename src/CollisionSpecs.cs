  /*
   * Collision results: none, one of four walls, or a collectable, numbered from zero.
   */
  using UnityEngine;

  public enum CollisionSpecs
  {
    COLLISION_NONE = 0,
    COLLISION_LEFT_WALL,
    COLLISION_RIGHT_WALL,
    COLLISION_TOP_WALL,
    COLLISION_BOTTOM_WALL,
    COLLISION_COLLECTABLE
  }
