using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one LevelGroup cell of a 4x4 grid at a time, plus the previous cell while a scroll runs.
/// Position and scroll state are static, so they carry over to any later WorldMap instance.
/// </summary>
public class WorldMap : MonoBehaviour
{
	private const int TOUCH_SCROLL_DISTANCE = 10;
	private const int SCROLL_TIME = 500;
	
	private const int c_nBackButtonXOffset = 96;
	private const int c_nBackButtonYOffset = 64;
	
	private const int c_nGridSize = 4;

	private Vector2 m_touchBegin;
	
	private SwipeState m_swipeState;
	private Vector2 m_swipeStartPos;
	private Vector2 m_swipeCurrentPos;
	// The position where the last TOUCH_EVENT_BEGIN or TOUCH_EVENT_RELEASE was detected
	private Vector2 m_tapPosition;
	private TapState m_tapState;
	// The time at which the last TOUCH_EVENT_BEGIN was detected
	private int m_tapStart;
	// Set true after a swipe has completed to prevent the same event from triggering multiple swipes
	private bool m_stopSwipe;
	
	private bool m_backButtonActive;
	
	private bool m_autoScroll;
	
	private AnimSprite[] m_aPathSprites;
	private int m_nPathSpriteDrawCount;
	private UIDisplayObject m_oBackButton;
	private UIDisplayObject m_oBackButtonActive;
	/// <summary>
	/// Maps group ids 1 to 9 to grid cells. Cells not listed here count as group 0 in
	/// GetGroupNumber.
	/// </summary>
	private Dictionary <int, Vector2> m_groupToGrid = new Dictionary <int, Vector2> ();

	// m_grid[0, 0] is the group with id 9, and the coord increases goes right and up
	private LevelGroup[,] m_grid = new LevelGroup[c_nGridSize, c_nGridSize];
	
	private int MAX_PATHSPRITES = 160;

	/// <summary>
	/// (1,3) is the cell that Init fills with map01. Other code falls back to it too.
	/// </summary>
	private static Vector2 s_currentPos = new Vector2(1,3);
	private static Vector2 s_pastPos = s_currentPos;
	private static bool s_scrolling = false;
	private static float s_scrollProgress = 0.0f;
	
	// We also check how far the finger has moved to ascertain whether it is a touch
	// This one checks the released position, and uses pixels
	private static int s_maxTapLength = 200;
	private static Vector2 s_maxTapDistance = new Vector2(40f, 40f);		

	public enum SwipeState
	{
		SWIPE_NONE,
		SWIPE_LEFT,
		SWIPE_RIGHT,
		SWIPE_UP,
		SWIPE_DOWN
	};
	
	// When tapState is started, we watch to see if the tap goes beyond a certain time, 
	// or if it's ended by touch release. If the user holds their finger down too long then we stop watching
	// for a tap event.
	public enum TapState
	{
		TAP_NONE,
		TAP_STARTED,
		TAP_FINISHED
	};

	public static WorldMap Create()
	{
		GameObject mapObject = new GameObject ("WorldMap");
		return (WorldMap) mapObject.AddComponent (typeof(WorldMap));
	}

	public void Release()
	{
		Destroy(gameObject);
		AnimSpriteManager.Cleanup();
	}

