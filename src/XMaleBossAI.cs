/*
 * Drives the boss's ground movement: it patrols between MinX and MaxX, turns at edges and walls,
 * and jumps toward or away from its target. A coroutine started in OnEnable calls BossAIUpdate
 * every 0.16 s. Update enforces the patrol bounds each frame. The collision and damage events
 * registered in Start call reverseWalk or jumpChase. Two shared values gate these paths:
 * _resetTime is a turn cooldown that Update counts down, and _forcedJump blocks turning and new
 * decisions until the boss touches the floor after more than five ticks. The public Will flags are
 * switched at runtime by XMaleBossPhases.
 */
using UnityEngine;
using System;
using System.Collections; 
using System.Collections.Generic;

public class XMaleBossAI : EnemyAIBase
{
	/// <summary>
	/// Bounds in the parent's local space; Update reverses the walk only when the boss is moving
	/// outward past one of them.
	/// </summary>
	public float MinX = 12f;
	public float MaxX = 40f;
	/// <summary>
	/// Wanted horizontal gap to the target; BossAIUpdate treats a smaller gap as "too close" and a
	/// larger one as "too far".
	/// </summary>
	public float RangeToTarget = 5f;
	public float JumpVel = 15;
  /// <summary>
  /// Local-space room centre used by the platform teleport, which lands at RoomCenter.y + 2 and 9
  /// units left or right of RoomCenter.x.
  /// </summary>
  public Vector3 RoomCenter = new Vector3(28, 5);

	/// <summary>
	/// Seconds left before edge, wall or range handlers may act again; they test for exactly 0,
	/// which Update's Mathf.Max clamp guarantees.
	/// </summary>
	private float _resetTime = 0;
	private bool _hasTarget = false;
	private GameObject _lastTarget;

	private UnityEngine.Object _spawnParticle;
	private int _waitCount = 0;
	private bool _forcedJump = false;
	/// <summary>
	/// Counts 0.16 s AI ticks during a forced jump; CCFloorCheck ends the jump only after more than
	/// 5 (at least about 0.96 s), so floor contact at take-off is ignored.
	/// </summary>
	private float _jumpCounter = 0;

	public bool WillRun;
	public bool WillFollow;
	public bool WillPlatform;
	private Vector3 _lastPos;
	/// <summary>
	/// Ticks in a row spent within 1 unit of _lastPos; 20 of them (about 3.2 s) trigger the unstick
	/// step in BossAIUpdate.
	/// </summary>
	private int _idleCounter = 0;

	private new void Awake()
	{
		base.Awake();
		// Normal detection range; BossAIUpdate widens it to 24 while the boss is stuck and
		// restores 12 on the next normal tick.
		_aiRange = 12;
	}

	private new void Start()
	{
		base.Start();
		_control2D.setUseGravity(true);
		_control2D.setVelocityX(_walkSpeed);

		  _spawnParticle = AssetManager.Instance.Load("EnemyTeleport");

    _walkSpeed = DefaultWalk;
  	_forcedJump = false;

    gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
    gameObject.GetComponent<Entity>().EntityOnShieldDamage += EntityOnShieldDamage;
		gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
		gameObject.GetComponent<CollisionControl2D>().CCFloorCheck += CCFloorCheck;
		gameObject.GetComponent<CollisionControl2D>().CCLeftEdgeCheck += CCLeftEdgeCheck;
		gameObject.GetComponent<CollisionControl2D>().CCRightEdgeCheck += CCRightEdgeCheck;
		gameObject.GetComponent<CollisionControl2D>().CCLeftWallCheck += CCLeftWallCheck;
		gameObject.GetComponent<CollisionControl2D>().CCRightWallCheck += CCRightWallCheck;
	}

	private new void OnEnable()
	{
    // Disabling this component does not stop the coroutine, so the loop itself checks enabled
    // before each tick.
    StartCoroutine(BossAIRoutine());
	}

	private new void Update()
	{
    _resetTime = Mathf.Max(0, _resetTime - Time.deltaTime);
    if ((gameObject.transform.localPosition.x <= MinX) && (_control2D.GetVelocity().x < 0) && !_forcedJump)
    {
      reverseWalk();
      return;
    }
    if ((gameObject.transform.localPosition.x >= MaxX) && (_control2D.GetVelocity().x > 0) && !_forcedJump)
    {
      reverseWalk();
    }
	}

	private IEnumerator BossAIRoutine()
	{
		while (true)
		{
      if (enabled)
      {
        BossAIUpdate();
      }
			yield return new WaitForSeconds(0.16f);
		}
	}

