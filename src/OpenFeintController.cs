/*
 * Keeps one persistent instance. The first object to wake becomes the static instance and survives
 * scene loads, and any later copy destroys its own GameObject. The public API is static and needs
 * no instance reference.
 */
using UnityEngine;

public class OpenFeintController : MonoBehaviour
{
	private const	string	appName		=		"Giana Sisters";
	private const	string	key			=		"YOUR_OPENFEINT_KEY";
	private const	string	secret		=		"YOUR_OPENFEINT_SECRET";
	private const	string	id			=		"YOUR_OPENFEINT_APP_ID";	
	
	private const	string	leaderBoardId =		"YOUR_LEADERBOARD_ID";
	
	private static OpenFeintController instance;

	void Awake() 
	{
		if( instance == null )
		{
			instance = this;
        	DontDestroyOnLoad( this );
		}
		else
		{
        	Destroy( gameObject );
		}
	} 
	
	// Use this for initialization
	void Start () 
	{
	}

	public static void Init()
	{
	}

	public static void SubmitHighscore( int score )	
	{
	}
	
	public static void ViewDashboard()	
	{
	}

	public static void UnlockAchievement(int nAchievementId)
	{
	}
}
