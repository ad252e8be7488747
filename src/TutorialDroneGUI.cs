/*
 * Draws a small health bar that follows this object on screen. Update copies maxHP and hitPoints
 * from the TutorialDroneAI on the same object into a fill fraction. OnGUI then turns the object's
 * world position into GUI pixels and clips a full-bar texture to that fraction.
 */
using UnityEngine;

public class TutorialDroneGUI : MonoBehaviour 
{
	private int screenWidth;
	private int screenHeight;
	private Vector3 screenPosition;
	private Vector2 pos = new Vector2();
	private Vector2 size = new Vector2();
	//offset
	private Vector2 posDisp = new Vector2();
	private float healthBarDisplay;
	private float health = 1;
	private float initHealth;
	
	public Texture2D progressBarEmpty;
	public Texture2D progressBarFull;
	
	// Use this for initialization
	public virtual void Start () 
	{
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		
		size = new Vector2(60, 15);
		// Shifts the bar left by half of its 60-pixel width so it is centered on the object, and
		// 15 pixels down.
		posDisp = new Vector2(-0.5f*size.x, 15);
		health = 1;
	}
	
	// Update is called once per frame
	public virtual void Update () 
	{
		initHealth = ((TutorialDroneAI)gameObject.GetComponent(typeof(TutorialDroneAI))).maxHP;
		health = ((TutorialDroneAI)gameObject.GetComponent(typeof(TutorialDroneAI))).hitPoints;
		healthBarDisplay = health/initHealth;
	}
	
    public virtual void  OnGUI ()
    {
    	screenWidth = Screen.width;
		screenHeight = Screen.height;
		// Viewport y runs upward while GUI y runs downward, so y is flipped; at viewport (0.5,
		// 0.5) on 1600x900 the bar's corner lands at (770, 465).
		screenPosition = Camera.main.WorldToViewportPoint(transform.position);
		//position
		pos = new Vector2(screenPosition.x*screenWidth + posDisp.x, (1-screenPosition.y)*screenHeight+posDisp.y);
		
		// Start the main group
		GUI.BeginGroup (new Rect (pos.x, pos.y, size.x, size.y));
		// The inner group is only size.x*healthBarDisplay wide and clips the full texture, so at 8
		// of 16 HP it shows 30 pixels.
		GUI.Box (new Rect (0,0, size.x, size.y), progressBarEmpty);
		
		// Start the inner group 
		GUI.BeginGroup (new Rect (0, 0, size.x*healthBarDisplay, size.y));
		// Draw the filled-in part of the bar:
		GUI.Box (new Rect (0,0, size.x, size.y), progressBarFull);
		GUI.EndGroup ();
		
		// the outer group
		GUI.EndGroup ();
    }
}