	public void Init()
	{
		m_swipeState = SwipeState.SWIPE_NONE;
		m_tapState = TapState.TAP_NONE;
		m_tapStart = 0;
		m_stopSwipe = false;
		m_backButtonActive = false;
		m_autoScroll = false;
		
		// Null cells are gaps in the map. Any cell that s_currentPos or s_pastPos points at must
		// be non-null, because UpdateTimed and the touch handlers use it without a check.
		m_grid[0, 0] = LevelGroup.Create(this.gameObject, "map09", "map/map_09");
		m_grid[1, 0] = LevelGroup.Create(this.gameObject, "map08", "map/map_08");
		m_grid[2, 0] = LevelGroup.Create(this.gameObject, "map07", "map/map_07");
		m_grid[3, 0] = null; 
		
		m_grid[0, 1] = null; 
		m_grid[1, 1] = null; 
		m_grid[2, 1] = LevelGroup.Create(this.gameObject, "map06", "map/map_06");
		m_grid[3, 1] = LevelGroup.Create(this.gameObject, "map05", "map/map_05");
		
		m_grid[0, 2] = null; 
		m_grid[1, 2] = null; 
		m_grid[2, 2] = LevelGroup.Create(this.gameObject, "map03", "map/map_03");
		m_grid[3, 2] = LevelGroup.Create(this.gameObject, "map04", "map/map_04");
		
		m_grid[0, 3] = null; 
		m_grid[1, 3] = LevelGroup.Create(this.gameObject, "map01", "map/map_01");
		m_grid[2, 3] = LevelGroup.Create(this.gameObject, "map02", "map/map_02");
		m_grid[3, 3] = null;
		
		m_groupToGrid[1] = new Vector2(1, 3);
		m_groupToGrid[2] = new Vector2(2, 3);
		m_groupToGrid[3] = new Vector2(2, 2);
		m_groupToGrid[4] = new Vector2(3, 2);
		m_groupToGrid[5] = new Vector2(3, 1);
		m_groupToGrid[6] = new Vector2(2, 1);
		m_groupToGrid[7] = new Vector2(2, 0);
		m_groupToGrid[8] = new Vector2(1, 0);
		m_groupToGrid[9] = new Vector2(0, 0);

		m_oBackButton = UIDisplayObject.Create("back_button", UserInterface.TARGET_SCREEN_WIDTH-c_nBackButtonXOffset*2, -(UserInterface.TARGET_SCREEN_HEIGHT-c_nBackButtonYOffset*2), 0, "common_interface/back_button", string.Empty);
		m_oBackButton.transform.parent = transform;

		m_oBackButtonActive = UIDisplayObject.Create("back_button_active", UserInterface.TARGET_SCREEN_WIDTH-c_nBackButtonXOffset*2, -(UserInterface.TARGET_SCREEN_HEIGHT-c_nBackButtonYOffset*2), 0, "common_interface/back_button_active", string.Empty);
		m_oBackButtonActive.transform.parent = transform;
		
		m_oBackButtonActive.SetUIVisible(false);
		
		s_currentPos = Game.GetGame().GetCurrentProfile().GetSavedMapPosition();
		// Bit of error detection here
		if (m_grid[(int)s_currentPos.x, (int)s_currentPos.y] == null)
		{
			s_currentPos = new Vector2(1, 3);
		}
		
		// Check if we went from a level in another world and start in the corresponding group
		int nEntryWorld = Game.GetWorld();
		// A nonzero world overrides the saved position. It must be a key of m_groupToGrid, or the
		// indexer throws.
		if (nEntryWorld != 0)
		{
			s_currentPos = m_groupToGrid[nEntryWorld];
		}
		
		// A fixed pool of hidden path dots, reused every frame instead of created on demand.
		m_aPathSprites = new AnimSprite[MAX_PATHSPRITES];
		for (int i = 0; i < MAX_PATHSPRITES; ++i)
		{
			m_aPathSprites[i] = AnimSprite.CreateFromXML(gameObject, "path", "map/levelmarker");
			m_aPathSprites[i].PlayAnim("Path");
			m_aPathSprites[i].Hide(true);
			m_aPathSprites[i].SetPos(new Vector3(i*8,i*8,4));
		}

		Screen.showCursor = true;
	}

	public void UpdateTimed(int delta)
	{
		UpdateScrolling(delta);
	
		int nScreenWidth = UserInterface.GetPixelScreenWidth();
		int nScreenHeight = LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_Y; // A weird error on centralizing the map screen
		
		Vector2 currentOffset;
		
		Vector2 newOffset = new Vector2(0, 0);
		Vector2 newPastOffset = new Vector2(0, 0);
		
		if (s_scrolling == true)
		{
			// Worked example: past (1,3), current (2,3) gives offset (-1,0). At progress 0 the
			// current section sits one screen width to the right and the past one at 0. At
			// progress 1 they sit at 0 and minus one width.
			currentOffset = s_pastPos - s_currentPos;
			currentOffset.y = -currentOffset.y;
			newOffset.x = currentOffset.x * nScreenWidth * (s_scrollProgress - 1);
			newOffset.y = currentOffset.y * nScreenHeight * (s_scrollProgress - 1);
			newPastOffset.x = currentOffset.x * nScreenWidth * s_scrollProgress;
			newPastOffset.y = currentOffset.y * nScreenHeight * s_scrollProgress;
		}
		
		// Hide every section first, so only the current one and, while scrolling, the past one
		// stay visible.
		for (int y = 0; y < c_nGridSize; ++y)
		{
			for (int x = 0; x < c_nGridSize; ++x)
			{
				if (m_grid[x,y] != null)
				{
					m_grid[x,y].SetVisible(false);
				}
			}
		}
		
		LevelGroup currentSection = m_grid[(int)s_currentPos.x, (int)s_currentPos.y];
		currentSection.SetVisible(true);
		currentSection.SetBGPos((int)newOffset.x, (int)newOffset.y);
		currentSection.Move(newOffset);
		
		if (s_scrolling == true)
		{
			LevelGroup pastSection = m_grid[(int)s_pastPos.x, (int)s_pastPos.y];
			pastSection.SetVisible(true);
			pastSection.SetBGPos((int)newPastOffset.x, (int)newPastOffset.y);
			pastSection.Move(newPastOffset);
		}
		
		// Level crossing groups don't line up now
		m_nPathSpriteDrawCount = 0;
		DrawPaths(s_currentPos, newOffset, false);
		if (s_scrolling == true)
		{
			DrawPaths(s_pastPos, newPastOffset, true);
		}
		
		// Hides dots left over from a frame that drew more.
		while (m_nPathSpriteDrawCount < MAX_PATHSPRITES)
		{
			m_aPathSprites[m_nPathSpriteDrawCount].Hide(true);
			++m_nPathSpriteDrawCount;
		}
		
		if (m_backButtonActive == true)
		{
			m_oBackButton.SetUIVisible(false);
			m_oBackButtonActive.SetUIVisible(true);
		}
		else
		{
			m_oBackButton.SetUIVisible(true);
			m_oBackButtonActive.SetUIVisible(false);
		}
	}
	
