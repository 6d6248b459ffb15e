/*
 * Drives the gunship boss's five phases from damage events. It switches the guns, homing missiles,
 * movement height and three laser children on and off, and spawns soldiers below the boss. Many
 * changes are scheduled with LeanTween delayed calls, and those meant for one phase re-check Phase
 * when they fire. Death raises the armature, removes obstacle children and destroys the lasers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;
using GameResources;

public class GunshipBossPhases : MonoBehaviour 
{
	public int Phase;

	private Entity _entity;
	private BossForceField _forcefield;
	private GunshipBossMovement _movement;
	private GunshipBossGuns _guns;
	private GunshipBossHMissiles _missiles;
	private GameObject _laserC;
	private GameObject _laserL;
	private GameObject _laserR;
	private Object _spawnParticle;

	void Awake () 
	{
		Phase = 1;
		_entity = gameObject.GetComponent<Entity>();
		_forcefield = gameObject.GetComponent<BossForceField>();
		_movement = gameObject.GetComponent<GunshipBossMovement>();
		_guns = gameObject.GetComponent<GunshipBossGuns>();
		_missiles = gameObject.GetComponent<GunshipBossHMissiles>();
		_laserC = gameObject.transform.Find("LaserCenter").gameObject;
		_laserL = gameObject.transform.Find("LaserLeft").gameObject;
		_laserR = gameObject.transform.Find("LaserRight").gameObject;
        _spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");
		gameObject.AddComponent<BossDeathDrops>();
	}

	void Start () 
	{
		gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
		gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
	}

	void Update()
	{

	}

	public void EntityOnHealthDamage(Bullet bullet)
	{
		// Uses the same thresholds as the drone boss, checked in sequence, so one hit can cross
		// several phases in a single call.
		if (Phase == 1 && (_entity.GetPercHealth() <= 0.8666667f)) 
		{
			_guns.Activate(false);

			// Missiles come on 3s after the guns go quiet, unless a later phase has started by then.
			LeanTween.delayedCall(gameObject, 3, () => {
				if (Phase == 2) {
					_missiles.Activate(true);
				}
			});
			
			Phase++;

			_forcefield.Activate(true);
		}

		if (Phase == 2 && (_entity.GetPercHealth() <= 0.73333335f))
		{
			_movement.SetHighGround(true);

			// The guns return 3 s into phase 3, and soldier pairs come at 3 s and 12 s only while
			// Phase is still 3. If the next threshold is crossed at 10 s, Phase is 4 by then and
			// the 12 s pair is skipped.
			LeanTween.delayedCall(gameObject, 3, () => {
				_guns.Activate(true);
				if (Phase == 3) {
					summonSoldiers();
					summonSoldiers();
				}
			});

			LeanTween.delayedCall(gameObject, 12, () => {
				if (Phase == 3) {
					summonSoldiers();
					summonSoldiers();
				}
			});

			LeanTween.delayedCall(gameObject, 24, () => {
				_movement.SetHighGround(false);
			});
			
			_missiles.Activate(false);
			_forcefield.Activate(true);
			Phase++;
		}

		if (Phase == 3 && (_entity.GetPercHealth() <= 0.53333336f)) 
		{
			_movement.SetHighGround(false);
			_guns.Activate(false);

			summonSoldiers();
			summonSoldiers();

			LeanTween.delayedCall(gameObject, 3, () => {
				// The three lasers switch on 3 s into this phase, and phase 4's block switches
				// them off again.
				_laserC.SetActive(true);
				_laserL.SetActive(true);
				_laserR.SetActive(true);
			});
			
			_forcefield.Activate(true);
			Phase++;
		}

		if (Phase == 4 && (_entity.GetPercHealth() <= 0.33333334f))
		{
			_laserC.SetActive(false);
			_laserL.SetActive(false);
			_laserR.SetActive(false);
			
			_movement.SetHighGround(true);

			// Schedules up to three soldier pairs, at 3, 12 and 24 s, each only while Phase is
			// still 5. High ground is dropped at 36 s.
			LeanTween.delayedCall(gameObject, 3, () => {
				_guns.Activate(true);
				if (Phase == 5) {
					summonSoldiers();
					summonSoldiers();
				}
			});

			LeanTween.delayedCall(gameObject, 12, () => {
				if (Phase == 5) {
					summonSoldiers();
					summonSoldiers();
				}
			});

			LeanTween.delayedCall(gameObject, 24, () => {
				if (Phase == 5) {
					summonSoldiers();
					summonSoldiers();
				}
			});

			LeanTween.delayedCall(gameObject, 36, () => {
				_movement.SetHighGround(false);
			});
			
			_missiles.Activate(false);
			_forcefield.Activate(true);
			Phase++;
		}

		if (Phase == 5 && (_entity.GetPercHealth() <= 0.2f))
		{
			_forcefield.Activate(true);

			summonSoldiers();
			summonSoldiers();

			_guns.Activate(false);

			LeanTween.delayedCall(gameObject, 3, () => {
				_laserC.SetActive(true);
				_laserL.SetActive(true);
				_laserR.SetActive(true);

				// Activate also resets the burst counter, so the last phase starts a fresh missile
				// cycle with Burst 1.
				_missiles.Burst = 1;
				_missiles.Activate(true);
			});
			
			Phase++;
		}
	}

	void summonSoldiers()
	{
		string enemy = "Enemies/SoldierHunter";

		// The spawn point is 5 units below the boss and within 6 to either side, in the local
		// space of the boss's parent. Both objects are parented there with worldPositionStays
		// false and use that local position.
		Vector3 spawnPos = gameObject.transform.localPosition + new Vector3(Random.Range(-6f, 6f), -5, 0);

		LeanTween.delayedCall(gameObject, 0.016f, () => {
			if (this != null && gameObject != null) {
				GameObject spawnObject = Instantiate(_spawnParticle, spawnPos, new Quaternion()) as GameObject;
				spawnObject.transform.SetParent(gameObject.transform.parent, false);
			}
		});
		
		LeanTween.delayedCall(gameObject, 0.6f, () => {
			if (this != null && gameObject != null) {
				// The globals are overridden only around Instantiate, so anything reading them
				// while the soldier is created sees 4 and 2. The previous values are restored
				// afterwards.
				int currentLevel = GameManager.Instance.CurrentLevel;
				int soldierLevel = GameManager.Instance.SoldierLevel;

				GameManager.Instance.CurrentLevel = 4;
				GameManager.Instance.SoldierLevel = 2;

				GameObject objectSpawn = Instantiate(AssetManager.Instance.Load(enemy)) as GameObject;
				objectSpawn.GetComponent<Entity>().timeOut = -1;
				
				objectSpawn.GetComponent<SoldierShoot>().BulletLife = 1f;

				objectSpawn.transform.SetParent(gameObject.transform.parent, false);
				objectSpawn.transform.localPosition = spawnPos;

				objectSpawn.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(0, -1f, 0));

				EnemyAIBase enemyAI = objectSpawn.GetComponent<EnemyAIBase>();
				if (enemyAI != null) {
					// Gives the soldier the target the guns are currently tracking, when an
					// EnemyAIBase is present.
					enemyAI.SetCurrentTarget(_guns.GetCurrentTarget());
				}

				GameManager.Instance.CurrentLevel = currentLevel;
				GameManager.Instance.SoldierLevel = soldierLevel;
			}
		});
	}

	public void EntityOnDeath(Bullet bullet)
	{
		LeanTween.moveLocalY(gameObject.transform.Find("Armature").gameObject, 1.75f, 0.125f);

		// obstacles
		ObstacleMove[] obstacles = gameObject.GetComponentsInChildren<ObstacleMove>();

		foreach (var obstacle in obstacles)
		{
			Destroy(obstacle.gameObject);
		}

		Destroy(_laserC);
		Destroy(_laserL);
		Destroy(_laserR);

		enabled = false;
	}
}
