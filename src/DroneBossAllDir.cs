/*
 * Runs the drone boss's all-direction burst attack on top of ShootBase's firing cycle. It stays
 * dormant until Activate(true), because FixedUpdate only forwards to the base cycle while
 * _isActive is set. Awake sets up twelve shot angles and muzzle origins before base.Awake runs.
 * Each shot then passes through OnBeforeShoot, which places a muzzle particle and plays the attack
 * animation, and modifyBullet, which restyles the bullet and schedules the close animation after
 * the last burst.
 */
using UnityEngine;

public class DroneBossAllDir : ShootBase
{
	private Sprite _spriteBullet = null;
	private Object _particleShoot = null;
    private bool _isActive = false;

	/// <summary>
	/// Resetting cooldown, burst, and rate means each activation begins with a full Cooldown wait
	/// rather than resuming where the cycle stopped.
	/// </summary>
	public void Activate(bool b)
	{
		this._isActive = b;
        this._currentCooldown = this.Cooldown;
        this._currentBurst = 0;
        this._currentRate = this.FireRate;
    }

	protected override void preloadVirtual()
	{
		this._spriteBullet = null;

		this._bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_green/Rifle_Bullet");
		this._fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot");
		this._hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/alienshoot_hit");

		this._particleShoot = AssetManager.Instance.Load("Particles/EnemyShoot");

		// Before the game starts, one silent copy of the muzzle particle is created and destroyed
		// after about one frame.
		if(!GameManager.Instance.GameStarted)
		{
			GameObject particle = (GameObject)GameObject.Instantiate(this._particleShoot);
			GameObject.Destroy(particle.GetComponent<AudioSource>());
			GameObject.Destroy(particle, 0.016f);
		}
	}



	void Awake()
	{
		this.FireRate       = 0.5f;
		this.Burst          = 3.0f;
        this.Cooldown       = 4.0f;
		this.BulletLife     = 2.0f;
		this.BulletSpeed	= 5.0f;
		this.BulletHoming   = 0.05f;
		this.BulletIntercept= false;
		this.TargetRange    = 50.0f;
		this.TargetArc		= 360;
		this.Damage         = 10;

        // These are four spreads of three shots, each at -15, 0, and +15 degrees around 0, 90,
        // 180, and -90.
        this.Multishots.Add(0f);
        this.Multishots.Add(15f);
        this.Multishots.Add(-15f);
        this.Multishots.Add(180f);
        this.Multishots.Add(195f);
        this.Multishots.Add(165f);
        this.Multishots.Add(90f);
        this.Multishots.Add(105f);
        this.Multishots.Add(75f);
        this.Multishots.Add(-90f);
        this.Multishots.Add(-75f);
        this.Multishots.Add(-105f);

		// There is one origin for each of the twelve angles, all at the drone's own position.
		this.ShotOrigin.Add(new Vector3( 0f, 0f, 0f));  // MuzzlePosition
		this.ShotOrigin.Add(new Vector3( 0f, 0f, 0f));  // MuzzlePosition
		this.ShotOrigin.Add(new Vector3( 0f, 0f, 0f));  // MuzzlePosition
		this.ShotOrigin.Add(new Vector3( 0f, 0f, 0f));  // MuzzlePosition
		this.ShotOrigin.Add(new Vector3( 0f, 0f, 0f));  // MuzzlePosition
		this.ShotOrigin.Add(new Vector3( 0f, 0f, 0f));  // MuzzlePosition
		this.ShotOrigin.Add(new Vector3( 0f, 0f, 0f));  // MuzzlePosition
		this.ShotOrigin.Add(new Vector3( 0f, 0f, 0f));  // MuzzlePosition
		this.ShotOrigin.Add(new Vector3( 0f, 0f, 0f));  // MuzzlePosition
		this.ShotOrigin.Add(new Vector3( 0f, 0f, 0f));  // MuzzlePosition
		this.ShotOrigin.Add(new Vector3( 0f, 0f, 0f));  // MuzzlePosition
		this.ShotOrigin.Add(new Vector3( 0f, 0f, 0f));  // MuzzlePosition

		base.Awake();

		// Both values are assigned after base.Awake, so they override whatever it set.
		this._shotDelay = 0.016f;
		this._shotClampAngle = 90f;
	}