	// Called when part way through a manual swipe. This will be interrupted by a swipe event.
	// If the scroll is less than a third done and the swipe is finished then we return to the current page.
	// if it is more than a third done and the swipe is finished then we scroll the whole way to the next page.
	// This occurs before UpdateTimed is called
	private void UpdateScrolling(int delta)
	{
		if (s_scrolling == false)
		{
			return;
		}

		// Tap-started scrolls run at 0.001 per ms of delta, so they finish after 1000 ms. Touch
		// input is ignored meanwhile.
		if (m_autoScroll == true)
		{
			s_scrollProgress += delta*0.001f;
			if (s_scrollProgress >= 1)
			{
				s_scrolling = false;
				s_scrollProgress = 0;
				m_autoScroll = false;
			}
			return;
		}

		// While a swipe is held, Scroll drives the progress instead. This branch only settles the
		// scroll after release.
		if (m_swipeState == SwipeState.SWIPE_NONE)
		{
			// If we've moved more than a third of the way through the transition in one direction then complete it
			// Other it returns to the previous screen
			if (s_scrollProgress > 0.33f)
			{
				s_scrollProgress += delta*0.001f;
				if (s_scrollProgress > 1)
				{
					s_scrolling = false;
					s_scrollProgress = 0;
				}
			}
			else
			{
				// Rewinding below 0 puts the view back on the past cell, and saves it again in place
				// of the cell MoveMap saved.
				s_scrollProgress -= delta*0.001f;
				if (s_scrollProgress < 0)
				{
					s_scrolling = false;
					s_scrollProgress = 0;
					s_currentPos = s_pastPos;
					Game.GetGame().GetCurrentProfile().SaveMapPosition((int)s_currentPos.x, (int)s_currentPos.y);
					Game.GetGame().SaveProfileData();
				}
			}
		}
		switch (m_tapState)
		{
			case TapState.TAP_STARTED:
			if (Util.GetSystemTime() - m_tapStart > s_maxTapLength)
			{
				m_tapState = TapState.TAP_NONE;
				m_tapStart = 0;
			}
			break;
		}
	}
	
