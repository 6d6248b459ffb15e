/*
 * Each frame finds colliders on the "Bullets" layer within Radius that carry PickUpCoin, remembers
 * them, and drops remembered entries that have since been destroyed. Every remembered coin whose
 * Ready flag is set is pulled toward this object at a fixed speed, with its collisions, gravity
 * and tweens turned off.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BuffList))]
public class CoinMagnet : MonoBehaviour {
	public float Radius = 5f;

	private List<GameObject> _collected;

	private void Awake() {
		_collected = new List<GameObject>();
	}

	// Use this for initialization
	void Start () {
		
	}

	private void Update() {
		// The layer index is shifted into a single-bit mask, so only colliders on that layer are
		// found.
		Collider2D[] list = Physics2D.OverlapCircleAll(gameObject.transform.position, Radius, 1 << LayerMask.NameToLayer("Bullets"));
		float angle = 0f;
		foreach (Collider2D item in list) {
			// Contains keeps each coin in the list once even though it is found again on every
			// frame.
			if (item.gameObject.GetComponent<PickUpCoin>() && !_collected.Contains(item.gameObject)) {
				_collected.Add(item.gameObject);
			}
		}

		for (int i = 0; i < _collected.Count; ) {
			// Destroyed Unity objects compare equal to null, so this drops coins already gone from
			// the scene.
			if (_collected[i] == null) {
				_collected.RemoveAt(i);
			}
			else {
				++i;
			}
		}
		_collected.TrimExcess();

		foreach (GameObject item in _collected) {
			// The angle is multiplied by Deg2Rad so Cos and Sin below receive radians.
			angle = GOMacros.getAngleTo(item, gameObject) * Mathf.Deg2Rad;
			CollisionControl2D cc = item.GetComponent<CollisionControl2D>();
			// Coins not yet Ready stay tracked but are left untouched until a later frame.
			if (item.GetComponent<PickUpCoin>().Ready) {
				item.GetComponent<SpriteRenderer>().sortingLayerName = "Animations";
				cc.CollisionMask = 0;
				cc.setUseGravity(false);
				// Speed is always 12: a coin straight to the left gets velocity (-12, 0).
				cc.setVelocityX(Mathf.Cos(angle) * 12f);
				cc.setVelocityY(Mathf.Sin(angle) * 12f);
				LeanTween.cancel(item.gameObject);
			}
		}
	}
}
