using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A fire patch dropped by a bouncing Goblyn bullet. It burns for Source.FlameDuration seconds,
/// hurts each enemy it touches once for Source.FlameDamage, and puffs out when destroyed. Flames
/// of one bounce share an Id.
/// </summary>
public class FlamePassive : MonoBehaviour {

	public GoblynShoot Source;
	public float Id;
	public float Age;
	private float _timeout = 1.5f;

	private List<GameObject> _targets;

	void Start () {
		// Age is real time at Start and decides which of two touching flames survives.
		Age = Time.realtimeSinceStartup;
		_targets = new List<GameObject>();

		_timeout = Source.FlameDuration;
	}

	void Update () {
		_timeout -= Time.deltaTime;
		if (_timeout <= 0f) {
			Destroy(gameObject);
		}
	}

	void OnDestroy () {
		if (Source != null) {
			Source.explodeParticle(gameObject, 0.25f);
		}
	}

	void OnTriggerEnter2D (Collider2D other) {
		BoxCollider2D box = other as BoxCollider2D;
		if (box == null || Source == null) {
			return;
		}

		FlamePassive otherFlame = box.GetComponent<FlamePassive>();
		Entity targetScript = box.gameObject.GetComponent<Entity>();
		Bullet targetBullet = box.gameObject.GetComponent<Bullet>();

		// Of two flames from different bounces, the older one goes out.
		if (otherFlame != null && otherFlame.Id != Id && otherFlame.Age < Age) {
			Destroy(box.gameObject);
		}

		if (box.gameObject.tag == "Enemy" && !_targets.Contains(box.gameObject)) {
			_targets.Add(box.gameObject);
			if (targetScript != null) {
				targetScript.TakeDamage(Source.FlameDamage, ShootBase.CreateDummy(Source.gameObject), Source.gameObject);
				Source.explodeParticle(gameObject, 1f);
			}
		}

		// Flames burn up enemy bullets when the weapon intercepts.
		if (Source.BulletIntercept && targetBullet != null && targetBullet.Source != null && targetBullet.Source.tag == "Enemy") {
			Destroy(box.gameObject);
		}
	}
}