	public void ReadMapFile(string filename)
	{
		// The asset must exist: a failed load yields null and the next line throws.
		TextAsset levelTextAsset = Resources.Load(filename, typeof(TextAsset)) as TextAsset;
		XMLNode rootNode = XMLParser.Parse(levelTextAsset.text);
		XMLNodeList objsNode = rootNode.GetNodeList("map>0>mapobj");

		// Create Level Objects
		foreach (XMLNode objNode in objsNode)
		{
			string strClass = objNode.GetValue("@class");
			string position = objNode.GetValue("@position");
			string[] strPosition = position.Split(' ');
			// File positions are scaled by c_nGridSize (4), so "120 90" becomes (480, 360).
			int x = Convert.ToInt32(strPosition[0]) * c_nGridSize;
			int y = Convert.ToInt32(strPosition[1]) * c_nGridSize;
			if (strClass == "level") 
			{
				LevelGroup.MapObjLevel levelObj = new LevelGroup.MapObjLevel();
				levelObj.id = objNode.GetValue("@id");
				levelObj.name = objNode.GetValue("@name");
				levelObj.position = new Vector2(x, y);
				if (objNode.GetValue("@secretingroup") != null)
				{
					levelObj.secretInGroup = objNode.GetValue("@secretingroup");
				}
				else
				{
					levelObj.secretInGroup = string.Empty;
				}
				if (objNode.GetValue("@savepoint") != null)
				{
					levelObj.savepoint = true;
				}
				else
				{
					levelObj.savepoint = false;
				}
				if (objNode.GetValue("@entryid") != null)
				{
					levelObj.entryId = objNode.GetValue("@entryid");
				}
				else
				{
					levelObj.entryId = string.Empty;
				}
				
				XMLNodeList pathNodes = objNode.GetNodeList("path");
				int pathIndex = 0;
				if (pathNodes != null)
				{
					foreach (XMLNode pathNode in pathNodes)
					{
						string destination = pathNode.GetValue("@destination");
						LevelGroup.MapObjPath pathObj = new LevelGroup.MapObjPath();
						pathObj.destination = destination;
						// Paths are keyed 0, 1, 2 and so on, in file order.
						levelObj.paths[pathIndex] = pathObj;
						pathIndex++;
					}
				}

				// The level is recorded in progress even if no group below takes it.
				Game.GetGame().GetGameProgress().AddLevel(levelObj.id);
				string[] strId = levelObj.id.Split('-');
				int intGroupId = Convert.ToInt32(strId[0]);
				
				// Group id 10 holds the secret levels: "10-1" goes to group 4's cell and "10-2" to
				// group 6's. Other 10-x levels are placed in no group.
				if (intGroupId != 10)
				{
					m_grid[(int)m_groupToGrid[intGroupId].x, (int)m_groupToGrid[intGroupId].y].AddLevel(levelObj);
				}
				else
				{
					int levelNumber = Convert.ToInt32(strId[1]);
					if (levelNumber == 1)
					{
						m_grid[(int)m_groupToGrid[4].x, (int)m_groupToGrid[4].y].AddLevel(levelObj);
					}
					else if (levelNumber == 2)
					{
						m_grid[(int)m_groupToGrid[6].x, (int)m_groupToGrid[6].y].AddLevel(levelObj);
					}
				}
			}			
			else if (strClass == "exit") 
			{
				LevelGroup.MapObjExit exitObj = new LevelGroup.MapObjExit();
				string target = objNode.GetValue("@target");
				exitObj.position = new Vector2(x, y);
				string[] strTarget = target.Split(' '); 
				int targetX = Convert.ToInt32(strTarget[0]) * c_nGridSize;
				int targetY = Convert.ToInt32(strTarget[1]) * c_nGridSize;
				// Source and target become grid cells by integer division by the group texture
				// size.
				exitObj.target.x = targetX/LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_X;
				exitObj.target.y = targetY/LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_Y;
				
				x = x/LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_X;
				y = y/LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_Y;
				// Exits are registered only when the world is 0.
				if (Game.GetWorld() == 0)
				{
					m_grid[x,y].AddExit(exitObj);
				}
			}
		}
		
		// Quick help to return leveles to the correct screen place
		for (int x = 0; x < c_nGridSize; ++x)
		{
			for (int y = 0; y < c_nGridSize; ++y)
			{
				if (m_grid[x,y] != null)
				{
					m_grid[x,y].SetOffset(new Vector2(x*LevelGroup.s_pixelOffset.x, y*LevelGroup.s_pixelOffset.y));
				}
			}
		}

	}
	
