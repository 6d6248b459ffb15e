using UnityEngine;

/// <summary>
/// A skeletal animation built from the DragonBones export at DragonBonesPath, drawn at OffsetPos
/// and Scale. The armature is art the engine draws; this keeps which animation plays, whether it
/// loops, and the tint of a running hit flash.
/// </summary>
public class DragonBonesSprite : MonoBehaviour {

	public string DragonBonesPath;
	public Vector3 OffsetPos;
	public Vector3 Scale = Vector3.one;

	public string CurrentAnimation { get; private set; }
	public bool IsLooping { get; private set; }
	public Color Tint { get; private set; } = Color.white;

	private Color _flashColor;
	private float _flashTime;
	private float _flashLeft;

	void Start () {
		if (!string.IsNullOrEmpty(DragonBonesPath)) {
			DragonBonesFactory.Instance.AddArmature(DragonBonesPath);
		}
	}

	void Update () {
		if (_flashLeft > 0) {
			_flashLeft -= Time.deltaTime;
			Tint = _flashLeft > 0 ? Color.Lerp(Color.white, _flashColor, _flashLeft / _flashTime) : Color.white;
		}
	}

	/// <summary>
	/// Plays the named animation once.
	/// </summary>
	public void PlayAnimation (string name) {
		CurrentAnimation = name;
		IsLooping = false;
	}

	public void PlayAnimationLoop (string name) {
		CurrentAnimation = name;
		IsLooping = true;
	}

	public void StopAnimation () {
		CurrentAnimation = null;
		IsLooping = false;
	}

	/// <summary>
	/// Tints the armature with color, fading back to white over time seconds.
	/// </summary>
	public void HitFlash (Color color, float time) {
		_flashColor = color;
		_flashTime = time;
		_flashLeft = time;
		Tint = color;
	}
}
