/*
 * Draws a health bar at a pirate's own screen position. Update refreshes the fill ratio from
 * PirateAI hit points, and OnGUI draws the bar each GUI pass.
 */
using UnityEngine;

[System.Serializable]
public class pirateGUI : MonoBehaviour {
	public PirateAI AIscript;
	public Transform ship;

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
		AIscript = (PirateAI)gameObject.GetComponent(typeof(PirateAI));
		initHealth = AIscript.hitPoints;
	}
	
	public pirateGUI () {
		size = new Vector2 (40,10);
		// Centres the 40-pixel bar horizontally and drops it 20 pixels below the pirate's screen
		// point.
		posDisp = new Vector2 (-0.5f*size.x,20);
		health = 1;
	}
 
	public virtual void Update () {
		// If Start read zero hit points, the starting value is read again each frame until the AI
		// reports nonzero hit points.
		if(initHealth == 0){
			initHealth = AIscript.hitPoints;
		}
		healthBarDisplay = AIscript.hitPoints/initHealth;
	}
	
	public virtual void OnGUI () {
		screenPosition = Camera.main.WorldToViewportPoint(transform.position);
		
		// Screen size is read on each call, so the bar follows changes in resolution. The 1 - y
		// term turns upward viewport y into downward GUI y.
		pos = new Vector2(screenPosition.x * Screen.width + posDisp.x, (1-screenPosition.y) * Screen.height + posDisp.y);
					
	    GUI.BeginGroup(new Rect(pos.x, pos.y, size.x, size.y));
	        GUI.Box(new Rect(0,0, size.x,size.y),progressBarEmpty);
	        
	        GUI.BeginGroup(new Rect(0,0, size.x * healthBarDisplay, size.y));
	        	GUI.DrawTexture (new Rect (0,0,size.x,size.y), progressBarFull);
	        GUI.EndGroup();
	    GUI.EndGroup();	
	}
}
