using UnityEngine;
using System.Collections;

/// <summary>
/// Camera rig for the tutorial level: keeps the main camera at a fixed offset behind the player
/// ship and draws the pause menu buttons.
/// </summary>
public class TutorialCameraFly : MonoBehaviour 
{
	public float home;
	private float minDistance;
	private float maxDistance;
	public GameObject playership;
	public TutorialShipControl shipScript;
	public AudioClip explodeBig;
	public bool follow = false;
	
	GUIStyle style;
	private bool sureQuitQustion = false;
	
	private int INITtopRightX = 20;
	private int INITButtonHeight = 35;
	private int INITButtonWidth = 120;
	
	// Define Values For Various GUI Elements
	private int topRightX = 20;
	private int ButtonHeight = 35;
	private int ButtonWidth = 120;

	private int defWidth = 1600;
	private int defHeight = 900;
	
	private int lastHeight = 900;
	private int lastWidth = 1600;
	
	//Update The Above Values To Reflect The Different Resoltuion Values
	public virtual void UpdateScreenSize () 
	{
		topRightX = scrX(INITtopRightX);
		ButtonHeight = scrY(INITButtonHeight);
		ButtonWidth = scrX(INITButtonWidth);

	}
	//Cause a Size Change if Screen Dimensions Change
	public virtual void  CheckScreenSizeChange ()  
	{
		if ((lastHeight != Screen.height) ||(lastWidth != Screen.width))
		{
			UpdateScreenSize();
			Debug.Log("Screen Size Changed: " + lastWidth + "x" + lastHeight);
		}
		// Recorded after the check, so the first call after a resize rescales once and later calls
		// do nothing.
		lastHeight = Screen.height;
		lastWidth = Screen.width;
	}	
	
	//Provide Screen Relative Values Based On Original Design Resolution
	public virtual int scrX (float x) 
	{
		// Scales a width measured at 1280 wide to the current screen; at 1920 wide, scrX(120)
		// gives 180.
		return (int)((x/1280) * Screen.width);
	}
	
	//Provide Screen Relative Values Based On Original Design Resolution
	public virtual int scrY (float y) 
	{
		// Scales a height measured at 720 high to the current screen; at 1080 high, scrY(35) gives
		// 52.
		return (int)((y/720) * Screen.height);
	}	
	
	// Use this for initialization
	public virtual void Start () 
	{
		// Offsets are negative Z distances, so minDistance (-70) is the closest zoom and
		// maxDistance (-360) the farthest.
		home = -160;
		minDistance = -70;
		maxDistance = -360;
		style = new GUIStyle();
		style.fontSize = 16;
		style.normal.textColor = Color.white;
		UpdateScreenSize();
	}
	
	// Update is called once per frame
	public virtual void Update () 
	{
		if(playership != null)
		{
			if(Input.GetAxis("Mouse ScrollWheel") < 0 && home > maxDistance)
			{
				// Each scroll tick moves the camera 8 units, and the result is clamped so it never
				// passes the limit.
				home-=8;
				if(home < maxDistance)
				{
					home = maxDistance;
				}
			}
			else if(Input.GetAxis("Mouse ScrollWheel") > 0 && home < minDistance)
			{ 
				home+=8;
				if(home > minDistance)
				{
					home = minDistance;
				}
			}
		    // Position is set every frame from the ship, so the camera keeps no motion of its own.
		    Camera.main.transform.position = playership.transform.position + Vector3.forward * home;
		}
		//stop quit confirmation if user hits escape
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			sureQuitQustion = false;
		}
	}
	
	public virtual void OnGUI()
	{
		if(shipScript.paused)
		{
			//Check for change in screen size
			CheckScreenSizeChange();
			// Both buttons share one rect; the flag makes sure only one of them is drawn in a
			// frame.
			if(sureQuitQustion == false && GUI.Button(new Rect(topRightX, scrY(15), ButtonWidth, ButtonHeight), "Quit"))
			{
				sureQuitQustion = true;
			}
			if(sureQuitQustion == true && GUI.Button(new Rect(topRightX, scrY(15), ButtonWidth, ButtonHeight), "Are You Sure?"))
			{
				// Time scale is restored before loading, since the pause leaves it changed and it
				// carries over into the next scene.
				Time.timeScale = 1;
				Application.LoadLevel("Title");
			}

			if(audio.volume > 0)
			{
				if(GUI.Button(new Rect(topRightX + ButtonWidth + scrX(15), scrY(15), ButtonWidth, ButtonHeight), "Mute Muisc"))
				{
					audio.volume = 0;
				}
			}
			else
			{
				if(GUI.Button(new Rect(topRightX + ButtonWidth + scrX(15), scrY(15), ButtonWidth, ButtonHeight), "Unmute Muisc"))
				{
					audio.volume = 1;
				}
			}
		}
	}
	
	public virtual IEnumerator PlayerDeath()
	{
		audio.PlayOneShot(explodeBig);
		// WaitForSeconds runs on scaled time, so a time scale of zero would keep the level from
		// ever loading.
		yield return new WaitForSeconds(3);
		Time.timeScale = 1;
		Application.LoadLevel("Title");
	}
}
