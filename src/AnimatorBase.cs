using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a unit's animation states by name on the Animator in its children and remembers the
/// current one. Shoot and ShootWall play once: after ShootTime the rig goes back to the state it
/// had before.
/// </summary>
public class AnimatorBase : MonoBehaviour {

	/// <summary>
	/// The part that turns and scales for jumps and spawns; the HeadRotation child when not set.
	/// </summary>
	public GameObject PivotObject;
	public SpriteRenderer SprRenderer;
	public float ShootTime = 0.33f;

	private Animator _animator;
	private string _state = "";
	private string _beforeShoot = "";
	private float _shootLeft;
	private bool _running = true;
	private Color _baseColor;
	private Coroutine _flash;

	protected virtual void Awake () {
		if (SprRenderer == null) SprRenderer = GetComponentInChildren<SpriteRenderer>();
		if (PivotObject == null) {
			Transform pivot = transform.Find("HeadRotation");
			PivotObject = pivot != null ? pivot.gameObject : gameObject;
		}
	}

	void Update () {
		if (_running && _shootLeft > 0) {
			_shootLeft -= Time.deltaTime;
			if (_shootLeft <= 0) {
				Play(_beforeShoot != "" ? _beforeShoot : "Idle");
			}
		}
	}

	public virtual void Play (string state) {
		if (state == "Shoot" || state == "ShootWall") {
			if (_shootLeft <= 0) _beforeShoot = _state;
			_shootLeft = ShootTime;
		}
		else {
			_shootLeft = 0;
		}
		_state = state;
		if (animator() != null) _animator.Play(state);
	}

	public bool IsCurrentStateName (string name) {
		return _state == name;
	}

	/// <summary>
	/// Resume(false) holds the animation where it is, Resume(true) lets it run on.
	/// </summary>
	public void Resume (bool run) {
		_running = run;
		if (animator() != null) _animator.speed = run ? 1f : 0f;
	}

	/// <summary>
	/// Tints the sprite with color, fading back to its own colour over time seconds. A new flash
	/// restarts from full tint.
	/// </summary>
	public void HitFlash (Color color, float time) {
		if (SprRenderer == null) return;
		if (_flash != null) {
			StopCoroutine(_flash);
		}
		else {
			_baseColor = SprRenderer.color;
		}
		_flash = StartCoroutine(flash(color, time));
	}

	private IEnumerator flash (Color color, float time) {
		for (float t = 0; t < time; t += Time.deltaTime) {
			SprRenderer.color = Color.Lerp(color, _baseColor, t / time);
			yield return null;
		}
		SprRenderer.color = _baseColor;
		_flash = null;
	}

	private Animator animator () {
		if (_animator == null) _animator = GetComponentInChildren<Animator>();
		return _animator;
	}
}
