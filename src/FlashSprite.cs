using UnityEngine;

/// <summary>
/// Visibility toggles after counted frames rather than elapsed time, so the flash rate depends on
/// frame rate.
/// </summary>
public class FlashSprite : MonoBehaviour {
    public int FrameActive = 6;
    public int FrameInvis = 6;

    //State'ish information
    public float Duration = -1f;
    float curTime;
    bool isVisible;
    int curFrame;

    // Use this for initialization
    void Start () {
        isVisible = true;
    }

    // Set Duration
    public void SetDuration(float f) {
        curTime = 0.0f;
        Duration = f;
    }
	
	// Update is called once per frame
	void Update () {
        // Flash Frames
        curFrame++;

        if (isVisible) {
            if (curFrame == FrameActive) {
                curFrame = 0;
                isVisible = false;
                GOMacros.SetVisible(gameObject, isVisible);
            }
        }
        else {
            if (curFrame == FrameInvis) {
                curFrame = 0;
                isVisible = true;
                GOMacros.SetVisible(gameObject, isVisible);
            }
        }

        // Do we destroy this once we're done?
        if (Duration > -1f) {
            // The default Duration of -1 flashes forever. When a duration ends, the sprite is
            // forced visible so it is never left hidden.
            curTime += Time.deltaTime;
            if (curTime >= Duration) {
                GOMacros.SetVisible(gameObject, true);
                Destroy (this);
            }
        }
    }
}