	/// <summary>
	/// Touch handler. It maps x to target-width units and then updates the back button, swipe and
	/// tap states. Only x is rescaled; y is used as received.
	/// </summary>
	public void IncomingTouchEvent(TouchEvent touchEvent, int x, int y, int past_x, int past_y)
	{
		if (m_autoScroll == true)
		{
			return;
		}

		int nScreenWidth = UserInterface.GetPixelScreenWidth();
		// Example: a 1280 pixel screen with a 1024 target gives ratio 1.25 and offset 128, so x
		// 512 maps to 512.
		float fRatio = (float)nScreenWidth / UserInterface.TARGET_SCREEN_WIDTH;
		int nMapOffset = (nScreenWidth - UserInterface.TARGET_SCREEN_WIDTH)/2;
		x = (int)(x*fRatio)-nMapOffset;
		past_x = (int)(past_x*fRatio)-nMapOffset;
		
		if (m_swipeState == SwipeState.SWIPE_NONE)
		{
			if (touchEvent == TouchEvent.TOUCH_EVENT_RELEASE)
			{
				// The back button hit area is the rightmost 192 units and the bottom 128 (2 x 64)
				// of the target screen. It only counts on release with no swipe active.
				if (x >= UserInterface.TARGET_SCREEN_WIDTH-2*c_nBackButtonXOffset && y >= UserInterface.TARGET_SCREEN_HEIGHT-2*c_nBackButtonYOffset)
				{
					m_backButtonActive = true;
					Game.GetGame().GoToMainMenu();
				}
			}
		}
		
		switch (touchEvent)
		{
			case TouchEvent.TOUCH_EVENT_BEGIN:
			{
				m_grid[(int)s_currentPos.x, (int)s_currentPos.y].Hover(x, y);
				if (m_swipeState == SwipeState.SWIPE_NONE)
				{
					m_swipeStartPos.x = x;
					m_swipeStartPos.y = y;
					m_swipeCurrentPos = m_swipeStartPos;
				}
				
				if (m_tapState == TapState.TAP_NONE)
				{
					m_tapStart = (int)Util.GetSystemTime();
					m_tapState = TapState.TAP_STARTED;
					m_tapPosition.x = x;
					m_tapPosition.y = y;
				}
				break;
			}
			case TouchEvent.TOUCH_EVENT_MOVE:
			{
				m_grid[(int)s_currentPos.x, (int)s_currentPos.y].Hover(x, y);
				
				// Doing seemingly pointless checks on movement because I'm not entirely sure the android q won't be two events out
				// of sync on touch move. Possibly there will be a grey zone where neither condition is met, but this is okay because
				// noone will ever notice.
				if ((x == m_swipeCurrentPos.x && y == m_swipeCurrentPos.y) || (past_x == m_swipeCurrentPos.x && past_y == m_swipeCurrentPos.y))
				{
					m_swipeCurrentPos.x = x;
					m_swipeCurrentPos.y = y;
				}
				// This is a bit awkward because if we let it go past 10 we'll change direction and it will trigger
				// too many swipe events in those directions. It needs to bounce back before a new swipe can be triggered
				// for it to count as more than one swipe. For safety we also verify we got x/y from the android queue
				if (m_stopSwipe == false)
				{
					// Swipe checks run in order and each can set m_swipeState. Once a direction is
					// set, only that direction keeps calling Scroll until release resets it. The
					// threshold is 10 units from the swipe start.
					if (m_swipeState == SwipeState.SWIPE_NONE || m_swipeState == SwipeState.SWIPE_UP)
					{
						if (m_swipeCurrentPos.y - m_swipeStartPos.y < -TOUCH_SCROLL_DISTANCE)
						{
							m_swipeState = SwipeState.SWIPE_UP;
							Scroll(m_swipeState, y);
						}
					}
					if (m_swipeState == SwipeState.SWIPE_NONE || m_swipeState == SwipeState.SWIPE_DOWN)
					{
						if (m_swipeCurrentPos.y - m_swipeStartPos.y > TOUCH_SCROLL_DISTANCE)
						{
							m_swipeState = SwipeState.SWIPE_DOWN;
							Scroll(m_swipeState, y);
						}
					}
					if (m_swipeState == SwipeState.SWIPE_NONE || m_swipeState == SwipeState.SWIPE_RIGHT)
					{
						if (m_swipeCurrentPos.x - m_swipeStartPos.x > TOUCH_SCROLL_DISTANCE)
						{
							m_swipeState = SwipeState.SWIPE_RIGHT;
							Scroll(m_swipeState, x);
						}
					}
					if (m_swipeState == SwipeState.SWIPE_NONE || m_swipeState == SwipeState.SWIPE_LEFT)
					{
						if (m_swipeCurrentPos.x - m_swipeStartPos.x < -TOUCH_SCROLL_DISTANCE)
						{
							m_swipeState = SwipeState.SWIPE_LEFT;
							Scroll(m_swipeState, x);
						}
					}
				}
				break;
			}
			case TouchEvent.TOUCH_EVENT_RELEASE:
			case TouchEvent.TOUCH_EVENT_CANCEL:
			{
				// Release swiping bool
				if (m_stopSwipe == true)
				{
					// m_stopSwipe is set when a drag scroll completes. It is cleared only if this
					// release matches the last tracked position.
					if ((x == m_swipeCurrentPos.x && y == m_swipeCurrentPos.y) || (past_x == m_swipeCurrentPos.x && past_y == m_swipeCurrentPos.y))
					{
						m_stopSwipe = false;
					}
				}
				
				// Only a release ends a tap, and only within s_maxTapLength ms of its start.
				if (m_tapState == TapState.TAP_STARTED && touchEvent == TouchEvent.TOUCH_EVENT_RELEASE && Util.GetSystemTime() - m_tapStart <= s_maxTapLength)
				{
					// A tap must end within 40 units of where it began on both axes. Tap returns a
					// cell delta, and a nonzero delta starts an auto scroll.
					if (Mathf.Abs(m_tapPosition.x - x) < s_maxTapDistance.x && Mathf.Abs(m_tapPosition.y - y) < s_maxTapDistance.y)
					{
						m_tapPosition.x = x;
						m_tapPosition.y = y;
						if (s_scrolling == false)
						{
							Vector2 positionChange = m_grid[(int)s_currentPos.x, (int)s_currentPos.y].Tap(x, y);
							if (positionChange != new Vector2(0, 0))
							{
								m_autoScroll = true;
								MoveMap(positionChange);
							}
						}
					}
					// Stop tapping if they moved too far away from the starting position
					// This stops accidental taps when they are trying to swipe
					// Taps should also be short
				}
				
				// Tap state is always cleared on release or cancel, whether or not a tap fired.
				m_tapState = TapState.TAP_NONE;
				
				// Return to default after a swipe is made
				if (m_swipeState != SwipeState.SWIPE_NONE)
				{
					if ((past_x == m_swipeCurrentPos.x && past_y == m_swipeCurrentPos.y) || (x == m_swipeCurrentPos.x && y == m_swipeCurrentPos.y))
					{
						m_swipeState = SwipeState.SWIPE_NONE;
					}
				}

				break;
			}
		}
	}
	
