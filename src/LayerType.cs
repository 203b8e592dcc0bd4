  /*
   * Layer indices 0 to 3, with Layer_Max equal to 4, their count.
   */
  using UnityEngine;

  public enum LayerType
  {
    Layer_BG = 0,
    Layer_GP = 1,
    Layer_Anim= 2,
    Layer_FG = 3,
    Layer_Max= 4
  }
