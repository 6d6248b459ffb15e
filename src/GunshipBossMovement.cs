/*
 * Moves the gunship boss back and forth around RoomCenter with chained LeanTween moves, where each
 * leg's completion starts the next. StartRandom switches to random targets with shorter moves and
 * longer pauses, and SetHighGround raises the target height. Death cancels every tween on the
 * object, which stops the chain.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class GunshipBossMovement : MonoBehaviour 
{
	public Vector3 RoomCenter = new Vector3(28f, 5f);
	private LTDescr _patrolLeft;
	private LTDescr _patrolRight;
	private bool _isHighGround = false;
	private bool _isRandom;
	private float _randX;
	private float _randY;
	private float _rest;
	private float _period;

	// Use this for initialization
	void Start () 
	{
		_isRandom = false;
		_period = 4f;
		_rest = 0.016f;

		// StartPatrol's first leg is scheduled before StartRandom sets _isRandom. That leg
		// therefore moves to (28, 0, 0) over 4 s, and later legs use 2 s moves after 1 s rests.
		StartPatrol();
		StartRandom();

		gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	public void StartRandom()
	{
		_isRandom = true;
		_period = 2f;
		_rest = 1f;
	}

	public void SetHighGround(bool b)
	{
		_isHighGround = b;
	}

	public void StartPatrol()
	{
		// Placeholder bodies let each lambda capture the other's variable before both are
		// reassigned.
		System.Action left = () => {

		};
		System.Action right = () => {

		};

		left = () => {
			if (_isRandom)
			{
				if (_isHighGround)
				{
					_randX = Random.Range(-5f, 5f);
					// Both bounds are equal, so high ground always targets RoomCenter.y + 4;
					// otherwise y falls between RoomCenter.y - 1 and + 4.
					_randY = Random.Range(RoomCenter.y + 4, RoomCenter.y + 4);
				}
				else
				{
					_randX = Random.Range(-5f, 5f);
					_randY = Random.Range(RoomCenter.y - 1, RoomCenter.y + 4);
				}
			}
			
			_patrolLeft = LeanTween.moveLocal(gameObject, new Vector3(RoomCenter.x + _randX, _randY, 0), _period)
				.setEase(LeanTweenType.easeOutSine)
				.setOnComplete(right)
				.setDelay(_rest);
		};

		right = () => {
			if (_isRandom)
			{
				if (_isHighGround)
				{
					_randX = Random.Range(-5f, 5f);
					_randY = Random.Range(RoomCenter.y + 4, RoomCenter.y + 4);
				}
				else
				{
					_randX = Random.Range(-5f, 5f);
					_randY = Random.Range(RoomCenter.y - 1, RoomCenter.y + 4);
				}
			}
			
			_patrolRight = LeanTween.moveLocal(gameObject, new Vector3(RoomCenter.x - _randX, _randY, 0), _period)
				.setEase(LeanTweenType.easeOutSine)
				.setOnComplete(left)
				.setDelay(_rest);
		};

		left();
	}

	public void EntityOnDeath(Bullet bullet)
	{
		LeanTween.cancel(gameObject);
		enabled = false;
	}
}
