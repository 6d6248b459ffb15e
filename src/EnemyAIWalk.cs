/*
 * Drives a walking or flying enemy that patrols at DefaultWalk speed and stops to idle while a
 * target is in range. It turns at ledges and walls, and when flying at 15 units either side of its
 * start position. Every turn goes through reverseWalk. _resetTime is a shared cooldown that blocks
 * turns and range reactions until Update counts it back down to zero.
 */
using UnityEngine;

public class EnemyAIWalk : EnemyAIBase {
	private float _resetTime;
	private bool _hasTarget;
	private GameObject _lastTarget;
	
	void Awake() {
		base.Awake();
	}
	
	void Start () {
		base.Start();
		_control2D.setUseGravity(true);
		_walkSpeed = DefaultWalk;
		_control2D.setVelocityX(_walkSpeed);
		
		if(gameObject.GetComponent<Entity>()) {
			gameObject.GetComponent<Entity>().EntityOnHealthDamage += new Entity.EntityDamageEvent (EntityOnHealthDamage);
			gameObject.GetComponent<Entity>().EntityOnShieldDamage += new Entity.EntityDamageEvent (EntityOnShieldDamage);
		}
		
		_control2D.CCLeftEdgeCheck += new CollisionControl2D.CollisionEvent(CCLeftEdgeCheck);
		_control2D.CCRightEdgeCheck += new CollisionControl2D.CollisionEvent(CCRightEdgeCheck);
		_control2D.CCLeftWallCheck += new CollisionControl2D.CollisionEvent(CCLeftWallCheck);
		_control2D.CCRightWallCheck += new CollisionControl2D.CollisionEvent(CCRightWallCheck);
	}
	
	void Update() {
		// Counts the cooldown down and clamps it at zero, because every check elsewhere compares
		// it exactly with 0.
		_resetTime = Mathf.Max(0, _resetTime - Time.deltaTime);
		
		if(IsFlying) {
			// Turns only while still heading outward, so a walker past the limit that is already
			// coming back is left alone.
			if(gameObject.transform.position.x <= (_startPosition.x - 15.0f) && _walkSpeed < 0.0f) {
				reverseWalk();
			}
			if(gameObject.transform.position.x >= (_startPosition.x + 15.0f) && _walkSpeed > 0.0f) {
				reverseWalk();
			}
		}
	}
	
	protected override void resetInRange() {
		// Sets a 0.1 s cooldown and keeps the target in _lastTarget, which the damage handlers use
		// later to choose a facing.
		if(_resetTime == 0 && _walkSpeed != 0 && !_isFiring) {
			_resetTime = 0.1f;
			GOMacros.drawRayTo(gameObject, _currentTarget, Color.blue);
			_walkSpeed = 0.0f;
			_control2D.setVelocityX(_walkSpeed);
			playAnimation("Idle");
			flipSprite();
			_hasTarget = true;
			_lastTarget = _currentTarget;
		}
	}
	
	protected override void resetOutRange() {
		if(_resetTime == 0 && !_isFiring) {
			_resetTime = 1.0f;
			GOMacros.drawRayTo(gameObject, _currentTarget, Color.red);
			// Speed takes the negated sign of the cosine of the angle to the target; with
			// DefaultWalk 2 and an angle of 30 degrees the cosine is positive, so speed becomes
			// -2.
			_walkSpeed = Mathf.Abs(DefaultWalk) * -1 * Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _currentTarget) * Mathf.Deg2Rad));
			_control2D.setVelocityX(_walkSpeed);
			flipSprite();
			playAnimation("Walk");
			_currentTarget = null;
		}
	}
	
	private void reverseWalk() {
		if(_isFiring || _resetTime > 0) {
			return;
		}
		
		_resetTime = 0.5f;
		// A stopped walker restarts at DefaultWalk before the negation, so from idle it always
		// sets out at -DefaultWalk.
		if(_walkSpeed == 0 ) {
			_walkSpeed = DefaultWalk;
		}
		_walkSpeed *= -1;
		_control2D.setVelocityX(_walkSpeed);
		flipSprite();
		playAnimation("Walk");
	}
	
	private void CCRightEdgeCheck(GameObject wall) {
		if(_walkSpeed > 0 && _resetTime == 0) {
			reverseWalk();
		}
	}
	
	private void CCLeftEdgeCheck(GameObject wall) {
		if(_walkSpeed < 0 && _resetTime == 0) {
			reverseWalk();
		}
	}
	
	private void CCRightWallCheck(GameObject wall) {
		if(_walkSpeed > 0) {
			reverseWalk();
		}
	}
	
	private void CCLeftWallCheck(GameObject wall) {
		if(_walkSpeed < 0) {
			reverseWalk();
		}
	}
	
	protected void EntityOnHealthDamage(Bullet bullet) {
		playAnimation("Hit");
		if(_lastTarget == null) return;
		
		// Mathf.Sign returns 1 for zero, so an idle walker counts as heading positive; it turns if
		// that differs from the side the last target is on.
		float dSign = Mathf.Sign(_walkSpeed);
		float aSign = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		if(dSign != aSign) {
			reverseWalk();
		}
	}
	
	protected void EntityOnShieldDamage(Bullet bullet) {
		if(_lastTarget == null) return;
		float dSign = Mathf.Sign(_walkSpeed);
		float aSign = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		if(dSign != aSign) {
			reverseWalk();
		}
	}
}