	private void BossAIUpdate()
	{
		if (Vector3.Distance(_lastPos, gameObject.transform.localPosition) <= 1)
		{
			_idleCounter ++;
		} else {
			_idleCounter = 0;
		}
		_lastPos = gameObject.transform.localPosition;

		// When stuck, clear the firing and jump locks and re-check for a player at double range so
		// the tick below can proceed.
		if (_idleCounter >= 20)
		{
			_isFiring = false;
			_forcedJump = false;
			_aiRange = 24;
			checkPlayerInRange();
		}

		// While firing, targetless or airborne, the tick only advances the jump counter.
		if (_isFiring || _currentTarget == null || _forcedJump)
		{
			if (_forcedJump) {
				_jumpCounter ++;
			}
			return;
		}
		_aiRange = 12;

		float bx = gameObject.transform.localPosition.x;
		float by = gameObject.transform.localPosition.y;

		// Converts the target into the parent's space so it compares directly with the boss's
		// localPosition.
		float cx = gameObject.transform.parent.InverseTransformPoint(_currentTarget.transform.position).x;
		float cy = gameObject.transform.parent.InverseTransformPoint(_currentTarget.transform.position).y;

		float dx = cx - bx;
		float dy = cy - by;
		float angle = Mathf.Atan2(dy, dx);
		float distance = GOMacros.getDistanceTo(gameObject, _currentTarget);
		// Example: boss at x 20, target at 23, RangeToTarget 5 gives 3 - 5 = -2, so the target is
		// too close.
		float xFromTarget = Mathf.Abs(bx - cx) - RangeToTarget;
		// _isFiring is always false here, because the check above returned. So jumpDelay is 0.016.
		float jumpDelay = (_isFiring ? (0.5F) : (0.016F));
		// WillRun jumps away when too close, WillFollow jumps toward the target when too far;
		// _forcedJump is set now so later ticks return early before the delayed jump fires.
		if ((WillRun && xFromTarget < 0) || (WillFollow && xFromTarget > 0))
		{

			_forcedJump = true;
			LeanTween.delayedCall(gameObject, jumpDelay, () => {
				// If firing began during the delay, the jump is dropped and only _waitCount grows;
				// on the tenth such drop it clears _isFiring.
				if (_isFiring)
				{
					_waitCount ++;
					if (_waitCount >= 10)
					{
						_waitCount = 0;
						_isFiring = false;
					}
					return;
				}
        // The cosine sign is +1 when the target is to the right; WillRun flips it so the jump
        // (vertical 16, horizontal 8) goes away from the target.
        float x_direction = Mathf.Sign(Mathf.Cos(angle));
        if (WillRun)
        {
          x_direction *= -1;
        }
				_control2D.setVelocityY(16);
				_walkSpeed = 8 * x_direction;
				_control2D.setVelocityX(_walkSpeed);
				playAnimation("Jump");
				flipSprite();
				_jumpCounter = 0;
			});
		}

    // Teleports to a platform when the boss is more than 3 units below the room centre while the
    // grounded target stands above that line.
    if (WillPlatform && by < RoomCenter.y - 3 && cy > RoomCenter.y - 3
        && _currentTarget.GetComponent<CollisionControl2D>().FrameCollisions.below && !_isFiring)
    {
			Vector3 loc = default(Vector3);
			loc.y = RoomCenter.y + 2;
			// WillRun lands on the half away from the target and WillFollow on the same half; with
			// RoomCenter.x 28 and the target at 20, Run lands at 37 and Follow lands at 19.
			if (WillRun)
			{
				if (cx < RoomCenter.x)
				{
					loc.x = RoomCenter.x + 9;
				} else {
					loc.x = RoomCenter.x - 9;
				}
			} else if (WillFollow)
			{
				if (cx < RoomCenter.x)
				{
					loc.x = RoomCenter.x - 9;
				} else {
					loc.x = RoomCenter.x + 9;
				}
			}
			_forcedJump = true;
			_jumpCounter = 0;
			// loc is local, so the parent position is added to place the particle in world space.
			Instantiate(_spawnParticle, loc + gameObject.transform.parent.position, default(Quaternion));
			LeanTween.moveLocal(gameObject, loc , 0.016f);
		}
	}

	/// <summary>
	/// Target in range: stops the walk, records the target and sets _hasTarget, which lets edge and
	/// wall contacts call jumpChase instead of turning.
	/// </summary>
	protected override void resetInRange()
	{
		if ((_resetTime == 0) && _walkSpeed != 0 && !_isFiring && !_forcedJump)
		{
			_resetTime = 0.1f;
			GOMacros.drawRayTo(gameObject, _currentTarget, Color.blue);
			_walkSpeed = 0;
			_control2D.setVelocityX(_walkSpeed);
			playAnimation("Walk");
			_hasTarget = true;
			_lastTarget = _currentTarget;
		}
	}

