/*
 * Makes a grounded enemy patrol and flee. When a target first comes within range it stops. Once
 * the target leaves range it runs the opposite way, jumping if grounded, and drops _currentTarget
 * so the base search starts again. _resetTime is a cooldown counted down in Update that gates
 * reversing and jumping. Edge, wall and damage events steer it away from _lastTarget, and damage
 * simply turns it around when no target has been seen yet.
 */
using UnityEngine;
using System.Linq;

public class EnemyAIRunaway : EnemyAIBase
{
	private float _resetTime;
	private bool _hasTarget;
	private GameObject _lastTarget;
	
	void Awake()
	{
		base.Awake();
	}
	// Use this for initialization
	void Start ()
	{
		base.Start();

		_control2D.setUseGravity(true);

		_walkSpeed = DefaultWalk;
		_control2D.setVelocityX(_walkSpeed);

		if (gameObject.GetComponent<Entity>())
		{
			gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
			gameObject.GetComponent<Entity>().EntityOnShieldDamage += EntityOnShieldDamage;
		}

		_control2D.CCLeftEdgeCheck += CCLeftEdgeCheck;
		_control2D.CCRightEdgeCheck += CCRightEdgeCheck;
		
		_control2D.CCLeftWallCheck += CCLeftWallCheck;
		_control2D.CCRightWallCheck += CCRightWallCheck;
	}
	
	// Update is called once per frame
	void Update ()
	{
		_resetTime = Mathf.Max(0.0f, _resetTime - Time.deltaTime);
    }

    protected override void resetInRange()
    {
    	// Only change behavior if not moving backward from a hit
		if (_resetTime == 0.0f && _walkSpeed != 0.0f && !_isFiring)
		{
			_resetTime = 0.1f;

			GOMacros.drawRayTo(gameObject, _currentTarget, Color.blue);

			_walkSpeed = 0.0f;
			_control2D.setVelocityX(_walkSpeed);

			playAnimation("Walk");

			flipSprite();

			_hasTarget = true;
			_lastTarget = _currentTarget;
		}
    }

    protected override void resetOutRange()
    {
    	if (_resetTime == 0.0f && !_isFiring)
		{
			_resetTime = 1.0f;

			GOMacros.drawRayTo(gameObject, _currentTarget, Color.red);

			// Direction is the mirror of a chase: a target at 30 degrees gives -DefaultWalk, so it
			// runs away.
			_walkSpeed = Mathf.Abs(DefaultWalk) * -1 * Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _currentTarget) * Mathf.Deg2Rad));
			_control2D.setVelocityX(_walkSpeed);
			if (_control2D.GetVelocity().y < 1.0f && 
				!IsFlying && 
				_control2D.FrameCollisions.below)
			{
				_control2D.setVelocityY(15);
				playAnimation("Jump");
			}

			flipSprite();
			playAnimation("Walk");

			// Clearing the target sends the next tick back to checkPlayerInRange, which can call
			// resetInRange again.
			_currentTarget = null;
		}
    }

	private void reverseWalk()
	{
		// Only change behavior if not moving backward from a hit
		if (_isFiring || _resetTime > 0.0f)
		{
			return;
		}
		_resetTime = 0.5f;

		if (_walkSpeed == 0.0f)
		{
			_walkSpeed = DefaultWalk;
		}
		_walkSpeed *= -1;
		_control2D.setVelocityX(_walkSpeed);

		flipSprite();
		playAnimation("Walk");
	}

	void CCRightEdgeCheck(GameObject wall)
	{
		// A reversal sets a 0.5 cooldown, so the jump test in the same call fails and only one of
		// the two actions happens.
		if (_walkSpeed > 0.0f && _resetTime == 0.0f)
		{
			reverseWalk();
		}
		if (_hasTarget && _resetTime == 0.0f)
		{
			jumpRun();
		}
	}

	void CCLeftEdgeCheck(GameObject wall)
	{
		if (_walkSpeed < 0.0f && _resetTime == 0.0f)
		{
			reverseWalk();
		}
		if (_hasTarget && _resetTime == 0.0f)
		{
			jumpRun();
		}
	}

	void CCRightWallCheck(GameObject wall)
	{
		bool isWallEnemy = wall.name == "EnemyCollider";

		// If this reversal runs, its cooldown makes the jump test fail and the reverseWalk in the
		// else branch returns at once.
		if (_walkSpeed > 0.0f)
		{
			reverseWalk();
		}
		if (_hasTarget && _resetTime == 0.0f && !isWallEnemy)
		{
			jumpRun();
		}
		else
		{
			reverseWalk();
		}
	}
	
	void CCLeftWallCheck(GameObject wall)
	{
		bool isWallEnemy = wall.name == "EnemyCollider";

		if (_walkSpeed < 0.0f)
		{
			reverseWalk();
		}
		if (_hasTarget && _resetTime == 0.0f && !isWallEnemy)
		{
			jumpRun();
		}
		else
		{
			reverseWalk();
		}
	}

	private void jumpRun()
	{
		if (_lastTarget == null)
		{
			return;
		}

		_resetTime = 0.2f;

		if (!IsFlying)
		{
			_control2D.setVelocityY(15);
			playAnimation("Jump");
		}

		float dSign = Mathf.Sign(_walkSpeed);
		float aSign = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		// Matching signs mean it is moving toward the target, so it turns away.
		if (dSign == aSign)
		{
			reverseWalk();
		}
	}

	protected void EntityOnHealthDamage(Bullet bullet)
	{
		playAnimation("Hit");

		if (_lastTarget == null)
		{
			// Before any target has been seen, a hit just turns the enemy around.
			reverseWalk();
			return;
		}

		float dSign = Mathf.Sign(_walkSpeed);
		float aSign = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		if (dSign == aSign)
		{
			reverseWalk();
		}
	}

	protected void EntityOnShieldDamage(Bullet bullet)
	{
		if (_lastTarget == null)
		{
			reverseWalk();
			return;
		}

		float dSign = Mathf.Sign(_walkSpeed);
		float aSign = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		if (dSign == aSign)
		{
			reverseWalk();
		}
	}
}
