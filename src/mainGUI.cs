/*
 * Runs the main menu: four stacked buttons load the Tutorial or Intro scene, toggle a scrolling
 * story panel, or quit. Layout sizes are written for a 1280x720 screen and kept in the INIT
 * fields. UpdateScreenSize rescales them into the working fields through scrX and scrY. Start does
 * this once, and Update does it again whenever the resolution changes. OnGUI draws from the scaled
 * fields, so it depends on that scaling having run.
 */
using UnityEngine;

[System.Serializable]
public class mainGUI : MonoBehaviour
{	
	public ParticleSystem sun;
	/// <summary>
	/// True while the story panel is shown; the Story button flips it.
	/// </summary>
	private bool dsplyStory;
	private Vector2 scrollViewVector;
	
	/// <summary>
	/// Unscaled story panel position and size in 1280x720 pixels; the fields below hold the copies
	/// scaled to the current screen.
	/// </summary>
	private int INITtopRightStoryX;
	private int INITtopRightStoryY;
	private int INITStoryHeight;
	private int INITStoryWidth;
	
	private int topRightStoryX;
	private int topRightStoryY;
	private int StoryHeight;
	private int StoryWidth;
	
	
	
	/// <summary>
	/// Unscaled button column x, button size and the gap between buttons, in 1280x720 pixels.
	/// </summary>
	private int INITtopRightXUpgrade;
	private int INITButtonHeight;
	private int INITButtonWidth;
	private int INITbuttonBumper;
	
	private int topRightXUpgrade;
	private int ButtonHeight;
	private int ButtonWidth;
	private int buttonBumper;
	
	private GUIStyle style;
	int defWidth;
	int defHeight;
	/// <summary>
	/// Resolution seen on the previous frame, seeded with 1600x900. A first frame at any other size
	/// therefore triggers one more rescale after the one in Start.
	/// </summary>
	int lastHeight;
	int lastWidth;
	
	public mainGUI () {
		scrollViewVector = Vector2.zero;
		
		INITtopRightStoryX = 500;
		INITtopRightStoryY = 40;
		INITStoryHeight = 500;
		INITStoryWidth = 800;
		
		topRightStoryX = INITtopRightStoryX;
		topRightStoryY = INITtopRightStoryY;
		StoryHeight = INITStoryHeight;
		StoryWidth = INITStoryWidth;
	
		
		
		INITtopRightXUpgrade = 160;
		INITButtonHeight = 40;
		INITButtonWidth = 140;
		INITbuttonBumper = 10;
		
		topRightXUpgrade = INITtopRightXUpgrade;
		ButtonHeight = INITButtonHeight;
		ButtonWidth = INITButtonWidth;
		buttonBumper = INITbuttonBumper;
		
		defWidth = 1600;
		defHeight = 900;
		
		lastHeight = defHeight;
		lastWidth = defWidth;
	}
	
	public virtual void Start(){
		style = new GUIStyle ();
		style.fontSize = 16;
		style.normal.textColor = Color.white;
		// UpdateScreenSize writes style.fontSize, so the style has to exist before this first
		// rescale.
		UpdateScreenSize();
	}
	
	public virtual void UpdateScreenSize(){
		topRightXUpgrade = scrX(INITtopRightXUpgrade);
		ButtonHeight = scrY(INITButtonHeight);
		ButtonWidth = scrX(INITButtonWidth);
		buttonBumper = scrY(INITbuttonBumper);
		
		
		topRightStoryX = scrX(INITtopRightStoryX);
		topRightStoryY = scrY(INITtopRightStoryY);
		StoryHeight = scrY(INITStoryHeight);
		StoryWidth = scrX(INITStoryWidth);
		
		// Font size steps with resolution: 1280x720 gives 16, 1440x900 gives 18 because its width
		// is under 1600, and 1920x1080 gives 20. Widths up to and including 1280, or heights under
		// 500, always give 16.
		if(Screen.width <= 1280 || Screen.height < 500){
			style.fontSize = 16;
		}else if(Screen.width < 1600 || Screen.height < 900){
			style.fontSize = 18;
		}else{
			style.fontSize = 20;
		}
	}
	
	public virtual void CheckScreenSizeChange(){
		// Scaled sizes are refreshed only when the resolution differs from the last frame; Start
		// scales them once for the first one.
		if(lastHeight != Screen.height || lastWidth != Screen.width){
			UpdateScreenSize();
		}
		lastHeight = Screen.height;
		lastWidth = Screen.width;
	}
	
