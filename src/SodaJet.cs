/*
 * Runs a timed soda stream fired from a bottle. The stream grows along an angle, stops at the
 * first wall cell or soda-sensitive level object, then shrinks and fades, with a start, loop and
 * stop sound. Create builds the object, and Setup spawns the bottle, six segment sprites, twelve
 * spray bubbles and a splash. Run takes an elapsed time, moves the sound and visual timers
 * forward, rotates, and sets a target end point. UpdateStream then walks a pixel line toward that
 * point and fixes the jet end at the first hit or at the target. Hide removes the spawned sprites
 * and stops the current sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class SodaJet : LevelObject 
{
	/// <summary>
	/// Total lifetime in timer units. Shrinking starts at SODA_START_SHRINKING, and once m_timer
	/// passes this value the jet is fully transparent.
	/// </summary>
	public const int			SODA_TIME					=		5000;
	/// <summary>
	/// Public rotation speed meant for StartRotating. Rotate turns it into degrees per 1000 timer
	/// units.
	/// </summary>
	public const float			SODA_ROTATE_STEP			=		100f;
	private const int			SODA_MAX_SEGMENTS			=		6;
	/// <summary>
	/// Six segments of 96 give a maximum jet of 576. That product caps the jet length and is where
	/// spray bubble distance wraps.
	/// </summary>
	private const int			SODA_SEGMENT_LENGTH			=		96;
	private const int			SODA_MAX_SPRAY_BUBBLES		= 		12;
	private const float			SODA_SPRAY_BUBBLE_SPEED		=		1f;
	private const int			SODA_START_SHRINKING		=		4000;	// at which point should it start shrinking ?
	/// <summary>
	/// Sound timeline: the start sound plays until 250, the looping stream until 4250, then the
	/// stop sound.
	/// </summary>
	private const int			SODA_SOUND_START			=		250;
	private const int			SODA_SOUND_STOP				=		4250;
	private const float			SODA_STREAM_SPEED			=		1000f;
	private SodaJetSoundState	m_sodaJetSoundState;
	private SodaJetState		m_sodaJetState;
	private enum SodaJetSoundState
	{
		SODAJET_SOUND_STARTING,
		SODAJET_SOUND_STREAM,
		SODAJET_SOUND_STOPPING
	}
	private enum SodaJetState
	{
		SODAJET_NORMAL,
		SODAJET_SHRINKING,
		SODAJET_DISAPPEAR
	}

	private List<SodaJetElement>		m_sodaSegments = new List<SodaJetElement>();
	private List<SodaJetSprayBubble> 	m_sprayBubbles = new List<SodaJetSprayBubble>();
	private SodaJetElement 				m_bottle;
	private SodaJetElement 				m_splash;
	private Vector2						m_position;
	/// <summary>
	/// Run sets this to the target end. SetJetEnd then moves it to the actual hit plus any
	/// extension, and the splash is drawn here.
	/// </summary>
	private Vector2 						m_collisionPoint;
	private float						m_angle;
	private float						m_rotateStep;
	private int							m_collisionMapWidth;
	private int							m_collisionMapHeight;
	/// <summary>
	/// Sum of Run's delta values. All the time thresholds above are compared against it.
	/// </summary>
	private int							m_timer;
	/// <summary>
	/// Timer value when shrinking ended. The fade runs from here to SODA_TIME.
	/// </summary>
	private int							m_disappearStart;
	/// <summary>
	/// Length UpdateStream probes this call: the last resolved length plus growth, kept between 2
	/// and 576.
	/// </summary>
	private float						m_maxJetLength;
	private float						m_currentJetLength;
	
	/// <summary>
	/// The new object is placed under parent's own parent, so parent must have a parent transform.
	/// The splash goes under the same node, which keeps it out of the jet's rotation.
	/// </summary>
	public static SodaJet Create(GameObject parent, Vector2 pos, float angle)
	{
		GameObject soda = new GameObject("SodaJet");
		soda.transform.parent = parent.transform.parent.transform;
		SodaJet sodaJet = soda.AddComponent<SodaJet>();
		sodaJet.Setup(parent,pos,angle);
		return sodaJet;		
	}
	
	public void Setup(GameObject parent, Vector2 pos, float angle)
	{	
		m_position = pos;
		m_angle = angle;
		m_sodaJetSoundState = SodaJetSoundState.SODAJET_SOUND_STARTING;
		m_sodaJetState = SodaJetState.SODAJET_NORMAL;	
		m_timer = 0;
		m_maxJetLength = 1f;
		m_currentJetLength = 1f;
		m_disappearStart = 0;
		m_rotateStep = 0;		
		// The map size is cached once. CheckEnvironmentCollisions treats any pixel outside it as a
		// hit.
		m_collisionMapWidth = Game.GetGame().GetCurrentLevel().GetCollisionLayer().GetWidth();
		m_collisionMapHeight = Game.GetGame().GetCurrentLevel().GetCollisionLayer().GetHeight();
			
		Vector2 levelPos = Game.GetGame().GetCurrentLevel().GetLevelPos();
		Vector2 relativePos;
		// Origin relative to the level position. It is given to the elements as their rotation
		// pivot.
		relativePos.x = m_position.x - levelPos.x;
		relativePos.y = m_position.y - levelPos.y;
		
		//U: Create all the objects
		m_bottle = CreateSodaJetElement(this.gameObject);
		// Bottle, segments and bubbles are children of this object, so Rotate turns them together.
		// The splash is not, and SetJetEnd places it directly at the jet end.
		m_bottle.SetRotationPivot(relativePos);		
		m_bottle.StartAnimation("soda_bottle");
			
		m_splash = CreateSodaJetElement(parent.transform.parent.gameObject);		
		m_splash.SetPosition(m_position);		
		m_splash.StartAnimation("soda_splash");
		m_splash.SetAlpha(0.7f);	
 		
		for (int i = 0; i < SODA_MAX_SEGMENTS; i++)
		{
			m_sodaSegments.Add(CreateSodaJetElement(this.gameObject));
			m_sodaSegments[i].SetRotationPivot(relativePos);
			
			if( i == 0 )
				m_sodaSegments[i].StartAnimation("soda_start");
			else
				m_sodaSegments[i].StartAnimation("soda_mid");
			
			// Segment i sits (i+1)*96 below the bottle on local y: segment 0 at 96 below, segment
			// 5 at 576 below.
			m_sodaSegments[i].SetPosition(new Vector2(0, m_bottle.GetPosition().y - ((1 + i) * SODA_SEGMENT_LENGTH) ));
		}
		
		for (int i = 0; i < SODA_MAX_SPRAY_BUBBLES; i++)
		{
			m_sprayBubbles.Add(CreateSodaSprayBubble(this.gameObject));
			m_sprayBubbles[i].SetAlpha(0.2f);
			m_sprayBubbles[i].SetRotationPivot(relativePos);
			// Random.Range with int bounds excludes the maximum, so the frame suffix is 1, 2 or 3.
			int rndFrame = UnityEngine.Random.Range(1,4);
			string animName = "mid_translucent" + rndFrame;
			m_sprayBubbles[i].StartAnimation(animName);			
			// Bubbles start evenly spaced 576/12 = 48 apart (0, 48 ... 528), so the stream looks
			// full from the first frame.
			m_sprayBubbles[i].SetDistance(SODA_MAX_SEGMENTS*SODA_SEGMENT_LENGTH*i/(float)SODA_MAX_SPRAY_BUBBLES);
			m_sprayBubbles[i].SetPosition(new Vector2(0, m_bottle.GetPosition().y-m_sprayBubbles[i].GetDistance()));		
		}
		
		Managers.AudioPlayer.PlaySound("soda_start");
	}
	
	/// <summary>
	/// Destroys every spawned sprite, including the splash, which has a different parent. It also
	/// stops whichever sound the sound state has reached. The SodaJet's own GameObject is left in
	/// place.
	/// </summary>
	public void Hide()
	{
		RemoveFromLayer(m_bottle.gameObject);

		for (int i = 0; i < m_sodaSegments.Count; i++)
  		{
			RemoveFromLayer(m_sodaSegments[i].gameObject);
		}
		
		for (int i = 0; i < m_sprayBubbles.Count; i++)
		{
			RemoveFromLayer(m_sprayBubbles[i].gameObject);
		}
		
		RemoveFromLayer(m_splash.gameObject);

		if (m_sodaJetSoundState == SodaJetSoundState.SODAJET_SOUND_STOPPING)
			Managers.AudioPlayer.StopSound("soda_stop");
		else if (m_sodaJetSoundState == SodaJetSoundState.SODAJET_SOUND_STREAM)
			Managers.AudioPlayer.StopSound("soda_stream");
		else if (m_sodaJetSoundState == SodaJetSoundState.SODAJET_SOUND_STARTING)
			Managers.AudioPlayer.StopSound("soda_start");
	}
	
	public void StartRotating(float step)
	{
		m_rotateStep = step;
	}

	public void StopRotating()
	{
		m_rotateStep = 0;
	}

	/// <summary>
	/// The angle advances by step * delta / 1000 and wraps into 0..360; step 100 with delta 20 adds
	/// 2 degrees. The transform gets 270 - m_angle around z, so m_angle 0 gives 270 and 90 gives
	/// 180.
	/// </summary>
	private void Rotate(int delta)
	{
		m_angle += m_rotateStep * delta * 0.001f;
		if (m_angle > 360)
			m_angle -= 360;
		if (m_angle < 0)
			m_angle += 360;

		float angle360 = 360 - m_angle;
		transform.localRotation = Quaternion.AngleAxis(angle360-90, Vector3.forward);
	}

	private bool CheckCollisionsWithGameObjects(int x, int y)
	{
		// 40 by 40 box centred on the tested pixel.
		Rect jetRect = new Rect(x-20, y-20, 40, 40);
		Rect cBox;
		
		List<LevelObject> gameObjects = Game.GetGame().GetCurrentLevel().GetGameObjects();
		for (int i = 0; i < gameObjects.Count; i++)
		{
			// Only objects that are colliding and accept soda are tested. The first overlap in
			// list order wins and ends the search.
			if (gameObjects[i].IsColliding() == true && gameObjects[i].CollidesWithSoda() == true)
			{				
				cBox = gameObjects[i].GetCollisionBox();
				// Collision boxes are relative to the object. Adding its position puts the box in
				// the same coordinates as the jet box.
				cBox.x += gameObjects[i].GetPosition().x;
				cBox.y += gameObjects[i].GetPosition().y;
				
				if (Util.RectsIntersect(jetRect, cBox))
				{
					CollisionWithGameObject(gameObjects[i], new Vector2(x, y));
					return true;
				}
			}
		}

		return false;
	}

	private bool CheckCollisions(int x, int y)
	{
		// Because || short-circuits, a wall or off-map pixel stops the walk before objects are
		// tested at that pixel.
		return (CheckEnvironmentCollisions(x,y) || CheckCollisionsWithGameObjects(x,y));  
	}
	
	private bool CheckEnvironmentCollisions(int x, int y)
	{
		// Leaving the map counts as a hit but sets no jet end, so m_currentJetLength and the
		// splash keep their previous values.
		if(  x > m_collisionMapWidth - 1 || 
				x < 0 || 
				y > m_collisionMapHeight - 1 || 
				y < 0)
		{
			return true;
		}

		// Only Collide cells stop the jet. The wall block there is then destroyed.
		if ((CollisionHandler.Instance.GetCollision(x, y) & (int)CollisionType.Collide) == (int)CollisionType.Collide) 
		{
			CollisionOccured(new Vector2(x, y), CollisionHandler.Instance.GetCollision(x,y));
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// The jet is extended 25 past the contact point. The unit direction returned by SetJetEnd is
	/// passed by ref, so the object can read or change it.
	/// </summary>
	private void CollisionWithGameObject(LevelObject gameObject, Vector2 position)
	{
		Vector2 jetEnd = SetJetEnd(position, 25);
		gameObject.OnSodaCollision(ref jetEnd);
	}

	private void CollisionOccured(Vector2 position, int collisionId)
	{
		// A wall hit ends the jet exactly at the cell, and the wall block there is then destroyed.
		SetJetEnd(position, 0);
		Game.GetGame().GetCurrentLevel().DestroyNormalWallBlockAt(position);
	}
	
	/// <summary>
	/// Returns the unit direction from the origin, not the end point. Example: origin (100,0) and
	/// hit (130,40) give length 50 and direction (0.6,0.8). With prolong 25 the length becomes 75
	/// and the end (145,60).
	/// </summary>
	private Vector2 SetJetEnd(Vector2 jetEnd, float prolong)
	{		
		m_collisionPoint = new Vector2(jetEnd.x, jetEnd.y);
		Vector2 startPos = m_position;
		float length = Mathf.Sqrt((m_collisionPoint.x - startPos.x) * (m_collisionPoint.x - startPos.x) + (m_collisionPoint.y - startPos.y) * (m_collisionPoint.y - startPos.y));
		Vector2 direction = (m_collisionPoint - m_position) / length;
		length += prolong;
		m_collisionPoint += direction * prolong;
		
		SetJetLength(length);
		m_splash.SetPosition(m_collisionPoint);
		return direction;
	}

	/// <summary>
	/// Clamps the length to 576 and hides segments from index length/96 upward; length 300 shows
	/// segments 0 to 2. The count is capped at 5, so segment 5 is never shown, and one more is
	/// hidden while the angle is strictly between 45 and 135. This method only hides segments.
	/// </summary>
	private void SetJetLength(float sodaJetLength)
	{
		m_currentJetLength = sodaJetLength;
		if (m_currentJetLength >= SODA_MAX_SEGMENTS * SODA_SEGMENT_LENGTH)
			m_currentJetLength = SODA_MAX_SEGMENTS * SODA_SEGMENT_LENGTH;

		int visibleSegments = (int)(m_currentJetLength) / SODA_SEGMENT_LENGTH;
		visibleSegments = Mathf.Min(SODA_MAX_SEGMENTS-1, visibleSegments );
		if (m_angle < 135 && m_angle > 45)
			visibleSegments--;

		for (int i = 0; i < SODA_MAX_SEGMENTS; i++) 
		{
			if( i >= visibleSegments )
				m_sodaSegments[i].SetVisible(false);
		}
	}

	/// <summary>
	/// delta adds to m_timer and also scales rotation, stream growth and bubble movement. The sound
	/// state and the visual state advance independently.
	/// </summary>
	public void Run(int delta)
	{
		
		
		//Update sounds
		m_timer += delta;		
		
		// There is no STOPPING case, so once the stop sound starts nothing here changes it.
		switch (m_sodaJetSoundState)
		{		
			case SodaJetSoundState.SODAJET_SOUND_STARTING:	
				if (m_timer > SODA_SOUND_START) 
				{
					m_sodaJetSoundState = SodaJetSoundState.SODAJET_SOUND_STREAM;					
					Managers.AudioPlayer.StopSound("soda_start");
					Managers.AudioPlayer.PlaySound("soda_stream", true);
				}
				break;
				
			case SodaJetSoundState.SODAJET_SOUND_STREAM:				
				if (m_timer > SODA_SOUND_STOP) 
				{					
					m_sodaJetSoundState = SodaJetSoundState.SODAJET_SOUND_STOPPING;
					Managers.AudioPlayer.StopSound("soda_stream");
					Managers.AudioPlayer.PlaySound("soda_stop");
				}
				break;
		}

		//Update timer
		switch( m_sodaJetState )
		{
			case SodaJetState.SODAJET_NORMAL:
				if( m_timer > SODA_START_SHRINKING )
				{
					m_sodaJetState = SodaJetState.SODAJET_SHRINKING;
				}
				break;
				
		  	case SodaJetState.SODAJET_SHRINKING:
				  // time falls from 1 at timer 4000 to 0 at 5000. sinT = (cos((1-time)·π)+1)/2
				  // eases the width from 1 to 0, e.g. 0.5 at timer 4500. Below 0.1 (about timer
				  // 4795) the state switches to fading and the width is held at 0.1.
				  float time = (SODA_TIME - m_timer) / 1000f;
				 
				  float t = (1 - time) * Mathf.PI;				  
				  float sinT = (Mathf.Cos(t) + 1) * 0.5f;
				 
				  if (sinT < 0.1f) 
				  {					
					  m_sodaJetState = SodaJetState.SODAJET_DISAPPEAR;
					  m_disappearStart = m_timer;
					  sinT = 0.1f;
				  }
				
				// Segments shrink only in width (x); the splash shrinks in both axes.
				m_splash.SetUserScale( new Vector2(sinT, sinT) );
				for (int i = 0; i < m_sodaSegments.Count; i++)
					m_sodaSegments[i].SetUserScale( new Vector2(sinT, 1) );
				
				break;
				
			case SodaJetState.SODAJET_DISAPPEAR:				
				// Alpha falls linearly from 1 at m_disappearStart to 0 at SODA_TIME. For example,
				// start 4800 and timer 4900 give 0.5, and past 5000 alpha is forced to 0.
				float alpha = (m_timer - m_disappearStart) / (float)(SODA_TIME - m_disappearStart);
				alpha = 1 - alpha;
				if (m_timer > SODA_TIME) 
				{
					alpha = 0;
				}
				
				m_splash.SetAlpha(alpha);
				for (int i = 0; i < m_sodaSegments.Count; i++)
					m_sodaSegments[i].SetAlpha(alpha);
					
				break;
				
		}

		//Update spray bubbles
		for(int i = 0; i < m_sprayBubbles.Count; i++)
		{			
			// Bubbles move one unit of distance per timer unit and wrap at 576, taking a new
			// random frame each time. The while loop also handles a delta larger than 576.
			m_sprayBubbles[i].SetDistance(m_sprayBubbles[i].GetDistance() + SODA_SPRAY_BUBBLE_SPEED * delta);
			
			while( m_sprayBubbles[i].GetDistance() > SODA_MAX_SEGMENTS * SODA_SEGMENT_LENGTH )
			{
				m_sprayBubbles[i].SetDistance(m_sprayBubbles[i].GetDistance() -
					(SODA_MAX_SEGMENTS * SODA_SEGMENT_LENGTH));
				
				int rndFrame = UnityEngine.Random.Range(1,4);
				string animName = "mid_translucent" + rndFrame;
				m_sprayBubbles[i].StartAnimation(animName);							
			}
			
			m_sprayBubbles[i].SetPosition(new Vector2(0, m_bottle.GetPosition().y - m_sprayBubbles[i].GetDistance()));
			m_sprayBubbles[i].SetVisible(true);
			// Bubbles show only between 20 from the bottle and the current jet end, so none appear
			// beyond an obstacle.
			if( m_sprayBubbles[i].GetDistance() > m_currentJetLength || m_sprayBubbles[i].GetDistance() < 20 )
				m_sprayBubbles[i].SetVisible(false);
		}

		Rotate(delta);
		
		// The target grows by delta units per call from the last resolved length, not from the
		// previous target. A jet cut short by a hit therefore grows back gradually.
		m_maxJetLength = m_currentJetLength + (SODA_STREAM_SPEED * delta * 0.001f);
		m_maxJetLength = Mathf.Min( SODA_MAX_SEGMENTS * SODA_SEGMENT_LENGTH, m_maxJetLength );
		m_maxJetLength = Mathf.Max( 2, m_maxJetLength );

		Vector2 maxJetEnd;
		// Target end in level pixels from m_angle in degrees. It is truncated to whole numbers so
		// UpdateStream's integer walk lands exactly on it.
		maxJetEnd.x = (int)(m_position.x + m_maxJetLength * Mathf.Cos (m_angle * Mathf.PI / 180));
		maxJetEnd.y = (int)(m_position.y + m_maxJetLength * Mathf.Sin (m_angle * Mathf.PI / 180));

		m_collisionPoint.x = maxJetEnd.x;
		m_collisionPoint.y = maxJetEnd.y;
		
		//Show segments
		for (int i = 0; i < m_sodaSegments.Count; i++) 
			m_sodaSegments[i].SetVisible(true);

		// All segments were just made visible, so SetJetLength only has to hide the ones beyond
		// the resolved length.
		UpdateStream( delta );
	}
		
	/// <summary>
	/// Bresenham line walk from the origin to m_collisionPoint, testing every pixel including the
	/// origin. The first hit ends the walk, and its handler sets the end. If the target is reached
	/// without a hit, the end is set 20 past it. Run must set m_collisionPoint first.
	/// </summary>
	public void UpdateStream( int delta )
	{
		int xShouldEnd = (int)m_collisionPoint.x;
		int yShouldEnd = (int)m_collisionPoint.y;

		int xStart = (int)m_position.x;
		int yStart = (int)m_position.y;
		int dirX;
		int deltaX;
		if (m_position.x < m_collisionPoint.x)
		{
			dirX = 1;
			deltaX = (int)(m_collisionPoint.x - m_position.x);
		}
		else
		{
			dirX = -1;
			deltaX = (int)(m_position.x - m_collisionPoint.x);
		}

		int dirY;
		int deltaY;
		if (m_position.y < m_collisionPoint.y)
		{
			dirY = 1;
			deltaY = (int)(m_collisionPoint.y - m_position.y);
		}
		else
		{
			dirY = -1;
			deltaY = (int)(m_position.y - m_collisionPoint.y);
		}

		// 1st pixel
		if(CheckCollisions(xStart, yStart))
			return;

		// J: If the difference in the X-axis is larger than the difference in the Y-axis.
		int error;
		// X-major case: x steps every iteration, and y also steps when error is not negative.
		// Example (0,0) to (4,2): error starts at 0 and the walk visits (1,1), (2,1), (3,2),
		// (4,2).
		if( deltaX > deltaY )
		{				
			int errorAdjustUp = (deltaY - deltaX) * 2;
			int errorAdjustDown = deltaY * 2;
			error = errorAdjustDown - deltaX;
			
			while (xStart != xShouldEnd)
			{
				if (error >= 0)
				{
					xStart += dirX;
					yStart += dirY;
					error += errorAdjustUp;
				}
				else
				{
					error += errorAdjustDown;
					xStart += dirX;
				}
	
				if(CheckCollisions(xStart, yStart))
					return;
			}	
		}
		
		// J: If the difference in the Y-axis is larger than the difference in the X-axis.
		else
		{
			// Also used when both deltas are equal; here y steps every iteration. If both deltas
			// are 0 the loop does not run.
			int errorAdjustUp = (deltaX - deltaY) * 2;
			int errorAdjustDown = deltaX * 2;
			error = errorAdjustDown - deltaY;
		
			while (yStart != yShouldEnd)
			{
				if (error >= 0)
				{
					xStart += dirX;
					yStart += dirY;
					error += errorAdjustUp;
				}
				else
				{
					error += errorAdjustDown;
					yStart += dirY;
				}
			
				if( CheckCollisions(xStart, yStart) )
					return;
			}
		}
		
		// Reached only without a hit; the jet is drawn 20 past the target.
		SetJetEnd( m_collisionPoint, 20 );
	}
	
	public void Release()
	{
	}
	
	/// <summary>
	/// Loads the prefab from Resources on every call and returns null if it is missing. The element
	/// is parented to the given object and gets z order -0.35.
	/// </summary>
	private SodaJetElement CreateSodaJetElement(GameObject parent)
	{
		GameObject prefab = (GameObject)Resources.Load("prefabs/sodajetelement", typeof(GameObject));
		if( prefab == null )
			return null;

		GameObject elementGO = (GameObject)GameObject.Instantiate(prefab);
		elementGO.name = "sodajetelement";

		elementGO.transform.parent = parent.transform;
		elementGO.GetComponent<SodaJetElement>().m_ZOrder = -0.35f;
		return elementGO.GetComponent<SodaJetElement>();
	}
	
	/// <summary>
	/// Same loading and parenting as CreateSodaJetElement, but no z order is set.
	/// </summary>
	private SodaJetSprayBubble CreateSodaSprayBubble(GameObject parent)
	{
		GameObject prefab = (GameObject)Resources.Load("prefabs/sodajetspraybubble", typeof(GameObject));
		if( prefab == null )
			return null;

		GameObject elementGO = (GameObject)GameObject.Instantiate(prefab);
		elementGO.name = "sodajetspraybubble";
		
		elementGO.transform.parent = parent.transform;

		return elementGO.GetComponent<SodaJetSprayBubble>();
	}
	
	/// <summary>
	/// Unity's Destroy takes effect at the end of the current frame, not immediately.
	/// </summary>
	private void RemoveFromLayer(GameObject removeObj)
	{
		GameObject.Destroy(removeObj);
	}
}
