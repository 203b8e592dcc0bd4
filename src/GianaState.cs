/// <summary>
/// Character states: normal, changing to or from punk, and dying in water.
/// </summary>
public enum GianaState {
  STATE_NORMAL = 0,
  STATE_TRANSITION_TO_PUNK = 1,
  STATE_TRANSITION_TO_NORMAL = 2,
  STATE_DIE_WATER = 3
}
