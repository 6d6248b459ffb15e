/*
 * Makes an enemy patrol, stop when a target first comes within range, and chase it with jumps once
 * it leaves range. _resetTime is a cooldown counted down in Update. Most handlers act only at zero
 * and set it when they act, so collision, range and damage events cannot flip direction every
 * frame. _hasTarget and _lastTarget are set on first sighting and never cleared here. From then
 * on, edge and wall contacts jump toward the remembered target instead of turning back. Start
 * subscribes to the Entity damage events and the controller's edge and wall events.
 */
using UnityEngine;
using System.Linq;

public class EnemyAIChase : EnemyAIBase
{
	private float _resetTime;
	private bool _hasTarget;
	private GameObject _lastTarget;

	public float JumpVel = 15.0f;
	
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
			gameObject.GetComponent<Entity>().EntityOnHealthDamage -= base.EntityOnHealthDamage;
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
		// Counts the cooldown down per frame and clamps it at zero, so the == 0 checks elsewhere
		// can succeed.
		_resetTime = Mathf.Max(0.0f, _resetTime - Time.deltaTime);

		if (IsFlying && !_hasTarget)
		{
			// A flyer with no target patrols within 15 units either side of its start x.
			if (gameObject.transform.position.x <= _startPosition.x - 15.0f && _walkSpeed < 0.0f)
			{
				reverseWalk();
			}
			if (gameObject.transform.position.x >= _startPosition.x + 15.0f && _walkSpeed > 0.0f)
			{
				reverseWalk();
			}
		}
    }

    protected override void resetInRange()
    {
    	// Only change behavior if not moving backward from a hit
		if (_resetTime == 0.0f && _walkSpeed != 0.0f && !_isFiring)
		{
			// A short cooldown keeps repeated sightings in the same moment from re-running this
			// block.
			_resetTime = 0.1f;

			GOMacros.drawRayTo(gameObject, _currentTarget, Color.blue);

			// Stands still while the target is within range.
			_walkSpeed = 0.0f;
			_control2D.setVelocityX(_walkSpeed);

			playAnimation("Walk");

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

			// The sign of the cosine picks the side: a target at 30 degrees gives +DefaultWalk,
			// one at 150 degrees gives -DefaultWalk.
			_walkSpeed = Mathf.Abs(DefaultWalk) * Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _currentTarget) * Mathf.Deg2Rad));
			// Moves at three quarters of that speed, while _walkSpeed keeps the full value for
			// later reversals.
			_control2D.setVelocityX(_walkSpeed * 0.75f);
			// Jumps only when standing on ground and not already rising.
			if (_control2D.GetVelocity().y < 1.0f && 
				!IsFlying && 
				_control2D.FrameCollisions.below)
			{
				_control2D.setVelocityY(JumpVel);
				playAnimation("Jump");
			}

			flipSprite();
			playAnimation("Walk");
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
			// A stopped enemy restarts at DefaultWalk before being negated.
			_walkSpeed = DefaultWalk;
		}
		_walkSpeed *= -1;
		_control2D.setVelocityX(_walkSpeed);

		flipSprite();
		playAnimation("Walk");

		DebugExtension.DebugCircle(gameObject.transform.position, Vector3.forward, Color.yellow, 0.33f, 0.16f);
	}

	void CCRightEdgeCheck(GameObject wall)
	{
		// Without a target it turns back only when heading toward this edge; with a target it
		// jumps instead.
		if (_walkSpeed > 0.0f && !_hasTarget && _resetTime == 0.0f)
		{
			reverseWalk();
		}
		else if (_hasTarget && _resetTime == 0.0f)
		{
			jumpChase();
		}
	}

	void CCLeftEdgeCheck(GameObject wall)
	{
		if (_walkSpeed < 0.0f && !_hasTarget && _resetTime == 0.0f)
		{
			reverseWalk();
		}
		else if (_hasTarget && _resetTime == 0.0f)
		{
			jumpChase();
		}
	}

	void CCRightWallCheck(GameObject wall)
	{
		// A wall named "EnemyCollider" counts as another enemy: the chaser turns back rather than
		// jumping over it.
		bool isWallEnemy = wall.name == "EnemyCollider";

		if (_walkSpeed > 0.0f && !_hasTarget)
		{
			reverseWalk();
		}
		else if (_hasTarget && _resetTime == 0.0f && !isWallEnemy)
		{
			jumpChase();
		}
		else
		{
			reverseWalk();
		}
	}
	
	void CCLeftWallCheck(GameObject wall)
	{
		bool isWallEnemy = wall.name == "EnemyCollider";

		if (_walkSpeed < 0.0f && !_hasTarget)
		{
			reverseWalk();
		}
		else if (_hasTarget && _resetTime == 0.0f && !isWallEnemy)
		{
			jumpChase();
		}
		else
		{
			reverseWalk();
		}
	}

	private void jumpChase()
	{
		if (_lastTarget == null)
		{
			return;
		}

		_resetTime = 0.2f;

		// Mathf.Sign returns 1 for zero, so a stopped enemy counts as facing right.
		float dSign = Mathf.Sign(_walkSpeed);
		float aSign = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		if (dSign != aSign)
		{
			reverseWalk();
			DebugExtension.DebugCircle(gameObject.transform.position, Vector3.forward, Color.cyan, 0.33f, 0.16f);
		}

		if (!IsFlying)
		{
			_control2D.setVelocityY(JumpVel);
			// The jump carries 1.5 times the default speed toward the target, e.g. DefaultWalk 5
			// with the target to the left gives -7.5.
			_walkSpeed = DefaultWalk * 1.5f * aSign;
			_control2D.setVelocityX(_walkSpeed);

			flipSprite();
			playAnimation("Jump");

			DebugExtension.DebugCircle(gameObject.transform.position, Vector3.forward, Color.gray, 0.33f, 0.16f);
		}
	}

	protected override void EntityOnHealthDamage(Bullet bullet)
	{
		// Being hit turns the enemy to face the last target if it is not already facing it.
		playAnimation("Hit");

		if (_lastTarget == null)
		{
			return;
		}

		float dSign = Mathf.Sign(_walkSpeed);
		float aSign = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		if (dSign != aSign)
		{
			reverseWalk();
		}
	}

	protected void EntityOnShieldDamage(Bullet bullet)
	{
		// Shield hits do the same turn, without the Hit animation.
		if (_lastTarget == null)
		{
			return;
		}

		float dSign = Mathf.Sign(_walkSpeed);
		float aSign = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		if (dSign != aSign)
		{
			reverseWalk();
		}
	}
}
