using System;
using UnityEngine;

[Serializable]
public class TutorialPirateGUI : MonoBehaviour {
	
	TutorialPirateAI AIscript;
	private Vector3 screenPosition;
	private Vector2 pos;
	private Vector2 size = new Vector2(60, 15);
	/// <summary>
	/// Centres the 60 pixel bar horizontally on the ship and puts it 20 pixels below the ship.
	/// </summary>
	private Vector2 posDisp = new Vector2(-0.5f * 60, 20);
	private float healthBarDisplay;
	
    //Preload these textures
    public Texture2D progressBarEmpty;
    public Texture2D progressBarFull;
	
	private float health = 1;
	private float initHealth;

	public virtual void Start () {
		
		AIscript = (TutorialPirateAI)gameObject.GetComponent(typeof(TutorialPirateAI));
		// Full health is read once at Start, so it must run after the AI's Start sets hitPoints to
		// 30, or the bar uses the Inspector value.
		initHealth = AIscript.hitPoints;
	}
	
	public virtual void Update () {
		
		health = AIscript.hitPoints;
		// Fraction of health left; at 15 of 30 points the bar shows 30 pixels. A negative value
		// gives a zero or negative clip width, so nothing is drawn.
		healthBarDisplay = health/initHealth;
	}
	
	public virtual void OnGUI () {
		
		screenPosition = Camera.main.WorldToViewportPoint(transform.position);
		// Viewport Y goes up from the bottom but GUI Y goes down from the top, hence 1 - y.
		pos = new Vector2(screenPosition.x*Screen.width + posDisp.x, (1 - screenPosition.y)*Screen.height + posDisp.y);
		
 		//begin the GUI for our stuff
        GUI.BeginGroup (new Rect (pos.x, pos.y, size.x, size.y));
        GUI.Box (new Rect (0,0,size.x,size.y), progressBarEmpty);
 
        // create a clipping area using th second BeginGroup so we can reveal portions of the progress
        // bar based on the value of the progress
        GUI.BeginGroup (new Rect (0,0,size.x * healthBarDisplay,size.y));
     
       // draw another progress bar that will be clipped
        GUI.Box (new Rect (0,0,size.x,size.y), progressBarFull);
         
        // end the clipping group
        GUI.EndGroup ();
         
        // end the GUI portion:
        GUI.EndGroup ();
		
		
	}
}