	// Initiatiate the scroll to a new map
	private void MoveMap(Vector2 positionChange)
	{
		// If IsScrollPossible refuses, nothing changes. Otherwise the new cell is saved to the
		// profile at once, before the animation ends.
		if (m_grid[(int)s_currentPos.x, (int)s_currentPos.y].IsScrollPossible(positionChange) == true)
		{
			s_pastPos = s_currentPos;
			s_currentPos.x += positionChange.x;
			s_currentPos.y += positionChange.y;
			s_scrolling = true;
			s_scrollProgress = 0.0f;
			
			Game.GetGame().GetCurrentProfile().SaveMapPosition((int)s_currentPos.x, (int)s_currentPos.y);
			Game.GetGame().SaveProfileData();
		}
	}
	
	private void DrawPath(Vector2 p1, Vector2 p2)
	{
		// For now assume that paths are only up and down between groups of 4
		const float DISTANCE = 40f;
		Vector2 step = new Vector2(p2.x - p1.x, p2.y - p1.y);
		float magnitude = step.magnitude;
		// Worked example: length 200 gives 5 steps. The first dot starts 1.5 steps (60) out, and
		// stepCount - 1 = 4 dots land at 60, 100, 140 and 180. A zero-length path draws none.
		int stepCount = (int)magnitude / (int)DISTANCE;
		
		step.x = p2.x - p1.x;
		step.y = p2.y - p1.y;
		step.Normalize ();
		step *= DISTANCE;
		
		// Pull leads away from the level objects
		p1.x += step.x * 1.5f;
		p1.y += step.y * 1.5f;
		
		for (int position = 0;position < stepCount - 1;++position)
		{
			// Only 8 paths are available per 8 levels. Now there are up to 10. 
			// Fixed by using enough paths so there are always enough.
			m_aPathSprites[m_nPathSpriteDrawCount].SetPos((int)p1.x, (int)p1.y, 5);
			m_aPathSprites[m_nPathSpriteDrawCount].Hide(false);
			++m_nPathSpriteDrawCount;
			
			p1.x += step.x;
			p1.y += step.y;
		}
	}
	
