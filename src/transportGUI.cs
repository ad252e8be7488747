using UnityEngine;

[System.Serializable]
public class transportGUI : MonoBehaviour
{
	public MerchantAI AIscript;
    public Transform ship;
    private int screenWidth;
    private int screenHeight;//allows dynamic screen resizing
    private Vector3 screenPosition;
    private Vector2 pos;
	private Vector2 size = new Vector2(100, 15);
	/// <summary>
	/// Shifts the 100-pixel bar left by half its width to centre it over the ship, and 20 pixels
	/// down.
	/// </summary>
	private Vector2 posDisp = new Vector2(-0.5f * 100, 20);
	private float healthBarDisplay;
    private float health = 1;
    private float initHealth;
    public Texture2D progressBarEmpty;
    public Texture2D progressBarFull;

    void Start(){
		AIscript = (MerchantAI)gameObject.GetComponent(typeof(MerchantAI));
		initHealth = AIscript.hitPoints;
	}
	
	void Update () {
		// A ship whose hit points read zero in Start would make every ratio divide by zero, so the
		// starting strength is taken again on the first frame it is non-zero.
		if(initHealth == 0)
			initHealth = AIscript.hitPoints;
		// Fraction of starting strength left, e.g. 30 of 120 hit points gives 0.25, so the inner
		// group is 25 pixels wide.
		healthBarDisplay = AIscript.hitPoints/initHealth;
	}

    void OnGUI()
    {
        // For screen width or height changes
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        // Viewport y grows upward while GUI y grows downward, so the vertical position is flipped
        // below.
        screenPosition = Camera.main.WorldToViewportPoint(ship.position);

        // the formula here goes, pos.x is the ship position.x on screen (screenPosition.x) times the width of the screen,
        // plus however much the healthbar needs to be moved to be directly above the ship.
        // pos.y is the inverse of the ship position.y on screen added to the length of the screen,
        // plus the distance moved
        // This is very important, it makes the healthbar stay above our ship
        pos = new Vector2((screenPosition.x * screenWidth) + posDisp.x, ((1 - screenPosition.y) * screenHeight) + posDisp.y);

        // Here we start to place things on screen, remember we need to close every GUI.BeginGroup();
        //  with a GUI.EndGroup();
        GUI.BeginGroup(new Rect(pos.x, pos.y, size.x, size.y));

        // just an empty box
        GUI.Box(new Rect(0, 0, size.x, size.y), progressBarEmpty);

        // This is the important bit, it's another group inside of our main group
        GUI.BeginGroup(new Rect(0, 0, size.x * healthBarDisplay, size.y));

        // Same as above,- smaller full texture box
        GUI.DrawTexture(new Rect(0, 0, size.x, size.y), progressBarFull);

        // Remember, to create the 'clipping' effect we need to close the group
        GUI.EndGroup();

        GUI.EndGroup();
    }
}
