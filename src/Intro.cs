/*
 * Plays a timed intro by fading text panels in and out based on seconds since the level loaded.
 * Update walks a fixed timeline, swapping the text and nudging the material alpha up or down each
 * frame. It moves to the title scene on a key, a click, or after 34 seconds.
 */
using UnityEngine;

[System.Serializable]
public class Intro : MonoBehaviour {
    
    // Use this for initialization
    public virtual void Start () {
        guiText.text = "Let me tell you a little story about the Formida Trade Company.\nThose greedy little cretins stabbed me in the back.\n\nI'd just set up a little Floratite mining rig on one of the outer planets\nin the Atlas sector, and after my first jaunt to the nearest\ntrade post, I came back to find some Formida pigs running my rig.";

        // The text starts white and fully transparent so the first panel can fade in.
        guiText.material.color = Color.white;
        Color color = guiText.material.color;
        color.a = 0;
        guiText.material.color = color;
    }
    
    // Update is called once per frame
    public virtual void Update () {
        // Alpha changes by 0.01 per frame, not per second, so fade speed depends on frame rate. At
        // 60 fps, four seconds adds 2.4, and the alpha is not capped here.
        if(Time.timeSinceLevelLoad < 4) {
            Color color = guiText.material.color;
            color.a += 0.01f;
            guiText.material.color = color;
        } else if(Time.timeSinceLevelLoad > 10 && Time.timeSinceLevelLoad < 14) {
            Color color = guiText.material.color;
            color.a -= 0.01f;
            guiText.material.color = color;
        }
        
        else if(Time.timeSinceLevelLoad > 14 && Time.timeSinceLevelLoad < 17) {
            guiText.text = "Finders keepers, my ass.";
            Color color = guiText.material.color;
            color.a += 0.01f;
            guiText.material.color = color;
        } else if(Time.timeSinceLevelLoad > 17 && Time.timeSinceLevelLoad < 20) {
            Color color = guiText.material.color;
            color.a -= 0.01f;
            guiText.material.color = color;
        }
        
        else if(Time.timeSinceLevelLoad > 20 && Time.timeSinceLevelLoad < 24) {
            guiText.text = "I'll spare you the details.  All you need to know is I stole\nFormida's baby: a sweet little number that has a cutting-edge Floratite\nforge that can build point-defense drones in a matter of seconds.\nShe's even got some kick under the hood to boot.\n\nNow they want it back.  They'll have to catch me first.";
            Color color = guiText.material.color;
            color.a += 0.01f;
            guiText.material.color = color;
        } else if(Time.timeSinceLevelLoad > 30 && Time.timeSinceLevelLoad < 34) {
            Color color = guiText.material.color;
            color.a -= 0.01f;
            guiText.material.color = color;
        }
        
        // Escape, Space or a left click skips the rest of the intro.
        if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0) || Time.timeSinceLevelLoad > 34) Application.LoadLevel("Title");
    }

    public virtual void OnGUI() {

    }
}
