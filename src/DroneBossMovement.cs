/*
 * Moves the drone boss back and forth across its room with chained LeanTween moves until it dies.
 * StartPatrol starts the loop: each leg's completion callback queues the opposite leg, so the loop
 * runs until the tweens on the object are cancelled. StartRandom switches to shorter, jittered
 * legs with longer pauses. DroneBossPhases is read on every leg, and phase 6 turns the
 * all-direction attack on.
 */
using System;
using UnityEngine;

public class DroneBossMovement : MonoBehaviour 
{
	/// <summary>
	/// Patrol targets are local positions 8 units to either side of this center.
	/// </summary>
	public Vector3 RoomCenter = new Vector3(28,5);
	LTDescr _patrolLeft;
	LTDescr _patrolRight;
	private bool _isRandom;
	private float _randX;
	private float _randY;
	private float _rest;
	private float _period;
	private DroneBossPhases _fsm;
	private DroneBossAllDir _allDir;

	void Start()
	{
		this._fsm = this.gameObject.GetComponent<DroneBossPhases>();
		this._allDir = this.gameObject.GetComponent<DroneBossAllDir>();
		this._isRandom = false;
		// By default each leg takes 4 seconds with a pause of about one frame between legs.
		this._period = 4f;
		this._rest = 0.016f;

		this.gameObject.GetComponent<Entity>().EntityOnDeath += this.EntityOnDeath;
	}

	void Update()
	{	
	}

	public void StartRandom()
	{
		this._isRandom = true;
		this._period = 2.5f;
		this._rest = 2f;
	}

	public void StartPatrol()
	{
		// Both actions are declared before either is assigned, so each lambda can name the other
		// as its completion callback.
		Action left = null;
		Action right = null;

		left = () => {
			if (this._isRandom)
			{
				// The int Range overload leaves out the upper bound, so randX is -2 to 2 and randY
				// is -4 to 3; the values stay 0 until StartRandom is called.
				this._randX = UnityEngine.Random.Range(-2, 3);
				this._randY = UnityEngine.Random.Range(-4, 4);
			}
			
			if (this._fsm.Phase == 6)
			{//Deploy minions
				this._allDir.Activate(true);
			}

			// With the default center of (28,5), the left target is x = 20 + randX. The right leg
			// uses 36 - randX, which mirrors the jitter.
			this._patrolLeft = LeanTween.moveLocal(this.gameObject, new Vector3(RoomCenter.x - 8 + this._randX, this.RoomCenter.y + this._randY, 0)
				, this._period).setEase(LeanTweenType.easeOutSine).setOnComplete(right).setDelay(this._rest);
		};

		right = () => {
			if (this._isRandom)
			{
				this._randX = UnityEngine.Random.Range(-2, 3);
				this._randY = UnityEngine.Random.Range(-4, 4);
			}
			// In phase 6, Activate(true) runs on every leg, which resets the attack's cooldown
			// each time.
			if (this._fsm.Phase == 6)
			{//Deploy minions
				this._allDir.Activate(true);
			}

			this._patrolRight = LeanTween.moveLocal(this.gameObject, new Vector3(RoomCenter.x + 8 - this._randX, this.RoomCenter.y + this._randY, 0)
				, this._period).setEase(LeanTweenType.easeOutSine).setOnComplete(left).setDelay(this._rest);
		};

		left.Invoke();
	}

	public void EntityOnDeath(Bullet bullet)
	{
		// Cancelling all tweens on the object breaks the left and right chain, because no
		// completion callback then fires.
		LeanTween.cancel(this.gameObject);
		this.enabled = false;
	}
}
