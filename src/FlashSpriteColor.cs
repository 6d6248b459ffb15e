/*
 * Cycles an object's sprite color through three phases timed in frames, and can remove itself
 * after a set time. With the defaults each phase lasts 9 frames, so one full cycle takes 27
 * frames.
 */
using UnityEngine;

public class FlashSpriteColor : MonoBehaviour {
    public int FrameActive = 9;
    public int FrameInvis = 9;
    public int FrameNone = 9;

    public Color FrameColorActive = new Color(1.0f, 0.5f, 0.25f);
    public Color FrameColorInvis = new Color(0.5f, 1.0f, 1.0f);
    
    // State'ish information
    public float Duration = -1f;
    float curTime;
    int state;
    int curFrame;

    // Use this for initialization
    void Start () {
        state = 0;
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

        // Frame state machine for sprite color
        if(state == 0) {
            // State 0 waits FrameActive frames and sets the active color. State 1 waits FrameInvis
            // frames and sets the second color. State 2 waits FrameNone frames and restores white.
            // Color channels are converted from 0–1 to 0–255.
            if (curFrame == FrameActive) {
                curFrame = 0;
                state = 1;
                GOMacros.SetColor(gameObject, (int)(255 * FrameColorActive.r), (int)(255 * FrameColorActive.g), (int)(255 * FrameColorActive.b), (int)(255 * FrameColorActive.a));
            }
        }
        else if(state == 1) {
            if(curFrame == FrameInvis) {
                curFrame = 0;
                state = 2;
            GOMacros.SetColor(gameObject, (int)(255 * FrameColorInvis.r), (int)(255 * FrameColorInvis.g), (int)(255 * FrameColorInvis.b), (int)(255 * FrameColorInvis.a));
            }
        }
        else if(state == 2) {
            if(curFrame == FrameNone) {
                curFrame = 0;
                state = 0;
                GOMacros.SetColor(gameObject, 255, 255, 255, 255);
            }
        }

        // Do we destroy this once we're done?
        if (Duration > -1f) {
            // A Duration of -1 means the flashing never stops. Otherwise, after Duration seconds
            // the sprite is made visible, reset to white and this component removed.
            curTime += Time.deltaTime;
            if (curTime >= Duration) {
                GOMacros.SetVisible(gameObject, true);
                GOMacros.SetColor(gameObject, 255, 255, 255, 255);
                Destroy (this);
            }
        }
    }
}
