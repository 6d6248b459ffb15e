/*
 * Drives an orthographic 2D camera that follows a target, or an arrow-key point when there is
 * none, with shake, eased zoom and a red hit flash layered on top. Update caches the target's
 * components, applies random shake and advances the zoom easing. FixedUpdate moves the camera
 * toward the target each physics step and publishes that step's movement as ParallaxX and
 * ParallaxY. While a zoom runs, following uses a fixed fraction per step without the walk-speed
 * lead.
 */
using UnityEngine;
using Rewired;

public class CameraTarget : MonoBehaviour {
    public GameObject TargetObject;
    public Vector3 TargetOffset;
    Rigidbody2D _rigidBody;
    CharControl _charControl;
    CollisionControl2D _collision2D;
    public float ParallaxX = 0f;
    public float ParallaxY = 0f;
    public float OrthographicSize = 8;
    public float XInterp = 0.75f;
    public float YInterp = 5;
	public float VelFactor = -1;

    Camera _camera;

    Vector3 _currentPos;
    Vector3 _prevPos;
    Vector3 _manualPos;

    Vector2 _shake;
    Vector2 _randShake;
    float _shakeDuration;
    float _shakeTime;

    bool _isZooming;
    float _prevZoom;
    float _currentZoom;
    float _targetZoom;
    float _zoomDuration;
    float _zoomTime;

	float _tempTargetOffsetY = 0f;

    GameObject _hitFlash;


    void Awake() {
        _currentPos = this.gameObject.transform.position;
        _prevPos = this.gameObject.transform.position;
        _manualPos = this.gameObject.transform.position;
        LeanTween.init(4096);

        _shake.x = 0.1f;
        _shake.y = 0.1f;
        _shakeTime = 0f;
        _shakeDuration = 0f;

        ParallaxX = 0f;
        ParallaxY = 0f;
    }

    // Use this for initialization
    void Start () {
        _camera = this.gameObject.GetComponent<Camera>();
        ShakeCamera(0.3f, 0.3f, 0.5f);
        this.gameObject.GetComponent<Camera>().orthographicSize = OrthographicSize;
        // Zooming to the size just set keeps the size but runs the zoom timer for one second, so
        // following uses the slower fixed step meanwhile.
        ZoomCamera(OrthographicSize, 1);

        // hit flash effect
        _hitFlash = GameObject.Find("CanvasUI")?.transform.Find("HitFlash").gameObject;
    }

    public void ShakeCamera(float x, float y, float time) {
        _shake.x = x;
        _shake.y = y;
        _shakeTime = 0f;
        _shakeDuration = time;
    }

    public void ZoomCamera(float x, float time, GameObject newTarget = null) {
        _prevZoom = _camera.orthographicSize;
        _targetZoom = x;
        _zoomTime = 0f;
        _zoomDuration = time;

        // Swapping targets clears the cached components so Update fetches them from the new object
        // next frame.
        if(newTarget != null) {
            TargetObject = newTarget;
            _rigidBody = null;
            _charControl = null;
            _collision2D = null;
        }
    }

	// Update is called once per frame
	void Update () {
        if (this.TargetObject != null) {
            if(this._rigidBody == null) {
                this._rigidBody = TargetObject.GetComponent<Rigidbody2D>();
            }
            if(this._charControl == null) {
                this._charControl = TargetObject.GetComponent<CharControl>();
            }
            if(this._collision2D == null) {
                this._collision2D = TargetObject.GetComponent<CollisionControl2D>();
            }
        }

        if(_shakeTime < _shakeDuration) {
            _shakeTime += Time.deltaTime;
            _randShake.x = UnityEngine.Random.Range( -_shake.x, _shake.x );
            _randShake.y = UnityEngine.Random.Range( -_shake.y, _shake.y );
            this.gameObject.transform.Translate(_randShake.x, _randShake.y, 0f);
        }

        if(_zoomTime < _zoomDuration) {
			_zoomTime += Time.deltaTime;

			float t = _zoomTime;
			float b = _zoomDuration;
			float c = _targetZoom - _prevZoom;
			float d = _prevZoom;

		    float val = 0f;

			// Quadratic ease-in-out from _prevZoom to _targetZoom. Example from 8 to 10 over 1 s:
			// at 0.25 s t is 0.5 giving 8.25; at 0.75 s t becomes 1.5 then 0.5 giving 9.75; at 1 s
			// it gives 10.
			t/=b/2f;

			if(t < 1f) {
			 	val = c/2f*t*t+d;
			} else {
		    	t--;
				val = -c/2f * (t*(t-2f) - 1f) + d;
			}
			_camera.orthographicSize = val;
        }
    }

