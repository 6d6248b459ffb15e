/*
 * Boss weapon built on ShootBase: Awake sets the firing stats and a five-shot fan with one spawn
 * offset per shot before ShootBase initialises. Each volley stops the EnemyAIBase and plays the
 * hold animation, then the attack animation; every shot spawns a muzzle flash mirrored toward the
 * target, and the AI resumes after the volley. Activate gates the inherited FixedUpdate firing
 * loop. Bullets are restyled with an animator, larger scale and fire sound, and hits knock the
 * unit back.
 */
using UnityEngine;
using UnityEngine.UI;

public class XMaleBossSMG : ShootBase {

    /// <summary>
    /// Checked in FixedUpdate; while false, none of ShootBase's firing logic runs.
    /// </summary>
    private bool _isActive = true;
    private Sprite _spriteBullet;
    private Object _particleShoot;

    public void Activate(bool b) {
        _isActive = b;

        // Counters are reset to the configured values (cooldown 3, rate 1.4) with the burst
        // counter at 0, whether activating or deactivating.
        _currentCooldown = Cooldown;
        _currentBurst = 0f;
        _currentRate = FireRate;

        if (b == true) {
            // Only activation resumes the AI, undoing any StopAndFire left over from an
            // interrupted volley.
            gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
        }
    }

    protected override void preloadVirtual() {
        // The bullet sprite stays null; the animator set below drives the bullet's look instead.
        _spriteBullet = null;
        _bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
        _fireAudio = AssetManager.Instance.Load("Audio/alienshoot") as AudioClip;
        _hitAudio = AssetManager.Instance.Load("Audio/alienshoot_hit") as AudioClip;
        _particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");
        // Before the game starts, one flash is spawned, its AudioSource is destroyed so it makes
        // no sound, and the instance is destroyed after 0.016 s.
        if (GameManager.Instance.GameStarted == false) {
			GameObject empty = Instantiate(_particleShoot) as GameObject;
			GameObject.Destroy(empty.GetComponent<AudioSource>());
			GameObject.Destroy(empty, 16f/1000f);
		}
    }

    private void Awake() {
        // These are set before base.Awake so ShootBase initialises with them.
        FireRate = 1.4f;
        Burst = 2f;
        Cooldown = 3f;
        BulletLife = 2.0f;
        BulletSpeed = 5.0f;
        BulletHoming = 0f;
        BulletRecoil = 0.0f;
        BulletIntercept = false;
        TargetRange = 9.0f;
        TargetArc = 180.0f;
        Damage = 10;

        // Multishots and Multidelays are paired by index: five shots at -15, 0, 15, 30 and 45
        // degrees, the first with a 0.016 delay and the rest with 0.1.
        Multishots.Add(-15f); Multidelays.Add(16f/1000f);
        Multishots.Add(0f); Multidelays.Add(0.1f);
        Multishots.Add(15f); Multidelays.Add(0.1f);
        Multishots.Add(30f); Multidelays.Add(0.1f);
        Multishots.Add(45f); Multidelays.Add(0.1f);

        // One origin per shot, rising 0.3 in y each time from -0.3 to 0.9.
        ShotOrigin.Add(new Vector3(1f, -0.3f, 0));
        ShotOrigin.Add(new Vector3(1f, 0.0f, 0));
        ShotOrigin.Add(new Vector3(1f, 0.3f, 0));
        ShotOrigin.Add(new Vector3(1f, 0.6f, 0));
        ShotOrigin.Add(new Vector3(1f, 0.9f, 0));

        base.Awake();

        // Set after base.Awake, so these values take effect over anything it assigns; the 0.66
        // delay matches the animation switch in OnBeforeShoot.
        _shotDelay = 0.66f;
        _shotClampAngle = 5f;
    }

    private void Start () {
        base.Start();


        // Swaps the damage handler so this class's empty override is the one subscribed, and the
        // boss does not react through it when hurt.
        GetComponent<Entity>().EntityOnHealthDamage -= new Entity.EntityDamageEvent(base.EntityOnHealthDamage);
        GetComponent<Entity>().EntityOnHealthDamage += new Entity.EntityDamageEvent(this.EntityOnHealthDamage);
    }

