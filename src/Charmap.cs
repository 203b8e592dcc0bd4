/// <summary>
/// Animation aliases of the characters.
/// </summary>
public static class Charmap
{
	/// <summary>
	/// The values are the animation names themselves, and each direction-dependent state comes as a
	/// pair of left and right aliases.
	/// </summary>
	public const string ANIM_LEFT = "left";
	public const string ANIM_RIGHT = "right";
	public const string ANIM_RUN_LEFT = "run_left";
	public const string ANIM_RUN_RIGHT = "run_right";
	public const string ANIM_STAND_LEFT = "stand_left";
	public const string ANIM_STAND_RIGHT = "stand_right";
	public const string ANIM_TURN_LEFT = "turn_left";
	public const string ANIM_TURN_RIGHT = "turn_right";
	/// <summary>
	/// Jumping and falling each have a start alias and a loop alias for each side.
	/// </summary>
	public const string ANIM_JUMP_START_LEFT = "jump_start_left";
	public const string ANIM_JUMP_START_RIGHT = "jump_start_right";
	public const string ANIM_JUMP_LOOP_LEFT = "jump_loop_left";
	public const string ANIM_JUMP_LOOP_RIGHT = "jump_loop_right";
	public const string ANIM_FALL_START_LEFT = "fall_start_left";
	public const string ANIM_FALL_START_RIGHT = "fall_start_right";
	/// <summary>
	/// The obstacle aliases give a separate fall start beside the plain one, again one for each
	/// side.
	/// </summary>
	public const string ANIM_FALL_START_OBSTACLE_LEFT = "fall_start_obstacle_left";
	public const string ANIM_FALL_START_OBSTACLE_RIGHT = "fall_start_obstacle_right";
	public const string ANIM_FALL_LOOP_LEFT = "fall_loop_left";
	public const string ANIM_FALL_LOOP_RIGHT = "fall_loop_right";
}
