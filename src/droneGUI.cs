/*
 * Draws a small health bar at a drone ship's screen position. Update refreshes the fill ratio from
 * DroneAI hit points, and OnGUI then draws the bar where the ship appears on screen.
 */
using UnityEngine;

[System.Serializable]
public class droneGUI : MonoBehaviour {
	public DroneAI AIscript;
	public Transform ship;
	int screenWidth;
	int screenHeight;
	Vector3 screenPosition;
		
	Vector2 pos;
	Vector2 size;
	Vector2 posDisp;
			
	float healthBarDisplay;
	float health;
	float initHealth;
		 
	public Texture2D progressBarEmpty;
	public Texture2D progressBarFull;
	
	public virtual void Start(){
		AIscript = (DroneAI)gameObject.GetComponent(typeof(DroneAI));
		initHealth = AIscript.hitPoints;
	}
	
	public droneGUI () {
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		size = new Vector2 (40,10);
		// Moves the bar left by half its 40-pixel width so it is centred on the ship, and 15
		// pixels down.
		posDisp = new Vector2 (-0.5f*size.x,15);
		health = 1;
	}
 
	public virtual void Update () {
		// If Start read zero hit points, the starting value is read again each frame until it is
		// nonzero.
		if(initHealth == 0){
			initHealth = AIscript.hitPoints;
		}
		healthBarDisplay = AIscript.hitPoints/initHealth;
	}
	
	public virtual void OnGUI () {
		screenWidth = Screen.width;
		screenHeight = Screen.height;
		
		screenPosition = Camera.main.WorldToViewportPoint(ship.position);
		
		// Viewport y grows upward but GUI y grows downward, hence 1 - y. At viewport (0.5, 0.5) on
		// a 1280x720 screen, the bar's corner lands at (620, 375).
		pos = new Vector2(screenPosition.x * screenWidth + posDisp.x, (1-screenPosition.y) * screenHeight + posDisp.y);
					
	    GUI.BeginGroup(new Rect(pos.x, pos.y, size.x, size.y));
	        GUI.Box(new Rect(0,0, size.x,size.y),progressBarEmpty);
	        
	        // The inner group clips the full texture to the health fraction: 30 of 60 hit points
	        // gives 0.5, which shows 20 of the 40 pixels.
	        GUI.BeginGroup(new Rect(0,0, size.x * healthBarDisplay, size.y));
	        	GUI.DrawTexture (new Rect (0,0,size.x,size.y), progressBarFull);
	        GUI.EndGroup();
	    GUI.EndGroup();	
	}
}
