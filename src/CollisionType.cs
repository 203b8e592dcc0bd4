/*
 * Collision kinds whose values are each a distinct single bit, so bitwise tests can tell them
 * apart.
 */
using UnityEngine;

  public enum CollisionType
  {
    Normal = 1,
    Slope = 2,
    Deadly = 4,
    Invisible = 8,
    Block = 0x40,
    Collide = 0x20,
   }
