/*
 * Moves the boss through four phases as its health falls, changing which weapon fires and how
 * XMaleBossAI moves. Start hides the boss life bar until the first shield or health damage shows
 * it. Each health hit checks thresholds of 4/5, 3/5 and 1/3 health in order. Each crossing raises
 * the force field, turns off the current weapon and enables the next after 2 s. Because the checks
 * run in sequence within one call, a single large hit can pass several phases.
 */
using UnityEngine;


public class XMaleBossPhases : MonoBehaviour
{
	public int Phase;
	private Entity _entity;
	private BossForceField _forcefield;
	private XMaleBossAI _movement;
	private XMaleBossSMG _guns;
	private XMaleBossShotgun _shots;
	private XMaleBossMissile _missiles;
	private GameObject _bossLife;

	private void Awake()
	{
		Phase = 1;
		_entity = gameObject.GetComponent<Entity>();
		_forcefield = gameObject.GetComponent<BossForceField>();
		_movement = gameObject.GetComponent<XMaleBossAI>();
		_guns = gameObject.GetComponent<XMaleBossSMG>();
		_shots = gameObject.GetComponent<XMaleBossShotgun>();
		_missiles = gameObject.GetComponent<XMaleBossMissile>();
    gameObject.AddComponent<BossDeathDrops>();
	}


	private void Start()
	{
		_bossLife = GameObject.Find("CanvasUI").transform.Find("BossLife").gameObject;
		_bossLife.SetActive(false);

		gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
		gameObject.GetComponent<Entity>().EntityOnShieldDamage += EntityOnShieldDamage;
		gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
	}

	private void Update()
	{
	}

	public void EntityOnShieldDamage(Bullet bullet)
	{
		_bossLife.SetActive(true);
		_bossLife.GetComponent<BossLifeHandler>().SetTarget(gameObject);
	}

	public void EntityOnHealthDamage(Bullet bullet)
	{
		_bossLife.SetActive(true);
		_bossLife.GetComponent<BossLifeHandler>().SetTarget(gameObject);
		if (Phase == 1 && _entity.GetPercHealth() <= 4.0F/5.0F)
		{
			Phase ++;
			_forcefield.Activate(true);
            _guns.Activate(false);
			_movement.WillFollow = true;
			_movement.WillRun = false;
			// The delayed enable rechecks Phase, so if one hit drops health from 85% to 55%, phase
			// 3 is already set when this fires and the shotgun stays off.
			LeanTween.delayedCall(gameObject, 2.0f, () => {
				if (Phase == 2) _shots.Activate(true);
			});
		}
		if (Phase == 2 && _entity.GetPercHealth() <= 3.0F/5.0F)
		{
			Phase ++;
			_forcefield.Activate(true);
			_movement.WillPlatform = true;
			_shots.Activate(false);
			LeanTween.delayedCall(gameObject, 2.0f, () => {
				if (Phase == 3) _guns.Activate(true);
			});
		}
		if (Phase == 3 && _entity.GetPercHealth() <= 1.0F/3.0F)
		{
			Phase ++;
			_forcefield.Activate(true);
			_movement.RangeToTarget = 5;
			_movement.WillRun = true;
			_movement.WillFollow = false;
			_guns.Activate(false);
			// Phase 4 is the last, so this delayed call needs no phase check.
			LeanTween.delayedCall(gameObject, 2.0f, () => {
				_missiles.Activate(true);
			});
		}
	}

	public void EntityOnDeath(Bullet bullet)
	{
		// Cancels pending delayed calls so no weapon switches on after death.
		LeanTween.cancel(this.gameObject);
		this.enabled = false;
	}


}
