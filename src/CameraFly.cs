/*
 * Runs the in-game camera and pause menu. Each frame, while a ship is assigned, the camera either
 * sits at a z offset behind the ship or drifts toward a far overview point when paused. The scroll
 * wheel changes that offset within fixed limits. While paused, OnGUI draws a two-step Quit button
 * and a music mute toggle, sized from a 1280x720 layout and rescaled when the window size changes.
 * PlayerDeath is a coroutine that returns to the title scene after a blast.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CameraFly : MonoBehaviour {

    public float home; //shows default zoom level
    public GameObject playership;
    public GameObject musicPlayer;
    public ShipControl shipScript;
    public bool follow;

    /// <summary>
    /// The offset is negative along z, so -70 is the closest zoom and -360 the farthest.
    /// </summary>
    private float minDistance = -70; //min zoom
    private float maxDistance = -360; //max zoom
    public AudioClip explodeBig;

    private int INITtopRightX = 20;
    private int INITButtonHeight = 35;
    private int INITButtonWidth = 120;

    private int topRightX;
    private int ButtonHeight;
    private int ButtonWidth;

    private GUIStyle style;

    private bool sureQuitQustion;

    private int defWidth = 1600;
    private int defHeight = 900;
    
    private int lastHeight;
    private int lastWidth;

    // Use this for initialization
    public virtual void Start () {
        // Starting from 1600x900 means the first CheckScreenSizeChange on any other resolution
        // recomputes the button sizes.
        lastHeight = defHeight; //default height
        lastWidth = defWidth; //default width

        topRightX = INITtopRightX;
        ButtonHeight = INITButtonHeight;
        ButtonWidth = INITButtonWidth;

        home = -250;
        minDistance = -70;
        maxDistance = -360;

        style = new GUIStyle();
        style.fontSize = 16;
        style.normal.textColor = Color.white;
        UpdateScreenSize();
    }
    
    // Update is called once per frame
    public virtual void Update () {
    

        if(playership != null) { //if there is a camera followed player

            // Each scroll step moves the offset by 8 and then clamps it. For example, -250
            // scrolled out gives -258, and -356 gives -364, which is clamped to -360.
            if(Input.GetAxis("Mouse ScrollWheel") < 0 && home > maxDistance) {
                home -= 8;
                if(home < maxDistance) home = maxDistance;
            } else if(Input.GetAxis("Mouse ScrollWheel") > 0 && home < minDistance) {
                home += 8;
                if(home > minDistance) home = minDistance;
            }

            // While paused, the camera moves at most 100 units per frame toward (0,0,-3000);
            // otherwise it snaps to the ship plus the zoom offset.
            if(shipScript.paused)
                Camera.main.transform.position = Vector3.MoveTowards(Camera.main.transform.position,new Vector3(0,0,-3000),100);
            else Camera.main.transform.position = playership.transform.position + Vector3.forward * home;//detaches camera from player
        }

        // Escape clears a pending confirmation, so the next paused frame shows Quit again.
        if(Input.GetKeyDown(KeyCode.Escape)) sureQuitQustion = false;

    }
    
    public virtual void UpdateScreenSize() {
    
        //screen changed ratio
        topRightX = scrX(INITtopRightX);
        ButtonHeight = scrY(INITButtonHeight);
        ButtonWidth = scrX(INITButtonWidth);
    }
    
    public virtual void CheckScreenSizeChange() {
    
        //this is done for a runtime window (re-)size.
        if(lastHeight != Screen.height || lastWidth != Screen.width) { //detects window size change
            UpdateScreenSize();
            // lastWidth and lastHeight are updated only after this, so the log shows the previous
            // size.
            Debug.Log("Screen Size Changed: " + lastWidth + "x" + lastHeight);
            
        }
        
        //update of window size
        lastHeight = Screen.height;
        lastWidth = Screen.width;
    }

    public virtual int scrX(float x) {

        // Scales a 1280-wide layout value to the real width, e.g. 120 on a 1920-pixel screen gives
        // 180.
        return (int)((x / 1280f) * Screen.width);
    }

    public virtual int scrY(float y) {

        return (int)((y / 720f) * Screen.height);
    }

    public virtual void OnGUI() {

        //while paused
        if(shipScript.paused) {
            CheckScreenSizeChange();

            // Both buttons share one rect: a click on Quit sets the flag, and the next OnGUI draws
            // the confirmation in its place.
            if(!sureQuitQustion && GUI.Button(new Rect(topRightX,scrY(15),ButtonWidth,ButtonHeight),"Quit"))
                sureQuitQustion = true;

            if(sureQuitQustion && GUI.Button(new Rect(topRightX,scrY(15),ButtonWidth,ButtonHeight),"Are You Sure?")) {
                // Time.timeScale is global and carries into the loaded scene, so it is reset to 1
                // first.
                Time.timeScale = 1;
                Application.LoadLevel("Title");
            }

            // The toggle sits to the right of Quit with a scrX(15) gap. Its label and action
            // follow the current mute state.
            if(!musicPlayer.audio.mute) {
                if(GUI.Button(new Rect(topRightX + ButtonWidth + scrX(15),scrY(15),ButtonWidth,ButtonHeight),"Mute Muisc"))
                    musicPlayer.audio.mute = true;
            }
            else if(GUI.Button(new Rect(topRightX + ButtonWidth + scrX(15),scrY(15),ButtonWidth,ButtonHeight),"Unmute Muisc"))
                musicPlayer.audio.mute = false;
        }
    }

    public virtual IEnumerator PlayerDeath() {
        audio.PlayOneShot(explodeBig);
        // WaitForSeconds counts scaled time, so this waits 3 seconds at the current timeScale.
        yield return new WaitForSeconds(3);
        Time.timeScale = 1;
        Application.LoadLevel("Title");
    }
}
