/*
 * Runs a boss through five phases as its health falls. At each phase it reconfigures sibling
 * components on the same object (force field, movement, laser, all-direction shooter) and spawns
 * extra enemies. Awake caches those components and the beam child, and Start subscribes to the
 * entity's damage and death events. Each damage event then compares health with the next phase
 * threshold. Spawned enemies appear through LeanTween delayed calls tied to this object, with a
 * teleport effect shown first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;
using GameResources;

public class DroneBossPhases : MonoBehaviour 
{
	/// <summary>
	/// Runs from 1 to 6. Each threshold block runs only while Phase equals its number, and then
	/// advances it.
	/// </summary>
	public int Phase;

	private Entity _entity;
	private BossForceField _forcefield;
	private DroneBossMovement _movement;
	private DroneBossLaser _laser;
	private DroneBossAllDir _allDir;
	private GameObject _beam;
	private Object _spawnParticle;

	void Awake () 
	{
		Phase = 1;
		_entity = gameObject.GetComponent<Entity>();
		_forcefield = gameObject.GetComponent<BossForceField>();
		_movement = gameObject.GetComponent<DroneBossMovement>();
		_laser = gameObject.GetComponent<DroneBossLaser>();
		_allDir = gameObject.GetComponent<DroneBossAllDir>();
        _beam = gameObject.transform.Find("LaserVariable").gameObject;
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
		// The thresholds are health fractions of about 13/15, 11/15, 8/15, 5/15 and 3/15. The
		// blocks are separate ifs checked in order, so one big hit can pass several of them:
		// health dropping from 0.9 to 0.5 runs phases 1, 2 and 3 in one call and leaves Phase at
		// 4.
		if (Phase == 1 && (_entity.GetPercHealth() <= 0.8666667f))
		{
			// Phase is raised before summonDrones here, so the call sees 2 and spawns the laser
			// type. Phase 2's summon also sees 2, and from phase 3 on drones are spawned.
			Phase++;
			
            summonDrones();

			_forcefield.Activate(true);
		}

		if (Phase == 2 && (_entity.GetPercHealth() <= 0.73333335f))
		{
			_forcefield.Activate(true);
			
			_movement.StartPatrol();

			summonDrones();

			Phase++;
		}

		if (Phase == 3 && (_entity.GetPercHealth() <= 0.53333336f)) 
		{
			_forcefield.Activate(true);
			
			_laser.Activate(false);
			
			summonDrones();

			LeanTween.delayedCall(gameObject, 1.5f, () => {
				_allDir.Activate(true);
			});

			Phase++;
		}

		if (Phase == 4 && (_entity.GetPercHealth() <= 0.33333334f))
		{
			_forcefield.Activate(true);
			
			_laser.Cooldown = 1.5f;
			_laser.Burst = 4;

			LeanTween.delayedCall(gameObject, 2f, () => {
				_beam.SetActive(true);
				_laser.Activate(true);
			});
			
			_allDir.Activate(false);
			
			_movement.StartRandom();

			Phase++;
		}

		if (Phase == 5 && (_entity.GetPercHealth() <= 0.2f)) 
		{
			summonDrones();
			summonDrones();

			_forcefield.Activate(true);

			_laser.Activate(false);
			_allDir.NoClamp();
			_allDir.Burst = 1;

			_allDir.Activate(true);

			Phase++;
		}
	}

	void summonDrones()
	{
		string enemy = "Enemies/AlarmLaser";
		if (Phase >= 3) {
			enemy = "Enemies/AlarmDrone";
		} 

		// The offset is drawn on each call, with x in [-7, 7] and y in [-3, 4] around RoomCenter.
		// Both the effect and the enemy are parented with worldPositionStays false, so spawnPos
		// acts as a local position under the boss's parent.
		Vector3 spawnPos = _movement.RoomCenter + new Vector3(Random.Range(-7f, 7f), Random.Range(-3f, 4f), 0);

		LeanTween.delayedCall(gameObject, 0.016f, () => {
			// Unity's overloaded null check skips the spawn if the boss was destroyed before the
			// delay ran out.
			if (this != null && gameObject != null) {
				GameObject spawnObject = Instantiate(_spawnParticle, spawnPos, new Quaternion()) as GameObject;
				spawnObject.transform.SetParent(gameObject.transform.parent, false);
			}
		});
		
		LeanTween.delayedCall(gameObject, 0.6f, () => {
			if (this != null && gameObject != null) {
				// The globals are overridden only around Instantiate, so anything reading them
				// while the enemy is created sees 9 and 3. The previous values are restored
				// afterwards.
				int currentLevel = GameManager.Instance.CurrentLevel;
				int alarmLevel = GameManager.Instance.AlarmLevel;

				GameManager.Instance.CurrentLevel = 9;
				GameManager.Instance.AlarmLevel = 3;

				GameObject objectSpawn = Instantiate(AssetManager.Instance.Load(enemy)) as GameObject;
				objectSpawn.GetComponent<Entity>().timeOut = -1;
				objectSpawn.GetComponent<VisionMesh>().StartAngle = Random.Range(0, 360);
				objectSpawn.GetComponent<VisionMesh>().Range = 12f;
				objectSpawn.GetComponent<VisionMesh>().Arc = 20f;

				if (objectSpawn.GetComponent<EnemyAIWalk>()) {
					Destroy(objectSpawn.GetComponent<EnemyAIWalk>());	
				}

				if (objectSpawn.GetComponent<AlarmDroneShoot>()) {
					objectSpawn.GetComponent<AlarmDroneShoot>().Burst = 2;
				}

				if (objectSpawn.GetComponent<AlarmLaserShoot>()) {
					objectSpawn.GetComponent<AlarmLaserShoot>().Burst = 2;
				}

				objectSpawn.transform.SetParent(gameObject.transform.parent, false);
				objectSpawn.transform.localPosition = spawnPos;

				GameManager.Instance.CurrentLevel = currentLevel;
				GameManager.Instance.AlarmLevel = alarmLevel;
			}
		});
	}

	public void EntityOnDeath(Bullet bullet)
	{
		Destroy(_beam);
		enabled = false;
	}
}
