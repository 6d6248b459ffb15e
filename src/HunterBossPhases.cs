/*
 * Runs the boss fight as five phases chosen by the entity's remaining health fraction, checked on
 * every health hit. Each threshold crossed changes movement settings, switches weapons, sometimes
 * after a 3 s delay, raises the force field and summons a Minihunter. That hunter's weapon depends
 * on Phase at the moment it appears. HunterBossMovement reads Phase to choose which weapon resumes
 * after a side swap. In phase 1 any hit, to health or shield, turns the sprite toward the bullet;
 * on death the armature is lifted and this component is disabled.
 */
using UnityEngine;

public class HunterBossPhases : MonoBehaviour
{
    public int Phase;

    private Entity _entity;
    private BossForceField _forcefield;
    private HunterBossMovement _movement;
    private HunterBossGuns _guns;
    private HunterBossHMissiles _missiles;
    private HunterBossSMissiles _screenMissiles;

    private Object _spawnParticle;

    private void Awake()
    {
        Phase = 1;
        _entity = gameObject.GetComponent<Entity>();
        _forcefield = gameObject.GetComponent<BossForceField>();
        _movement = gameObject.GetComponent<HunterBossMovement>();
        _guns = gameObject.GetComponent<HunterBossGuns>();
        _missiles = gameObject.GetComponent<HunterBossHMissiles>();
        _screenMissiles = gameObject.GetComponent<HunterBossSMissiles>();

        _spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");

        gameObject.AddComponent<BossDeathDrops>();
    }

    private void Start()
    {
        gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
        gameObject.GetComponent<Entity>().EntityOnShieldDamage += EntityOnShieldDamage;
        gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
    }

    private void Update()
    {
    }

    public void EntityOnHealthDamage(Bullet bullet)
    {
        if (Phase == 1) // Face the Player
        {
            // getAngleTo is converted from degrees; the sprite flips when the bullet lies to the
            // left, meaning the cosine is negative.
            float angle = GOMacros.getAngleTo(gameObject, bullet.gameObject) * Mathf.Deg2Rad;
            gameObject.GetComponent<SpriteRenderer>().flipX = Mathf.Sign(Mathf.Cos(angle)) < 0;
       
        }

        // The thresholds are tested in sequence within one call, and each raises Phase by one. So
        // a single hit taking health from 0.9 to 0.5 passes phases 1, 2 and 3 at once, summons
        // three hunters and leaves Phase at 4.
        if (Phase == 1 && _entity.GetPercHealth() <= 0.8666667f) // Summon Hunter 1-1
        {
            _movement.RunX = true;
            _movement.Speed = 0.05f;
            summonHunter();
            _forcefield.Activate(true);
            Phase++;
        } 

        if (Phase == 2 && _entity.GetPercHealth() <= 0.73333335f) // Summon Hunter 1-2, Deactivate the Guns
        {
            _guns.Activate(false);
            summonHunter();
            _forcefield.Activate(true);
            Phase++;
        }

        if (Phase == 3 && _entity.GetPercHealth() <= 0.53333336f) // Summon Hunter 2-1, Deactivate the Missiles
        {
            _movement.FollowX = true;
            _missiles.Activate(false);
            summonHunter();
            // Guns return 3 s later through a delayed call tied to the boss object.
            LeanTween.delayedCall(gameObject, 3f, () =>
            {
                _guns.Activate(true);
            });
            _forcefield.Activate(true);
            Phase++;
        }

        if (Phase == 4 && _entity.GetPercHealth() <= 0.33333334f) // Summon Hunter 2-2, Activate the Screen Missiles
        {
            _movement.Speed = 0.05f;
            _movement.RangeToTarget = 10f;
            _guns.Burst = 2f;
            _guns.BulletRecoil = 30;
            summonHunter();
            // Three seconds later the homing missiles are switched off again and the screen
            // missiles and guns come on.
            LeanTween.delayedCall(gameObject, 3f, () =>
            {
                _missiles.Activate(false);
                _screenMissiles.Activate(true);
                _guns.Activate(true);
            });
            _forcefield.Activate(true);
            Phase++;
        }
    }

    private void summonHunter()
    {
        string hunterEnemy = "Enemies/Bosses/Minihunter";
        // Spawns on the side of the room opposite the boss, 9 units from the centre, at a random
        // height within ±6. With the centre at (28, 5) and the boss at x 20, a hunter appears at x
        // 37 with y between −1 and 11.
        int trust = (gameObject.transform.localPosition.x < _movement.RoomCenter.x) ? 9 : -9;
        Vector3 spawnPos = _movement.RoomCenter + new Vector3(trust, Random.Range(-6f, 6f));
        // The teleport particle appears after 0.016 s and the hunter after 0.6 s. The null checks
        // use Unity's destroyed-object test, so a callback does nothing once the boss is gone.
        LeanTween.delayedCall(gameObject, 0.016f, () =>
        {
            if (this != null && gameObject != null)
            {
                GameObject particleObj = (GameObject)Instantiate(_spawnParticle, spawnPos, new Quaternion());
                particleObj.transform.SetParent(gameObject.transform.parent, false);
            }
        });
        LeanTween.delayedCall(gameObject, 0.6f, () =>
        {
            if (this != null && gameObject != null)
            {
                GameObject hunter = (GameObject)Instantiate(AssetManager.Instance.Load(hunterEnemy));
                hunter.GetComponent<Entity>().timeOut = -1;
                hunter.transform.SetParent(gameObject.transform.parent, false);
                hunter.transform.localPosition = spawnPos;
                
                // Phase is read when the hunter appears, after the Phase++ that followed this
                // call. A hunter summoned while leaving phase 1 therefore sees 2 and gets guns. In
                // the three-phase hit above, all three hunters see 4 and get homing missiles.
                if (Phase == 2)
                {
                    hunter.AddComponent<HunterBossGuns>().Burst = 1;
                    hunter.GetComponent<HunterBossGuns>().BulletSpeed = 3.5f;
                    hunter.GetComponent<HunterBossGuns>().Unclamp();
                }

                if (Phase == 3 || Phase == 5)
                {
                    hunter.AddComponent<XMaleBossShotgun>().Minimize();
                }

                if (Phase == 4)
                {
                    hunter.AddComponent<HunterBossHMissiles>().Minimize();
                }

                // A hunter with an AI component is aimed at the same target as the boss's guns.
                EnemyAIBase hAI = hunter.GetComponent<EnemyAIBase>();
                if (hAI != null)
                {
                    hAI.SetCurrentTarget(_guns.GetCurrentTarget());
                }
            }
        });
    }

    private void EntityOnShieldDamage(Bullet bullet)
    {
        if (Phase == 1) // Face the Player
        {
            float angle = GOMacros.getAngleTo(gameObject, bullet.gameObject) * Mathf.Deg2Rad;
            gameObject.GetComponent<SpriteRenderer>().flipX = Mathf.Sign(Mathf.Cos(angle)) < 0;

        }
    }

    public void EntityOnDeath(Bullet bullet)
    {
        // Tweens the Armature child's local y to 2.5 over a third of a second.
        LeanTween.moveLocalY(gameObject.transform.Find("Armature").gameObject, 2.5f, 1f / 3);
        enabled = false;
    }
}