	private void DrawPaths(Vector2 gridPos, Vector2 levelOffset, bool past)
	{
		Dictionary<string, LevelGroup.MapObjLevel> levelSection = m_grid[(int)gridPos.x, (int)gridPos.y].GetLevels();
		LevelGroup.MapObjLevel level;
		// Leads into this group
		if (past == false || GetGroupNumber(s_currentPos) > GetGroupNumber(s_pastPos))
		{
			Dictionary<string, LevelGroup.MapObjLevel>.Enumerator enumerator = levelSection.GetEnumerator();
			enumerator.MoveNext();
			level = enumerator.Current.Value;
			bool found = false;
			while (found == false)
			{
				if (level.id.Substring(0,3) != "10-")
				{
					found = true;
				}
				else
				{
					enumerator.MoveNext();
					level = enumerator.Current.Value;
				}
			}
			Vector2 levelPosition = level.levelMarker.GetPos();
			string[] strId = level.id.Split('-');
			int intGroupId = Convert.ToInt32(strId[0]);
			// Links this group to the previous group's level 9. For example "3-x" links to "2-9".
			// Group 1 has no predecessor, so no lead is drawn.
			--intGroupId; // Get the level we came from
		
			if (intGroupId > 0) 
			{
				Vector2 prevSectionPos = m_groupToGrid[intGroupId];
				string previousLevelId = intGroupId + "-9";
				Vector2 levelPosPrev = m_grid[(int)prevSectionPos.x, (int)prevSectionPos.y].GetLevel(previousLevelId).position;
				Vector2 levelOffsetPrev = m_grid[(int)gridPos.x, (int)gridPos.y].AbsolutePositionToScreenPosition(levelPosPrev);
				// Converts to the drawing space: 768 - (y + 384). For example y 100 becomes 284.
				levelOffsetPrev.y = 768f - (levelOffsetPrev.y + 384f);
				levelOffsetPrev += levelOffset;
				DrawPath(levelPosition, levelOffsetPrev);
			}
		}
		
		// Forward paths
		foreach (KeyValuePair<string, LevelGroup.MapObjLevel> pair in levelSection)
		{
			level = pair.Value;
			// Forward paths are drawn only from levels that are completed or perfect.
			if (Game.GetGame().GetGameProgress().CheckLevelStatus(level.id) != GameProgress.LevelStatus.LEVEL_COMPLETED &&
					Game.GetGame().GetGameProgress().CheckLevelStatus(level.id) != GameProgress.LevelStatus.LEVEL_PERFECT)
			{
				continue;
			}
			foreach (KeyValuePair<int, LevelGroup.MapObjPath> pathEntry in level.paths)
			{
				if (levelSection.ContainsKey(pathEntry.Value.destination))
				{
					Vector2 levelPosition = level.levelMarker.GetPos();
					Vector2 nextLevelPosition = levelSection[pathEntry.Value.destination].levelMarker.GetPos();
					DrawPath(levelPosition, nextLevelPosition);
					continue;
				}
				else
				{
					// Only draw the level we came from if going forward
					if (past == false || GetGroupNumber(s_currentPos) < GetGroupNumber(s_pastPos))
					{
						Vector2 levelPosition = level.levelMarker.GetPos();
						string[] strId = pathEntry.Value.destination.Split('-');
						int intGroupId = Convert.ToInt32(strId[0]);
						Vector2 nextSectionPos = m_groupToGrid[intGroupId];
						Vector2 levelPosNext = m_grid[(int)nextSectionPos.x, (int)nextSectionPos.y].GetLevel(pathEntry.Value.destination).position;
						Vector2 levelOffsetNext = m_grid[(int)gridPos.x, (int)gridPos.y].AbsolutePositionToScreenPosition(levelPosNext);
						levelOffsetNext.y = 768f - (levelOffsetNext.y + 384f);
						levelOffsetNext += levelOffset;
						DrawPath(levelPosition, levelOffsetNext);
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Returns the group id at a cell, or 0 for a gap or an unmapped cell. Callers treat 0 as no
	/// group.
	/// </summary>
	private int GetGroupNumber(Vector2 groupPos)
	{
		foreach (KeyValuePair<int, Vector2> pair in m_groupToGrid)
		{
			Vector2 pos = pair.Value;
			if ((int)pos.x == (int)groupPos.x)
			{
				pos = pair.Value;
				if ((int)pos.y == (int)groupPos.y)
				{
					return pair.Key;
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// An unknown group number falls back to map01's cell (1,3).
	/// </summary>
	private Vector2 GetGroupPosition(int groupNumber)
	{
		if (m_groupToGrid.ContainsKey(groupNumber) == true)
		{
			return m_groupToGrid[groupNumber];
		}
		// Cheap return check, map01
		return new Vector2(1, 3);
	}
	
	public static Vector2 GetCurrentPosition()
	{
		return s_currentPos;
	}
	
	public static void SetCurrentPosition(Vector2 pos)
	{
		s_currentPos = pos;
	}
	
	/// <summary>
	/// Worked examples: "3-4" gives "3-5", "3-9" gives "4-1", and "9-2" or any id with a 10 part
	/// gives an empty string. Ids must be "number-number", or Split or Convert throws.
	/// </summary>
	public static string GetLevelUnlockedBy(string levelId)
	{
		string[] strId = levelId.Split('-');
		int groupId = Convert.ToInt32(strId[0]);
		int crossGroupId = Convert.ToInt32(strId[1]);
		
		// Stops grid editor problems, because it handles the two lines of group crossers differently
		if (groupId == 10 || crossGroupId == 10)
		{
			return string.Empty;
		}
		// We don't check further levels when completing level 9-2
		if (groupId == 9 && crossGroupId == 2)
		{
			return string.Empty;
		}
		
		if (crossGroupId == 9)
		{
			++groupId;
			crossGroupId = 1;
		}
		else
		{
			++crossGroupId;
		}
		
		return groupId + "-" + crossGroupId;
	}
	
	/// <summary>
	/// The first swipe event starts the move. A left swipe moves +x and an up swipe +y, so content
	/// follows the finger.
	/// </summary>
	private void Scroll(SwipeState direction, int newPos)
	{
		const float SCROLL_RANGE = 0.05f;
		const float GRID_SPACING = 240f; // Half the size of our map grid sections (480x360)
		if (s_scrolling == false)
		{
			Vector2 positionChange = new Vector2(0, 0);
			switch (direction)
			{
				case SwipeState.SWIPE_UP:
				{
					positionChange.y = 1;
					break;
				}
				case SwipeState.SWIPE_DOWN:
				{
					positionChange.y = -1;
					break;
				}
				case SwipeState.SWIPE_LEFT:
				{
					positionChange.x = 1;
					break;
				}
				case SwipeState.SWIPE_RIGHT:
				{
					positionChange.x = -1;
					break;
				}
			}
			MoveMap(positionChange);
		}
		
		// New style, swipe can progress linearly with drag input
		int positionStart = 0;
		switch (direction)
		{
			case SwipeState.SWIPE_UP:
			case SwipeState.SWIPE_DOWN:
			{
				positionStart = (int)m_swipeStartPos.y;
				break;
			}
			case SwipeState.SWIPE_LEFT:
			case SwipeState.SWIPE_RIGHT:
			{
				positionStart = (int)m_swipeStartPos.x;
				break;
			}
		}
		
		// Progress is drag distance over 240. Each call can change it by at most 0.05. For example
		// a 120 unit drag means 0.5, but from 0.10 it only reaches 0.15 this call.
		float newProgress = Mathf.Abs(positionStart-newPos)/GRID_SPACING;
		// Cap range so he scroll can't suddenly jump, especially since we don't know how quickly we'll get new input
		if (s_scrollProgress - newProgress > SCROLL_RANGE)
		{
			newProgress = s_scrollProgress - SCROLL_RANGE;
		}
		else if (s_scrollProgress - newProgress < -SCROLL_RANGE)
		{
			newProgress = s_scrollProgress + SCROLL_RANGE;
		}
		
		s_scrollProgress = newProgress;
		if (s_scrollProgress < 0)
		{
			s_scrolling = false;
			s_scrollProgress = 0;
			s_currentPos = s_pastPos;
		}
		
		// A completed drag sets m_stopSwipe, so the same held drag cannot start another scroll.
		if (s_scrollProgress > 1)
		{
			m_stopSwipe = true;
			s_scrolling = false;
			s_scrollProgress = 0;
		}
	}
	
	/// <summary>
	/// Moving to a lower group is always allowed. Moving to a higher one needs its "N-1" level to
	/// have any status other than LEVEL_LOCKED. Gaps and unmapped cells give false.
	/// </summary>
	public bool IsExitAvailable(LevelGroup.MapObjExit exit)
	{
		Vector2 src = exit.position;
		src.x /= LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_X;
		src.y /= LevelGroup.LEVEL_GROUP_TEXTURE_SIZE_Y;
		Vector2 positionChange = exit.positionChange;
		int srcGroupNum = GetGroupNumber(src);
		if (srcGroupNum == 0)
		{
			return false;
		}
		Vector2 dest = src + positionChange;
		int destGroupNum = GetGroupNumber(dest);
		if (destGroupNum == 0)
		{
			return false;
		}
		if (destGroupNum < srcGroupNum)
		{
			return true; // Exiting to a world with everything completed
		}
		if (destGroupNum > srcGroupNum)
		{
			string strId = destGroupNum + "-1";
			if (Game.GetGame().GetGameProgress().CheckLevelStatus(strId) != GameProgress.LevelStatus.LEVEL_LOCKED)
			{
				return true; // Exiting to a world with the first level unlocked
			}
		}
		return false;
	}
}
