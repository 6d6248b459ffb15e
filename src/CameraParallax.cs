using UnityEngine;

/// <summary>
/// Slides the object sideways with the camera: XFactor of the camera's x travel since Start is
/// added to the object's own x. 0 keeps it still.
/// </summary>
public class CameraParallax : MonoBehaviour {

	public float XFactor;

	private Transform _camera;
	private Vector3 _origin;
	private float _cameraStartX;

	void Start () {
		_origin = transform.localPosition;
		if (Camera.main != null) {
			_camera = Camera.main.transform;
			_cameraStartX = _camera.position.x;
		}
	}

	void LateUpdate () {
		if (_camera == null || XFactor == 0) return;
		transform.localPosition = _origin + new Vector3((_camera.position.x - _cameraStartX) * XFactor, 0, 0);
	}
}