    private void Update() {
    }

    private void FixedUpdate() {
        if (_isActive == true) {
            base.FixedUpdate();
        }
    }

    public override void OnBeforeShoot(Vector3 origin) {
        // The AI stays stopped until OnAfterShoot or Activate(true) calls ResumeAfterFire.
        gameObject.GetComponent<EnemyAIBase>().StopAndFire();
		PlayShootAnimator("SMGHold");
        LeanTween.delayedCall(gameObject, 0.66f, delegate() {
            PlayShootAnimator("SMGAttack");
        });
    }

    public override void OnBeforeMulti(Vector3 origin) {
        //get where the bullet should be spawned
        float fromX = gameObject.transform.position.x + _spriteOffset.x;
        float fromY = gameObject.transform.position.y + _spriteOffset.y;
        Vector2 offsetDestination = TargetFunctions.getSpriteOffset(_currentTarget);
        // The angle runs from this object's offset sprite point to the target's offset point.
        float targetX = _currentTarget.transform.position.x + offsetDestination.x;
        float angle = Mathf.Atan2(_currentTarget.transform.position.y + offsetDestination.y - fromY, targetX - fromX);

        // Only the sign of the angle's cosine is used, mirroring the origin's x toward the target.
        // Example: origin (1, 0.3) with the target to the left gives a local flash position of
        // (_spriteOffset.x - 1, _spriteOffset.y + 0.3); a target straight up or down counts as the
        // right side, since Mathf.Sign(0) is 1.
        fromX = _spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
        fromY = _spriteOffset.y + origin.y;

        GameObject flash = Instantiate(_particleShoot) as GameObject;
        // Parented to the boss, so the flash follows it and localPosition is relative to it.
        flash.transform.SetParent(gameObject.transform);
        flash.transform.localPosition = new Vector3(fromX, fromY);
		flash.name = "EnemyShootParticle";
        ParticleSystem particle = flash.GetComponent<ParticleSystem>();
        particle.Play();
        particle.GetComponent<Renderer>().sortingLayerName = "Animations";
        // ParticleAutoDestroy is added so each per-shot flash cleans itself up.
        flash.AddComponent<ParticleAutoDestroy>();
    }

    protected override void modifyBullet(GameObject bullet) {
        // RotateAroundLocal takes radians, hence the conversion; SpriteAngle below records the
        // same -90 degrees.
        bullet.transform.RotateAroundLocal(Vector3.forward, -90f * Mathf.Deg2Rad);

        Bullet b = bullet.GetComponent<Bullet>();
        b.SpriteAngle = -90f;
        b.SprRenderer.sprite = _spriteBullet;
        b.Anim.enabled = true;
        b.Anim.runtimeAnimatorController = _bulletAnimator;

        //particles
        b.ParticleSmoke.Stop();
        // The bullet's default smoke and trail effects are stopped and cleared so only the
        // animated projectile shows.
        b.ParticleSmoke.Clear();
        b.ParticleTrail.Stop();
        b.ParticleTrail.Clear();

        GOMacros.SetScale(bullet.gameObject, 1.5f, 1.5f, 1.5f);

        // Played per bullet, so a five-shot volley plays the fire sound five times at volume 0.5.
        AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);

        bullet.AddComponent<FlashSpriteColor>();
    }

    public override void OnAfterShoot() {
        // Ends the volley: the AI moves again and the idle animation returns.
        gameObject.GetComponent<EnemyAIBase>().ResumeAfterFire();
    	PlayShootAnimator("SMGIdle");
    }

    public override void EntityOnHealthDamage(Bullet bullet) {

    }

    public override void OnUnitHit(Bullet bullet, GameObject unit) {
        // Every unit hit is knocked back by the same fixed amounts, whatever bullet struck it.
        DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.3f);
    }
}
