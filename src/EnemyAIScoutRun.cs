/*
 * Runs a scout enemy that, once activated, shows a countdown on a child "Warning" TextMesh and
 * then summons more enemies through EnemyScoutSpawn. Sighting a target, losing it, or taking
 * damage activates it. Awake sets a wider search range and a five-second countdown before base
 * Start runs, and Start adds level-based health and shield. Movement follows the flee pattern:
 * after a sighting it stops, then runs away. Edge, wall and damage events reverse it or jump it
 * away from _lastTarget, all gated by the _resetTime cooldown counted down in Update.
 */
using UnityEngine;
using System.Linq;

public class EnemyAIScoutRun : EnemyAIBase
{
	private float _resetTime;
	private bool _hasTarget;
	private GameObject _lastTarget;

	private bool _didActivate;
	private bool _didSpawn;

	private float _countdown;
	private int _prevCount;

	private TextMesh _text;

	void Awake()
	{
		base.Awake();
		// Set in Awake so the wider range is in place before the first search, which runs during
		// base Start.
		_aiRange = 8.0f;
		DefaultWalk = 5.0f;
		_didActivate = false;
		_didSpawn = false;
		_countdown = 5.0f;
	}
	// Use this for initialization
	void Start ()
	{
		base.Start();

		_control2D.setUseGravity(true);

		_walkSpeed = DefaultWalk;
		_control2D.setVelocityX(_walkSpeed);

		_text = gameObject.transform.Find("Warning").GetComponent<TextMesh>();

		// Bonus is floor(LevelScale / 3) * 2, e.g. LevelScale 7 gives floor(2.33) * 2 = 4; below 3
		// adds nothing.
		gameObject.GetComponent<Entity>().health += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3.0f) * 2.0f);
		gameObject.GetComponent<Entity>().shield += (int)(Mathf.Floor(GameManager.Instance.LevelScale() / 3.0f) * 2.0f);
		gameObject.GetComponent<Entity>().ResetEntity();

		// Seeds the last shown digit so the first frame does not trigger a pulse.
		_prevCount = (int)_countdown;

		if (gameObject.GetComponent<Entity>())
		{
			gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
			gameObject.GetComponent<Entity>().EntityOnShieldDamage += EntityOnShieldDamage;
			gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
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

		if (_didActivate && !_didSpawn)
		{
			// Clamped so the countdown lands exactly on zero for the check below.
			_countdown = Mathf.Max(0.0f, _countdown - Time.deltaTime);
			// Shows the truncated value, e.g. 4.7 shows "4".
			_text.text = $"{(int)_countdown}";
			if (_countdown == 0.0f)
			{
				_text.gameObject.SetActive(false);
				_text.text = "";
				// spawnNewEnemies sets _didSpawn, so this block and the summon run only once.
				spawnNewEnemies();
			}

			// Pulses the text each time the whole-second digit drops, e.g. from 4.01 to 3.99.
			if (((int)_countdown) < _prevCount)
			{
				LeanTween.scale(_text.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 0.25f).setOnComplete(() => {
					LeanTween.scale(_text.gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.25f);
				});
			}

			_prevCount = (int)_countdown;

		}

		// Flyers patrol within 15 units of their start x, whether or not they have a target.
		if (IsFlying)
		{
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
		// Unlike the other variants, firing does not block this hook.
		if (_resetTime == 0.0f && _walkSpeed != 0.0f)
		{
			_resetTime = 0.1f;

			GOMacros.drawRayTo(gameObject, _currentTarget, Color.blue);

			_walkSpeed = 0.0f;
			_control2D.setVelocityX(_walkSpeed);

			playAnimation("Idle");

			_hasTarget = true;
			_lastTarget = _currentTarget;
			_didActivate = true;
		}
    }

    protected override void resetOutRange()
    {
    	if (_resetTime == 0.0f)
		{
			_resetTime = 0.1f;

			GOMacros.drawRayTo(gameObject, _currentTarget, Color.red);

			// A target at 30 degrees gives -DefaultWalk, so the scout runs away from it.
			_walkSpeed = Mathf.Abs(DefaultWalk) * -1 * Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _currentTarget) * Mathf.Deg2Rad));
			_control2D.setVelocityX(_walkSpeed);
			if (_control2D.GetVelocity().y < 1.0f && 
				!IsFlying && 
				_control2D.FrameCollisions.below)
			{
				_control2D.setVelocityY(15);
			}

			flipSprite();
			playAnimation("Jump");

			// Clears the target so the base search runs again, while _didActivate keeps the
			// countdown going.
			_currentTarget = null;
			_didActivate = true;
		}
    }

	private void reverseWalk()
	{
		if (_resetTime > 0.0f)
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
		if (_walkSpeed > 0.0f && _resetTime == 0.0f)
		{
			reverseWalk();
		}
		// A reversal just above sets a 0.5 cooldown, which blocks the jump in the same call.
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
		// Matching signs mean it is heading toward the target, so it turns away.
		if (dSign == aSign)
		{
			reverseWalk();
		}
	}

	protected void EntityOnHealthDamage(Bullet bullet)
	{
		playAnimation("Hit");

		// A hit alone starts the countdown, even with no target ever seen.
		_didActivate = true;
		if (_lastTarget == null) return;

		float dSign = Mathf.Sign(_walkSpeed);
		float aSign = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		if (dSign == aSign)
		{
			reverseWalk();
		}
	}

	protected void EntityOnShieldDamage(Bullet bullet)
	{
		_didActivate = true;
		if (_lastTarget == null) return;

		float dSign = Mathf.Sign(_walkSpeed);
		float aSign = Mathf.Sign(Mathf.Cos(GOMacros.getAngleTo(gameObject, _lastTarget) * Mathf.Deg2Rad));
		if (dSign == aSign)
		{
			reverseWalk();
		}
	}

	private void spawnNewEnemies()
	{
		_didSpawn = true;
		// Passes _currentTarget, which is null if resetOutRange has already cleared it.
		gameObject.GetComponent<EnemyScoutSpawn>().Summon(_currentTarget, null);
	}

	public void EntityOnDeath(Bullet bullet)
	{
		// Runs alongside the base death handler, which base Start also subscribed, and removes the
		// warning text object.
		Destroy(_text.gameObject);
	}
}