	void Start()
	{
		base.Start();

		// Removing the handler before adding it keeps the event subscribed only once.
		this.gameObject.GetComponent<Entity>().EntityOnHealthDamage -= this.EntityOnHealthDamage;
		this.gameObject.GetComponent<Entity>().EntityOnHealthDamage += this.EntityOnHealthDamage;
	}

	void Update()
	{
	}

	void FixedUpdate()
	{
		if (this._isActive)
		{
			base.FixedUpdate();
		}
	}

	public override void OnBeforeShoot(Vector3 origin)
	{
		// The angle to the target is used only for the sign of its cosine. When the target is to
		// the left, the cosine is negative, so the muzzle's x offset is mirrored.
		float posx = this.gameObject.transform.position.x + this._spriteOffset.x;
		float posy = this.gameObject.transform.position.y + this._spriteOffset.y;
		Vector2 offset = TargetFunctions.getSpriteOffset(this._currentTarget);
		float targetX = this._currentTarget.transform.position.x + offset.x;
		float targetY = this._currentTarget.transform.position.y + offset.y;
		float angle = Mathf.Atan2(targetY - posy, targetX - posx);

		posx = this._spriteOffset.x + origin.x * Mathf.Sign(Mathf.Cos(angle));
		posy = this._spriteOffset.y + origin.y;
		GameObject particle = GameObject.Instantiate(this._particleShoot) as GameObject;
		particle.transform.SetParent(this.gameObject.transform);
		particle.transform.localPosition = new Vector3(posx, posy);
		particle.name = "EnemyShootParticle";

		ParticleSystem par = particle.GetComponent<ParticleSystem>();
		par.Play();
		par.GetComponent<Renderer>().sortingLayerName = "Animations";
		particle.AddComponent<ParticleAutoDestroy>();
		
		//Plays attack anim only if burst is 0
		if (this._currentBurst == 0) 
		{
			this.PlayShootAnimator ("Attack2");
		}
	}

	protected override void modifyBullet(GameObject bullet)
	{
        // The bullet is turned a quarter turn (pi/2) clockwise and the matching -90 sprite angle
        // is recorded.
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
		Bullet b = bullet.GetComponent<Bullet>();
		b.SpriteAngle = -90;
		b.SprRenderer.sprite = this._spriteBullet;
		b.Anim.enabled = true;
		b.Anim.runtimeAnimatorController = this._bulletAnimator;
		b.ParticleSmoke.Stop();
		b.ParticleSmoke.Clear();
		b.ParticleTrail.Stop();
		b.ParticleTrail.Clear();
		bullet.gameObject.SetScale(1.5f, 1.5f, 1.5f);
		AudioManager.Instance.PlayOneShot(this._fireAudio, 0.5f);
		bullet.AddComponent<FlashSpriteColor>();

        //Play Animator closure 0.7 secs after last burst
        if(this._currentBurst == this.Burst)
        {
            LeanTween.delayedCall(this.gameObject, 0.7f, () =>
            {
                this.PlayShootAnimator("Close");
            });
        }
	}

	public override void OnAfterShoot()
	{
		this.PlayShootAnimator("Close");
	}

	public override void EntityOnHealthDamage(Bullet bullet)
	{
		//Doesn't need function. It is hit event.
	}

	/// <summary>
	/// Cuts the clamp angle from 90 to 5 and triples the cooldown from 4 to 12.
	/// </summary>
	public void NoClamp()
	{
        this._shotClampAngle = 5f;
        this.Cooldown = 12;
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		DoKnockback(bullet.gameObject, unit, 4, 4, 0.3f);
	}
}