	/// <summary>
	/// Target out of range: walks toward it at 0.75 of DefaultWalk's magnitude, with a 1 s cooldown
	/// before the next change.
	/// </summary>
	protected override void resetOutRange()
	{
		if ((_resetTime == 0) && !_isFiring && !_forcedJump)
		{
			_resetTime = 1f;
			GOMacros.drawRayTo(gameObject, _currentTarget, Color.red);
			float cos = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _currentTarget) * Mathf.Deg2Rad));
			_walkSpeed = Mathf.Abs(DefaultWalk) * cos;
			_control2D.setVelocityX(_walkSpeed * 0.75f);
			flipSprite();
			playAnimation("Walk");
		}
	}

	/// <summary>
	/// Turns to face the last target, then jumps with the same 16 and 8 velocities as the tick
	/// jump, unless the boss is flying.
	/// </summary>
	private void jumpChase()
	{
		if (_lastTarget == null)
		{
			return;
		}
		_resetTime = 0.2f;
		float ws = Mathf.Sign(_walkSpeed);
		float cos = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		if (ws != cos)
		{
			reverseWalk();
		}
		if (!IsFlying)
		{
			_control2D.setVelocityY(16);
			_control2D.setVelocityX(8 * cos);
			playAnimation("Jump");
			_forcedJump = true;
			_jumpCounter = 0;
		}
	}
	/// <summary>
	/// A stopped boss restarts from DefaultWalk before the sign flip, so with DefaultWalk 3 it
	/// walks at -3.
	/// </summary>
	private void reverseWalk()
	{
		if (_isFiring)
		{
			return;
		}
		_resetTime = 0.2f;
		if (_walkSpeed == 0)
		{
			_walkSpeed = DefaultWalk;
		}
		_walkSpeed *= -1;
		_control2D.setVelocityX(_walkSpeed);
		flipSprite();
		playAnimation("Walk");
	}

	private void CCFloorCheck(GameObject wall)
	{
		if (_forcedJump && _jumpCounter > 5f)
		{
			_forcedJump = false;
			_jumpCounter = 0;
		}
	}

	/// <summary>
	/// Moving toward the edge turns the boss around; otherwise a boss that has a target jumps after
	/// it.
	/// </summary>
	private void CCRightEdgeCheck(GameObject wall)
	{
		if (_walkSpeed > 0 && _resetTime == 0)
		{
			reverseWalk();
		} else if (_hasTarget && _resetTime == 0)
		{
			jumpChase();
		}
	}

	private void CCLeftEdgeCheck(GameObject wall)
	{
		if (_walkSpeed < 0 && _resetTime == 0)
		{
			reverseWalk();
		} else if (_hasTarget && _resetTime == 0)
		{
			jumpChase();
		}

	}

	/// <summary>
	/// With a target, walls trigger a chase jump, but another enemy's collider only makes the boss
	/// turn if it is walking into it.
	/// </summary>
	private void CCRightWallCheck(GameObject wall)
	{
		bool isEnemy = wall.name == "EnemyCollider";
		if (_walkSpeed > 0 && !_hasTarget && _resetTime == 0)
		{
			reverseWalk();
		} else if (_hasTarget && _resetTime == 0 && !isEnemy)
		{
			jumpChase();
		} else if (_walkSpeed > 0 && _resetTime == 0) {
			reverseWalk();
		}
	}

	private void CCLeftWallCheck(GameObject wall)
	{
		bool isEnemy = wall.name == "EnemyCollider";
		if (_walkSpeed < 0 && !_hasTarget && _resetTime == 0)
		{
			reverseWalk();
		} else if (_hasTarget && _resetTime == 0 && !isEnemy)
		{
			jumpChase();
		} else if (_walkSpeed < 0 && _resetTime == 0) {
			reverseWalk();
		}
	}

	/// <summary>
	/// Taking a hit turns the boss to face its last target; shield damage below does the same.
	/// </summary>
	protected void EntityOnHealthDamage(Bullet bullet)
	{
		if (_lastTarget == null)
		{
			return;
		}
		float ws = Mathf.Sign(_walkSpeed);
		float cos = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		if (ws != cos)
		{
			reverseWalk();
		}
	}

	protected void EntityOnShieldDamage(Bullet bullet)
	{
		if (_lastTarget == null)
		{
			return;
		}
		float ws = Mathf.Sign(_walkSpeed);
		float cos = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		if (ws != cos)
		{
			reverseWalk();
		}
	}

	/// <summary>
	/// Cancels pending LeanTween calls so no delayed jump fires after death. It zeroes DefaultWalk
	/// so reverseWalk cannot restart movement, and disabling the component makes the AI loop skip
	/// every tick.
	/// </summary>
	public void EntityOnDeath(Bullet bullet)
	{
		LeanTween.cancel(this.gameObject);
		_control2D.setVelocityX(0f);
		_control2D.setVelocityY(0f);
		_walkSpeed = 0f;
		_prevWalkSpeed = 0f;
		DefaultWalk = 0f;
		this.enabled = false;
	}
}
