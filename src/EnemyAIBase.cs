/*
 * Drives a 2D enemy's sensing and flight. Start caches the collision controller and animator, then
 * runs AIUpdate from a coroutine about every 0.16 seconds while the component is enabled. Each
 * tick keeps flyers bobbing between MinHeight and MaxHeight. It then either searches a circle of
 * radius _aiRange for a target or checks whether the held target has left that range. Subclasses
 * react through the virtual resetInRange and resetOutRange hooks and share _walkSpeed, _isFiring
 * and _currentTarget, while Start wires collision, damage and death events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyAIBase : MonoBehaviour
{
	/// <summary>
	/// Radius of the search circle, and also the distance beyond which a held target counts as out
	/// of range.
	/// </summary>
	protected float _aiRange = 3.0f;

	protected CollisionControl2D _control2D;
	/// <summary>
	/// Added to the transform position to get the point used for all range, angle and distance
	/// math.
	/// </summary>
	protected Vector2 _spriteOffset;

	protected GameObject _currentTarget;

	protected AnimatorBase _animatorRig;

	public float DefaultWalk = 5.0f;
	protected Vector3 _startPosition;

	protected float _prevWalkSpeed;
	protected float _walkSpeed;
	protected bool _isFiring;

	public bool IsFlying = false;
	/// <summary>
	/// Entered as offsets from the start height; Start turns both into world heights, so 0 and 10
	/// with a start at y=2 become 2 and 12.
	/// </summary>
	public float MinHeight;
	public float MaxHeight = 10.0f;
	public float DefaultFlight = 3.0f;
	/// <summary>
	/// Signed vertical speed: positive rises, negative sinks.
	/// </summary>
	protected float _flightSpeed;

	protected void Awake()
	{
	}

	protected void Start ()
	{
		_control2D = gameObject.GetComponent<CollisionControl2D>();
		_animatorRig =  gameObject.GetComponentInChildren<AnimatorBase>();

		_currentTarget = null;
		_spriteOffset = TargetFunctions.getSpriteOffset(gameObject);
		_flightSpeed = DefaultFlight;
		_isFiring = false;

		// StartCoroutine runs the routine up to its first yield right away, so one AIUpdate
		// happens here, before _startPosition and the height bounds below are set.
		StartCoroutine(AIUpdateRoutine());

		_startPosition = gameObject.transform.position;

		MinHeight = _startPosition.y + MinHeight;
		MaxHeight = _startPosition.y + MaxHeight;

		if (gameObject.GetComponent<Entity>())
		{
			gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
			gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
		}

		_control2D.CCFloorCheck += CCFloorCheck;
		_control2D.CCCeilingCheck += CCCeilingCheck;
	}

	protected void OnEnable()
	{
		// OnEnable can run before Start has cached _animatorRig; playAnimation skips the animator
		// while it is null.
		playAnimation("Walk");
	}

	private IEnumerator AIUpdateRoutine()
	{
		// The loop lasts as long as the component; disabling it skips the work but keeps the
		// coroutine alive.
		while(true)
		{
			if (this.enabled)
			{
				AIUpdate();
			}

			yield return new WaitForSeconds(0.16f);
		}
	}

	void AIUpdate()
	{
		// Set flight height for flyers
		if (IsFlying && _control2D.UseGravity)
		{
			// Gravity is switched off the first time a flyer's tick finds it on, and the stored
			// _flightSpeed becomes its vertical velocity.
			_control2D.setUseGravity(false);
			_control2D.setVelocityY(_flightSpeed);
		}

		if (IsFlying)
		{
			if (gameObject.transform.position.y <= MinHeight)
			{
				// Reaching a bound reuses the collision handlers with a null wall, which reverse
				// only while still heading toward that bound.
				CCFloorCheck(null);
			}

			if (gameObject.transform.position.y >= MaxHeight)
			{
				CCCeilingCheck(null);
			}
		}

		if (!_currentTarget)
		{
			checkPlayerInRange();
		}
		else
		{
			checkPlayerOutRange();
		}
	}

	protected void checkPlayerInRange()
	{
		float srcX = gameObject.transform.position.x + _spriteOffset.x;
		float srcY = gameObject.transform.position.y + _spriteOffset.y;

		int GroundAndPlayerMask = TargetFunctions.getTargetMask(gameObject);
		float radius = _aiRange;
		// Gathers every collider on the target mask inside the circle around the offset centre.
		Collider2D[] inRangeList = Physics2D.OverlapCircleAll(new Vector2(srcX, srcY), radius, GroundAndPlayerMask);
		DebugExtension.DebugCircle(new Vector3(srcX, srcY, 0.0f), Vector3.forward, Color.green, radius, 0.16f);

		foreach (Collider2D coll in inRangeList)
		{
			// Only box colliders are considered as targets.
			if ((coll as BoxCollider2D) != null)
			{
				Vector2 targetSpriteOffset = TargetFunctions.getSpriteOffset(coll.gameObject);
				float targetX = coll.gameObject.transform.position.x + targetSpriteOffset.x;
				float targetY = coll.gameObject.transform.position.y + targetSpriteOffset.y;

				float angleToTarget = Mathf.Atan2(targetY - srcY, targetX - srcX);
				float angleToTargetDeg = Mathf.Rad2Deg * angleToTarget;
				float distanceToTarget = Mathf.Sqrt(Mathf.Pow(targetY - srcY, 2) + Mathf.Pow(targetX - srcX, 2));

				bool isLO = TargetFunctions.checkLineOfSight(gameObject, coll, new Vector2(srcX, srcY), angleToTargetDeg, distanceToTarget);
				// The 180-degree window is passed to isValidAngle together with the line-of-sight
				// result.
				if (TargetFunctions.isValidTarget(gameObject, coll, false) && 
					TargetFunctions.isValidAngle(gameObject, angleToTargetDeg, 180.0f) && isLO)
				{
					// Each qualifying collider overwrites the target and calls resetInRange again,
					// so the last match in the list is kept.
					_currentTarget = coll.gameObject;

					resetInRange();
				}
			}
		}
	}

	protected virtual void resetInRange()
	{
	}

	private void checkPlayerOutRange()
	{
		float srcX = gameObject.transform.position.x + _spriteOffset.x;
		float srcY = gameObject.transform.position.y + _spriteOffset.y;

		Vector2 targetSpriteOffset = TargetFunctions.getSpriteOffset(_currentTarget.gameObject);
		float targetX = _currentTarget.gameObject.transform.position.x + targetSpriteOffset.x;
		float targetY = _currentTarget.gameObject.transform.position.y + targetSpriteOffset.y;
		float angleToTarget = Mathf.Atan2(targetY - srcY, targetX - srcX);
		float angleToTargetDeg = Mathf.Rad2Deg * angleToTarget;
		float distanceToTarget = Mathf.Sqrt(Mathf.Pow(targetY - srcY, 2) + Mathf.Pow(targetX - srcX, 2));
		Color color = Color.red;
		// With _aiRange 3, a target 3.5 away triggers resetOutRange on every tick until a subclass
		// clears _currentTarget.
		if (distanceToTarget > _aiRange 
			|| !TargetFunctions.isValidAngle(gameObject, angleToTargetDeg, 180.0f))
		{
			resetOutRange();
			color = Color.blue;
		}
		DebugExtension.DebugCircle(new Vector3(srcX, srcY, 0.0f), Vector3.forward, color, distanceToTarget, 0.16f);
	}

	protected virtual void resetOutRange()
	{
	}

	void reverseFloat()
	{
		if (_flightSpeed == 0.0f)
		{
			// A stopped flyer restarts from DefaultFlight and is then negated, e.g. 3 becomes -3
			// and it sinks.
			_flightSpeed = DefaultFlight;
		}
		_flightSpeed *= -1.0f;
		_control2D.setVelocityY(_flightSpeed);
	}

	void CCCeilingCheck(GameObject wall)
	{
		if (IsFlying && _flightSpeed > 0.0f)
		{
			reverseFloat();
		}
	}
	
	void CCFloorCheck(GameObject wall)
	{
		if (IsFlying)
		{
			if (_flightSpeed < 0.0f)
			{
				reverseFloat();
			}
		}
	}

	public void StopAndFire()
	{
		// Subclasses read _isFiring to hold off turning, stopping and chasing while firing.
		_isFiring = true;
		_control2D.setVelocityX(0.0f);
		playAnimation("Idle");
	}
	public void ResumeAfterFire()
	{
		_isFiring = false;
		// Restores the stored walk speed, which stayed unchanged while firing.
		_control2D.setVelocityX(_walkSpeed);
		if (_animatorRig)
		{
			if (_walkSpeed != 0.0f)
			{
				playAnimation("Walk");
			}
			else
			{
				playAnimation("Idle");
			}
		}
		flipSprite();
	}

	protected void EntityOnDeath(Bullet bullet)
	{
		playAnimation("Death");

		// Cancels any running tweens on this object so they stop moving it after death.
		LeanTween.cancel(gameObject);

		_control2D.setVelocityX(0.0f);
		_control2D.setVelocityY(0.0f);
		_walkSpeed = 0.0f;
		_prevWalkSpeed = 0.0f;
		// Zeroing the defaults means later reversals that fall back to DefaultWalk or
		// DefaultFlight also yield zero.
		DefaultWalk = 0.0f;
		DefaultFlight = 0.0f;
		IsFlying = false;
		// Disabling stops AIUpdate, because the coroutine checks enabled.
		this.enabled = false;

		FeedbackService.Manager.ImpactLight();
	}

	protected virtual void EntityOnHealthDamage(Bullet bullet)
	{
		playAnimation("Hit");
	}

	public void SetCurrentTarget(GameObject go)
	{
		_currentTarget = go;
	}

	protected void playAnimation(string anim)
	{
		// Once the entity is dead, only Death can still be played.
		if (anim != "Death" && 
			gameObject.GetComponent<Entity>() && 
			gameObject.GetComponent<Entity>().IsDead())
		{
			return;
		}
		// Hit is never passed to the animator; Jump and Death states are only interrupted by
		// Death.
		if ( _animatorRig != null && anim != "Hit") {
			if (( !_animatorRig.IsCurrentStateName("Jump") &&
				  !_animatorRig.IsCurrentStateName("Death")) ||
				anim == "Death"
			)
			{
				_animatorRig.Play(anim);
			}
		}
	}

	protected void flipSprite()
	{
		if (gameObject.GetComponent<SpriteRenderer>() != null &&
			_walkSpeed != 0.0f)
		{
			// flipX is true when moving left; at zero speed the sprite keeps its facing.
			gameObject.GetComponent<SpriteRenderer>().flipX = (_walkSpeed < 0);
		}
	}

	public void AfterKnockback()
	{
		// Moves again at _walkSpeed only if not firing and a living Entity is present; otherwise
		// it is held still on both axes.
		if (!_isFiring &&
			gameObject.GetComponent<Entity>() &&
			!gameObject.GetComponent<Entity>().IsDead())
		{
			_control2D.setVelocityX(_walkSpeed);
		}
		else
		{
			_control2D.setVelocityX(0);
			_control2D.setVelocityY(0);
		}
	}
}
