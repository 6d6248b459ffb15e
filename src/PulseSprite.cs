/*
 * Makes the object pulse in scale by counting frames. After FrameActive frames it tweens to
 * ScaleGrow over FrameDeactive frames at 0.016 s each, e.g. 24 × 0.016 = 0.384 s, then tweens back
 * the same way.
 */
using UnityEngine;

public class PulseSprite : MonoBehaviour {
	public int FrameActive = 15;
	public int FrameDeactive = 24;
	public float Duration = -1;
	private float curTime;
	public Vector3 ScaleBase = new Vector3(1f, 1f, 1f);
	public Vector3 ScaleGrow = new Vector3(1.25f, 1.25f, 1.25f);
	private bool isGrow;
	private int curFrame;
	// Use this for initialization
	
	void Start () {
		isGrow = true;
	}
	
	// Update is called once per frame
	void Update () {
		curFrame++;
		if (isGrow)
		{
			if (curFrame == FrameActive)
			{
				curFrame = 0;
				isGrow = false;
				LeanTween.scale(gameObject, ScaleGrow, FrameDeactive * 0.016f);
			}			
		}
		else
		{
			if (curFrame == FrameDeactive)
			{
				curFrame = 0;
				isGrow = true;
				LeanTween.scale(gameObject, ScaleBase, FrameActive * 0.016f);
			}	
		}
		// A Duration of -1 pulses forever; otherwise, once it elapses, the tween stops, the base
		// scale returns and the component removes itself.
		if (Duration > -1)
		{
			curTime += Time.deltaTime;
			if (curTime >= Duration)
			{
				LeanTween.cancel(gameObject);
				GOMacros.SetScale(gameObject, ScaleBase.x, ScaleBase.y, ScaleBase.z);
				Destroy(this);
			}
		}
	}

	public void SetDuration(float f) {
		curTime = 0f;
		Duration = f;
	}
}