	/// <summary>
	/// Maps an x from the 1280-wide layout to the current width, truncating the result: 160 at 1920
	/// wide gives 240.
	/// </summary>
	public virtual int scrX(float x) {return (int) (x/1280f*Screen.width);}
	
	/// <summary>
	/// Maps a y from the 720-high layout to the current height: 40 at 1080 high gives 60.
	/// </summary>
	public virtual int scrY(float y) {return (int) (y/720.0f * Screen.height);}
	
	public virtual void Update(){
		CheckScreenSizeChange();
		// Keeps time at normal speed on every frame while this menu is active.
		Time.timeScale = 1;	
	}
	
	public virtual void OnGUI () {	
		// Button i sits at scrY(30) plus i times (height plus gap). At 720 high that places the
		// buttons at 30, 80, 130 and 180.
		if(GUI.Button(new Rect(topRightXUpgrade, scrY(30) + (ButtonHeight + buttonBumper)*0, ButtonWidth, ButtonHeight), "Play")){
			Application.LoadLevel("Tutorial");
		}
		
		if(GUI.Button(new Rect(topRightXUpgrade, scrY(30) + (ButtonHeight + buttonBumper)*1, ButtonWidth, ButtonHeight), "Intro")){
			Application.LoadLevel("Intro");
		}
		
		// Opening the story sets the sun's particle emission to zero, and closing it restores 100.
		// No new sun particles are emitted while the panel is open.
		if(GUI.Button(new Rect(topRightXUpgrade, scrY(30) + (ButtonHeight + buttonBumper)*2, ButtonWidth, ButtonHeight), "Story")){
			if(dsplyStory){
				dsplyStory = false;
				sun.emissionRate =100;
			}else{
				dsplyStory = true;
				sun.emissionRate =0;
			}
		}
		

		if(GUI.Button(new Rect(topRightXUpgrade, scrY(30) + (ButtonHeight + buttonBumper)*3, ButtonWidth, ButtonHeight), "Quit")){
			Application.Quit();
		}
		if(dsplyStory){
			// BeginScrollView returns the new scroll offset, which has to be stored back in
			// scrollViewVector for scrolling to persist from frame to frame.
			scrollViewVector = GUI.BeginScrollView (new Rect (topRightStoryX, topRightStoryY, StoryWidth, StoryHeight), scrollViewVector, new Rect (0, 0, 400, 400));
			GUI.TextArea (new Rect (0, 0, StoryWidth, StoryHeight),
			"The Atlas Sector has just recently been charted, and many traders have been travelling through it to trade \n at the newly-established outposts located in the sectors solar systems. The sudden flock of trade has \n also attracted the attention of space pirates, eager to relieve poorly-defended traders of their cargo; \n you are one of these ships. Formida Corporation 'law’ enforcement has only just begun to scour the area to \n try to secure it from the grasp of pirates; typically they just hang around solar systems that have active \n mining colonies going on multiple planets.  Still, even with protecting such a small area pirates, like \n you, are currently wreaking a great deal of havoc.  Yet the battle still rages, for the rewards of exotic trade \n are signinifcant, and for many seeking to make a living, the dangerous trip into the Atlas Sector is worth \n the risk. \n \n  The Formida Corporation isn’t without its short coming though, after spending several years setting up your \n mining settlement on one of the far flung worlds you finally collected enough Floratite to make a \n meaningful sale at one of the far-off trading posts.  However, just after returning from your first sale, you \n discovered that Atlas Corp. had taken over your mining operation, calming that it has been theirs all \n along.  With there being next to no legal recourse in the neigh-anarchist state of the outer universe, you’re \n only recourse to get revenge was to steal a prototype fighting ship, organically based, it'll soon \n be a new standard in this region of the galaxy.   This beauty is capable of rapidly healing itself \n and generating weapons, missiles grown in a matter of seconds, fighters grown in little more time, \n  self-repairing hulls, and shields – a first in this part of the galaxy.  The ship even comes with several design \n  documents outlying more powerful systems, which it can fabricate, that is, if you can find the Floratite.  \n \n    You are the pilot of this lone pirate frigate, drifting in the vastness of space and seeking fortune. Your \n      choices will be the difference between a quick death and eternal infamy.  \n \n        Choose, and act, wisely.", style);
			// Closes the scroll view begun above, inside the same branch, so the begin and end
			// calls always pair.
			GUI.EndScrollView ();
		}
	}
}
