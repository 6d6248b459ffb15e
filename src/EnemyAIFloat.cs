/*
 * Moves an enemy vertically, turning at floor and ceiling contacts. It halts while a target is
 * within range and moves opposite to its saved speed once the target leaves.
 */
using UnityEngine;

public class EnemyAIFloat : EnemyAIBase
{
	
	void Awake()
	{
		base.Awake();
	}
	// Use this for initialization
	void Start ()
	{
		base.Start();

		// Overrides the Inspector value on every Start.
		DefaultWalk = 3.0f;

		_walkSpeed = DefaultWalk;
		_control2D.setVelocityY(_walkSpeed);

		_control2D.CCFloorCheck += CCFloorCheck;
		_control2D.CCCeilingCheck += CCCeilingCheck;
	}
	protected override void resetInRange()
	{
		// Saves the signed speed, e.g. sinking at -3 stores -3, so leaving range sets +3.
		DefaultWalk = _walkSpeed;
		_walkSpeed = 0.0f;
		_control2D.setVelocityY(_walkSpeed);
	}

	protected override void resetOutRange()
	{
		_walkSpeed = DefaultWalk * -1.0f;
		_control2D.setVelocityY(_walkSpeed);
	}

	/// <summary>
	/// Works on _walkSpeed, separate from the base flight logic's _flightSpeed.
	/// </summary>
	void reverseFloat()
	{
		if (_walkSpeed == 0.0f)
		{
			_walkSpeed = DefaultWalk;
		}
		_walkSpeed *= -1;
		_control2D.setVelocityY(_walkSpeed);
	}

	void CCCeilingCheck(GameObject wall)
	{
		if (_walkSpeed > 0.0f)
		{
			reverseFloat();
		}
	}
	
	void CCFloorCheck(GameObject wall)
	{
		if (_walkSpeed < 0.0f)
		{
			reverseFloat();
		}
	}
}
