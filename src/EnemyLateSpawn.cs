/*
 * Keeps an enemy hidden and inert until a player comes within Radius, then plays a teleport effect
 * and switches it back on. A coroutine polls for players every 0.25 s. Entering the circle
 * triggers the spawn when OnEnter is true, and leaving it does when OnEnter is false; each trigger
 * fires at most once. enableEntity toggles whichever of the enemy's components exist, shows or
 * hides the object, and pushes nearby players.
 */
using UnityEngine;
using System.Collections;

public class EnemyLateSpawn : MonoBehaviour {
	public float Radius = 4.0f;
	public bool OnEnter = true;
	
	private bool _didEnter;
	private bool _didExit;
	private bool _hasPlayer;
	private bool _willUpdate;
	private float _currentTime;
	private float _prevZoom;
	private float _targetZoom;
	private GameObject _player;
	private Object _spawnParticle;
	
	private AnimatorBase _animatorRig;
	
	void Awake() {
		_spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");
		_animatorRig = gameObject.GetComponent<AnimatorBase>();
	}

	// Use this for initialization
	void Start () {
		_didEnter = false;
		_didExit = false;
		_hasPlayer = false;
		
		StartCoroutine(searchLoop());
	}
	
	private void enableEntity(bool b) {
		if(_animatorRig != null) {
			_animatorRig.Resume(b);
		}
		
		if(gameObject.GetComponent<ShootBase>() != null) {
			gameObject.GetComponent<ShootBase>().enabled = b;
		}
		if(gameObject.GetComponent<CollisionControl2D>() != null) {
			gameObject.GetComponent<CollisionControl2D>().enabled = b;
		}
		if(gameObject.GetComponent<Entity>() != null) {
			gameObject.GetComponent<Entity>().enabled = b;
		}
		if(gameObject.GetComponent<BoxCollider2D>() != null) {
			gameObject.GetComponent<BoxCollider2D>().enabled = b;
		}
		if(gameObject.GetComponent<EnemyAIBase>() != null) {
			gameObject.GetComponent<EnemyAIBase>().enabled = b;
			gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
		}
		
		// Runs when hiding as well as when showing: each player within 2 units gets x velocity 4
		// in the sign of the cosine of the angle to it, y velocity 6 and 0.5 knockback.
		Collider2D[] cols = Physics2D.OverlapCircleAll(gameObject.transform.position, 2.0f, 1 << LayerMask.NameToLayer("Players"));
		foreach(Collider2D c in cols) {
			float angle = GOMacros.getAngleTo(gameObject, c.gameObject);
			float sign = Mathf.Sign(Mathf.Cos(Mathf.Deg2Rad * angle));
			c.gameObject.GetComponent<CollisionControl2D>().setVelocityX(sign * 4.0f);
			c.gameObject.GetComponent<CollisionControl2D>().setVelocityY(6.0f);
			c.gameObject.GetComponent<CharControl>().AddKnockback(0.5f);
		}
		
		GOMacros.SetVisible(gameObject, b);
	}
	
	private IEnumerator searchLoop() {
		// Hides the entity only after the first frame ends, then polls until the object is gone.
		yield return new WaitForEndOfFrame();
		enableEntity(false);
		
		while(gameObject != null) {
			searchPlayer();
			yield return new WaitForSeconds(0.25f);
		}
	}
	
	private void searchPlayer() {
		Collider2D[] cols = Physics2D.OverlapCircleAll(gameObject.transform.position, Radius, 1 << LayerMask.NameToLayer("Players"));
		// Only a change in presence counts, and _player is taken from the first collider found on
		// entry.
		if(!_hasPlayer && cols.Length > 0) {
			doEnter();
			
			_hasPlayer = true;
			_player = cols[0].gameObject;
		} else if(_hasPlayer && cols.Length == 0) {
			doExit();
			
			_hasPlayer = false;
		}
	}
	
	private void doEnter() {
		if(!_didEnter && OnEnter) {
			StartCoroutine(spawn());
		}
		
		// Set on every entry, so no later entry can start another spawn.
		_didEnter = true;
	}
	
	private void doExit() {
		if(!_didExit && !OnEnter) {
			StartCoroutine(spawn());
		}
		
		_didExit = true;
	}
	
	private IEnumerator spawn() {
		// This first yield matters: doEnter starts the coroutine before searchPlayer assigns
		// _player, so the target is read only after that assignment.
		yield return new WaitForEndOfFrame();
		
		GameObject spawn = (GameObject)Instantiate(_spawnParticle, gameObject.transform.position, new Quaternion());
		spawn.transform.SetParent(GameObject.Find("GameStage").transform);
		
		EnemyAIBase enemyAI = gameObject.GetComponent<EnemyAIBase>();
		if(enemyAI != null) {
			enemyAI.SetCurrentTarget(_player);
		}
		
		yield return new WaitForSeconds(0.7f);
		
		// Holds off while this component is disabled, checking every 0.35 s.
		while(!enabled) {
			yield return new WaitForSeconds(0.35f);
		}
		
		enableEntity(true);
	}
}
