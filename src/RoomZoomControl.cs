/*
 * Changes the main camera's zoom and offset while a player is inside this object's area. A
 * coroutine checks every 0.25 s while the renderer is visible. It uses a box of 0.6 times the
 * local scale if there is a SpriteRenderer, otherwise the BoxCollider2D size. Enter and exit each
 * clear the other's flag, so they alternate and repeated detections don't restart a move. Each
 * move eases the orthographic size over _zoomTime while SmoothDamp drifts the CameraTarget offset,
 * then sets the offset exactly.
 */
using UnityEngine;
using System.Collections;

public class RoomZoomControl : MonoBehaviour {
	public float EnterZoom = 8f;
	public float ExitZoom = 8f;
	private float _zoomTime = 1f;
	private GameObject _camera;
	public Vector3 EnterOffset;
	public Vector3 ExitOffset;

	private bool _didEnter;
	private bool _didExit;
	private bool _hasPlayer;

	private bool _willUpdate;
	private float _currentTime;
	private float _prevZoom;
	private Vector3 _prevOffset;
	private float _targetZoom;

	private float _offsetInterpX;
	private float _offsetInterpY;

	private CameraTarget _camTarget;
	private Camera _camComponent;


	private float _newOffX;
	private float _newOffY;


	void Awake() {
		
	}

	
	void Start () {
		_didEnter = false;
		_didExit = false;
		_hasPlayer = false;

		_camera = GameObject.Find ("Main Camera");
		_camComponent = _camera.GetComponent<Camera> ();
		StartCoroutine(searchLoop());
	}

	private IEnumerator searchLoop() {
		while(gameObject != null) {
			if (gameObject.GetComponent<Renderer> ().isVisible) {
				searchPlayer();
			}
			yield return new WaitForSeconds(0.25f);
		}
	}	

	private void searchPlayer() {
		float w, h;
		Vector2 boundSize;
		if (gameObject.GetComponent<SpriteRenderer> () != null) {
			w = 0.6f; h = 0.6f;
			boundSize = new Vector2 (gameObject.transform.localScale.x * w, gameObject.transform.localScale.y*h);
		} else {
			boundSize = gameObject.GetComponent<BoxCollider2D> ().size;
		}

		Vector2 halfBound = boundSize / 2f;

		Collider2D colliding = Physics2D.OverlapArea (new Vector2 (gameObject.transform.position.x - halfBound.x,
			gameObject.transform.position.y - halfBound.y),

			new Vector2 (gameObject.transform.position.x + halfBound.x,
				gameObject.transform.position.y + halfBound.y),

			1 << LayerMask.NameToLayer ("Players"));

		if (!_hasPlayer && colliding != null) {
			doEnter ();
			_hasPlayer = true;
		} else if (_hasPlayer && colliding == null) {
			doExit ();
			_hasPlayer = false;
		}		
	}

	private void doEnter() {
		if (!_didEnter) {
			_willUpdate = true;
			_currentTime = 0f;
			_targetZoom = EnterZoom;
			_prevZoom = _camComponent.orthographicSize;
			// Clearing _didExit lets the next exit start its own transition.
			_didExit = false;

			_camTarget = _camera.GetComponent<CameraTarget>();
			// The offset animation starts from the camera target's current offset, not from this
			// object's last value.
			_prevOffset = _camTarget.TargetOffset;
			_newOffX = EnterOffset.x;
			_newOffY = EnterOffset.y;
		}
		_didEnter = true;
	}

	private void doExit() {
		if (!_didExit) {
			_willUpdate = true;
			_currentTime = 0f;
			_targetZoom = ExitZoom;
			_prevZoom = _camComponent.orthographicSize;
			_didEnter = false;

			_camTarget = _camera.GetComponent<CameraTarget>();
			_prevOffset = _camTarget.TargetOffset;
			_newOffX = ExitOffset.x;
			_newOffY = ExitOffset.y;
		}
		_didExit = true;

	}

	private void Update()
	{
		// Ease-in-out over _zoomTime: from 8 to 12, size is 8.5 at 0.25 s, 10 at 0.5 s and 12 at 1
		// s.
		if(_willUpdate && _currentTime <= _zoomTime) {
			_currentTime += Time.deltaTime;
			float t = _currentTime;
			float d = _zoomTime;
			float s = _targetZoom - _prevZoom;
			float b = _prevZoom;
			float zoom = 0;

			// Scaling by half the duration puts the first half in t below 1, which accelerates,
			// and the second half in t from 1 to 2, which decelerates.
			t /= d / 2;
			if (t < 1) {
				zoom = s / 2 * t * t + b;
			} else {
				t--;
				zoom = -s / 2 * (t * (t - 2) - 1) + b;
			}

			_camComponent.orthographicSize = zoom;
		} else {
			// Ending the zoom also drops the camera target, after placing the offset at its
			// configured value.
			if (_camTarget != null) {
				_prevOffset.x = _newOffX;
				_prevOffset.y = _newOffY;
				_camTarget.TargetOffset = _prevOffset;
			}
			_offsetInterpX = 0f;
			_offsetInterpY = 0f;
			// Dropping the target stops the SmoothDamp block below until the next enter or exit
			// reacquires it.
			_camTarget = null;
			_willUpdate = false;
		}

		if (_camTarget != null) {
			// Both axes use _zoomTime as smooth time and keep their own velocity, which is reset
			// to 0 when a transition ends.
			_prevOffset.x = Mathf.SmoothDamp (_prevOffset.x, _newOffX, ref _offsetInterpX, _zoomTime);
			_prevOffset.y = Mathf.SmoothDamp (_prevOffset.y, _newOffY, ref _offsetInterpY, _zoomTime);
			_camTarget.TargetOffset = _prevOffset;
		}
	}
}