    void FixedUpdate() {
        if (this.TargetObject != null) {

            Vector3 newPos;

            if(_rigidBody != null) {
                // Gap between the camera's last settled position and the target plus TargetOffset,
                // using the Rigidbody2D position when present; moving by its negative would land
                // on the target.
                newPos = _prevPos - (Vector3)_rigidBody.position - TargetOffset;
            }else{
                newPos = _prevPos - TargetObject.transform.position - TargetOffset;
            }

            if(_zoomTime >= _zoomDuration) {
                newPos += playerOffset();

                // Closes only a fraction of the gap each step: with a 0.02 s fixed step, XInterp
                // 0.75 closes 1.5 percent of the x gap and YInterp 5 closes 10 percent of y.
                newPos.x *= XInterp * Time.fixedDeltaTime;
                newPos.y *= YInterp * Time.fixedDeltaTime;
            }else{
                newPos.x *= 0.1f;
                newPos.y *= 0.1f;
            }

            this.gameObject.transform.Translate(-newPos.x, -newPos.y, 0f);

            _prevPos = this.gameObject.transform.position;

            // Parallax receives the negative of this step's camera movement.
            ParallaxX = newPos.x;
            ParallaxY = newPos.y;

        }else{
            // With no target, held arrow keys move a manual point 0.33 units per physics step, and
            // the camera eases toward it by the fixed step fraction.
            if (Input.GetKey(KeyCode.LeftArrow)) {
                _manualPos.x -= 0.33f;
            }
            if (Input.GetKey(KeyCode.RightArrow)) {
                _manualPos.x += 0.33f;
            }
            if (Input.GetKey(KeyCode.DownArrow)) {
                _manualPos.y -= 0.33f;
            }
            if (Input.GetKey(KeyCode.UpArrow)) {
                _manualPos.y += 0.33f;
            }

            Vector3 newManualPos = _prevPos - _manualPos;

			newManualPos *= Time.fixedDeltaTime;

            this.gameObject.transform.Translate(-newManualPos.x, -newManualPos.y, 0f);
            _prevPos = this.gameObject.transform.position;

            ParallaxX = newManualPos.x;
            ParallaxY = newManualPos.y;
        }
    }

    Vector3 playerOffset() {
        Vector3 offset = Vector3.zero;

        if(_charControl != null) {
            // Shifts the x aim point by minus walk speed times VelFactor; with the default -1 the
            // aim moves by the walk speed itself.
            offset.x = _charControl.getWalkSpeed()*VelFactor;
            
            return offset;
        }else{
            return Vector3.zero;
        }
    }

    public void ResetCamera(Vector3 newPos) {
        // Re-eases the zoom to OrthographicSize over 0.8 seconds, also slowing following for that
        // time.
        ZoomCamera(OrthographicSize, 0.8f);
    }

    public void FlashRed() {

        // Skipped when no HitFlash was found in Start; otherwise shows the image, fades alpha to 0
        // over one second, then hides it.
        if(_hitFlash != null) {
            _hitFlash.GetComponent<UnityEngine.UI.Image>().enabled = true;
            GOMacros.SetColor(_hitFlash, 256, 256, 256, 96);
            LeanTween.alpha(_hitFlash.GetComponent<RectTransform>(), 0f, 1f)
            .setOnComplete(() => 
                {
                    _hitFlash.GetComponent<UnityEngine.UI.Image>().enabled = false;
                }
                );
        }
    }
}
