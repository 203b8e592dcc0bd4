/*
 * Turns keyboard input into the press, release and swipe calls that DPadController's listener
 * receives, so desktop play goes through the same listener as the pad. Start builds a table from
 * each logical command to one or more physical keys and fetches the HUD layer; Update needs both.
 * Each frame Update runs the base update, reports every release and then every press, and copies
 * each pad key's state into m_activeKeys. Look up and look down go out as vertical swipes instead
 * of pad keys. Last, it shows or hides the soda and gum HUD buttons to match the game's key
 * visibility.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// PC controller
/// </summary>
public class KeyboardController : DPadController 
{
	/// <summary>
	/// Logical commands. A command fires when any of its mapped keys changes state, so one command
	/// can have several keys.
	/// </summary>
	private enum KeyCommand 
	{
		KeyCmd_Left,
		KeyCmd_Right,
		KeyCmd_LookUp,
		KeyCmd_LookDown,
		KeyCmd_Jump,
		KeyCmd_Fire,
		KeyCmd_Bubble,
		KeyCmd_Soda,
		KeyCmd_Pause
	};
	
	/// <summary>
	/// Fetched in Start. Update switches the soda and gum buttons on it every frame.
	/// </summary>
	private HudLayer m_oHudLayer;
	
	//Input manager mapping
	private Dictionary<KeyCommand, List<KeyCode>> m_MappedKeys = new Dictionary<KeyCommand, List<KeyCode>>();

	/// <summary>
	/// base.Start runs before the table is filled. Every KeyCommand value needs an entry here,
	/// because IsButtonUp and IsButtonDown index the dictionary directly and a missing command
	/// throws KeyNotFoundException.
	/// </summary>
	protected override void Start() 
	{
		base.Start();
		m_oHudLayer = HudLayer.GetHudLayer();
		
		//Key mappings
		m_MappedKeys[KeyCommand.KeyCmd_Left] = new List<KeyCode>(new KeyCode[] { KeyCode.LeftArrow, KeyCode.A });
		m_MappedKeys[KeyCommand.KeyCmd_Right] = new List<KeyCode>(new KeyCode[] { KeyCode.RightArrow, KeyCode.D });
		m_MappedKeys[KeyCommand.KeyCmd_LookUp] = new List<KeyCode>(new KeyCode[] { KeyCode.UpArrow, KeyCode.W});
		m_MappedKeys[KeyCommand.KeyCmd_LookDown] = new List<KeyCode>(new KeyCode[] { KeyCode.DownArrow, KeyCode.S});
		m_MappedKeys[KeyCommand.KeyCmd_Jump] = new List<KeyCode>(new KeyCode[] { KeyCode.Space });
		// Either Control key reports KEY_FIRE.
		m_MappedKeys[KeyCommand.KeyCmd_Fire] = new List<KeyCode>(new KeyCode[] { KeyCode.LeftControl, KeyCode.RightControl });
		m_MappedKeys[KeyCommand.KeyCmd_Bubble] = new List<KeyCode>(new KeyCode[] { KeyCode.X });
		m_MappedKeys[KeyCommand.KeyCmd_Soda] = new List<KeyCode>(new KeyCode[] { KeyCode.C });
		m_MappedKeys[KeyCommand.KeyCmd_Pause] = new List<KeyCode>(new KeyCode[] { KeyCode.P, KeyCode.Escape });
	}
	
	/// <summary>
	/// Releases are handled before presses. If one key goes up and another goes down in the same
	/// frame, the listener sees the release first and the pad key ends the frame marked active.
	/// </summary>
	protected override void Update() 
	{
		base.Update();
		
		//Releases
		if( IsButtonUp( KeyCommand.KeyCmd_Left ) )
		{
			m_listener.OnPadRelease(DPadKey.KEY_LEFT);
			m_activeKeys[(int)DPadKey.KEY_LEFT] = false;
		}
		if( IsButtonUp( KeyCommand.KeyCmd_Right ) )
		{	
			m_listener.OnPadRelease(DPadKey.KEY_RIGHT);
			m_activeKeys[(int)DPadKey.KEY_RIGHT] = false;
		}
		if( IsButtonUp( KeyCommand.KeyCmd_LookUp ) )
		{
			// Look up and look down both start the same vertical swipe, so releasing either one
			// ends it.
			m_listener.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
		}
		if( IsButtonUp( KeyCommand.KeyCmd_LookDown ) )
		{
			m_listener.SwipeEnd(SwipeDirection.SWIPE_VERTICALLY);
		}
		if( IsButtonUp( KeyCommand.KeyCmd_Jump ) )
		{	
			m_listener.OnPadRelease(DPadKey.KEY_JUMP);
			m_activeKeys[(int)DPadKey.KEY_JUMP] = false;
		}
		if( IsButtonUp( KeyCommand.KeyCmd_Fire ) )
		{	
			m_listener.OnPadRelease(DPadKey.KEY_FIRE);
			m_activeKeys[(int)DPadKey.KEY_FIRE] = false;
		}
		if( IsButtonUp( KeyCommand.KeyCmd_Bubble ) )
		{	
			m_listener.OnPadRelease(DPadKey.KEY_BUBBLE);
			m_activeKeys[(int)DPadKey.KEY_BUBBLE] = false;
		}
		if( IsButtonUp( KeyCommand.KeyCmd_Soda ) )
		{	
			m_listener.OnPadRelease(DPadKey.KEY_SODA);
			m_activeKeys[(int)DPadKey.KEY_SODA] = false;
		}
		if( IsButtonUp( KeyCommand.KeyCmd_Pause ) )
		{	
			m_listener.OnPadRelease(DPadKey.KEY_PAUSE);
			m_activeKeys[(int)DPadKey.KEY_PAUSE] = false;
		}
		
		//Presses
		if( IsButtonDown( KeyCommand.KeyCmd_Left ) )
		{
			m_listener.OnPadPress(DPadKey.KEY_LEFT);
			m_activeKeys[(int)DPadKey.KEY_LEFT] = true;
		}
		if( IsButtonDown( KeyCommand.KeyCmd_Right ) )
		{	
			m_listener.OnPadPress(DPadKey.KEY_RIGHT);
			m_activeKeys[(int)DPadKey.KEY_RIGHT] = true;
		}
		if( IsButtonDown( KeyCommand.KeyCmd_LookUp ) )
		{
			// Looking is sent as a vertical swipe of fixed size, 20 up or -20 down. It never
			// touches m_activeKeys.
			m_listener.Swipe(SwipeDirection.SWIPE_VERTICALLY, 20);
		}
		if( IsButtonDown( KeyCommand.KeyCmd_LookDown ) )
		{
			m_listener.Swipe(SwipeDirection.SWIPE_VERTICALLY, -20);
		}
		if( IsButtonDown( KeyCommand.KeyCmd_Jump ) )
		{	
			m_listener.OnPadPress(DPadKey.KEY_JUMP);
			m_activeKeys[(int)DPadKey.KEY_JUMP] = true;
		}
		if( IsButtonDown( KeyCommand.KeyCmd_Fire ) )
		{	
			m_listener.OnPadPress(DPadKey.KEY_FIRE);
			m_activeKeys[(int)DPadKey.KEY_FIRE] = true;
		}
		if( IsButtonDown( KeyCommand.KeyCmd_Bubble ) )
		{	
			m_listener.OnPadPress(DPadKey.KEY_BUBBLE);
			m_activeKeys[(int)DPadKey.KEY_BUBBLE] = true;
		}
		if( IsButtonDown( KeyCommand.KeyCmd_Soda ) )
		{	
			m_listener.OnPadPress(DPadKey.KEY_SODA);
			m_activeKeys[(int)DPadKey.KEY_SODA] = true;
		}
		if( IsButtonDown( KeyCommand.KeyCmd_Pause ) )
		{	
			m_listener.OnPadPress(DPadKey.KEY_PAUSE);
			m_activeKeys[(int)DPadKey.KEY_PAUSE] = true;
		}
		
		// Visibility is read and pushed to the HUD every frame, so the soda and gum buttons follow
		// the game state without any change event.
		if( Game.GetGame().IsKeyVisible( (int)DPadKey.KEY_SODA ) == true )
			m_oHudLayer.SetSodaButtonVisible(true);
		else
			m_oHudLayer.SetSodaButtonVisible(false);
		
		if( Game.GetGame().IsKeyVisible( (int)DPadKey.KEY_BUBBLE ) == true )
			m_oHudLayer.SetGumButtonVisible(true);
		else
			m_oHudLayer.SetGumButtonVisible(false);
	}
	
	/// <summary>
	/// Returns true as soon as any key mapped to the command was released this frame
	/// (Input.GetKeyUp). An empty key list gives false.
	/// </summary>
	private bool IsButtonUp( KeyCommand command )
	{
		List<KeyCode> curButtonConfig = m_MappedKeys[command];
		foreach( KeyCode code in curButtonConfig )
		{
			if( Input.GetKeyUp( code ) )
				return true;
		}
		return false;
	}

	/// <summary>
	/// Returns true as soon as any key mapped to the command went down this frame
	/// (Input.GetKeyDown). An empty key list gives false.
	/// </summary>
	private bool IsButtonDown( KeyCommand command )
	{
		List<KeyCode> curButtonConfig = m_MappedKeys[command];
		foreach( KeyCode code in curButtonConfig )
		{
			if( Input.GetKeyDown( code ) )
				return true;
		}
		return false;
	}

	/// <summary>
	/// Passes touch events to the base unchanged, so touch handling still works next to the
	/// keyboard.
	/// </summary>
	public override void IncomingEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex)
	{
		base.IncomingEvent(touchEvent, position, lastPosition, nTouchIndex);
	}
}
