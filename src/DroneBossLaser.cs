/*
 * Fires the drone boss's single-muzzle laser through ShootBase, restyling each bullet as a
 * stretched red beam. Unlike the all-direction attack, it starts active, so the base cycle runs
 * from the first FixedUpdate until Activate(false) stops it. Activate also resets the cycle so it
 * restarts from a full cooldown. OnBeforeShoot places the muzzle particle and plays the charge
 * animation, while modifyBullet recolors and stretches the projectile and flashes the boss. The
 * public OnLaser methods switch between the laser animation states by name.
 */
using UnityEngine;

public class DroneBossLaser : ShootBase
{
	private Sprite _spriteBullet = null;
	private Object _particleShoot = null;
    /// <summary>
    /// True from the start, so the laser fires until Activate(false) is called.
    /// </summary>
    private bool _isActive = true;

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

		this._bulletAnimator = AssetManager.Instance.LoadRuntimeAnimatorController("Particles/projectile_blue2/Sniper_Bullet");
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
		this.FireRate       = 0.6f;
		this.Burst          = 3f;
        this.Cooldown       = 3.0f;
		this.BulletLife     = 4.0f;
		this.BulletSpeed	= 10.0f;
		// With homing at zero, the beam travels straight along the aim taken when it was fired.
		this.BulletHoming   = 0f;
		this.BulletIntercept= false;
		this.TargetRange    = 50.0f;
		this.TargetArc		= 360;
		this.Damage         = 10;

        // A single origin at the drone's center, so each shot fires one bullet.
        this.ShotOrigin.Add(new Vector3(0f, 0f, 0f));  // MuzzlePosition

		base.Awake();

		// Assigned after base.Awake so this value overrides whatever the base set.
		this._shotDelay = 0.30f;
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
		if(this._isActive)
		{
			base.FixedUpdate();
		}
	}

	public override void OnBeforeShoot(Vector3 origin)
	{
		float posx = this.gameObject.transform.position.x + this._spriteOffset.x;
		float posy = this.gameObject.transform.position.y + this._spriteOffset.y;
		Vector2 offset = TargetFunctions.getSpriteOffset(this._currentTarget);
		float targetX = this._currentTarget.transform.position.x + offset.x;
		float targetY = this._currentTarget.transform.position.y + offset.y;
		float angle = Mathf.Atan2(targetY - posy, targetX - posx);

		// Only the sign of the cosine matters here; a target to the left mirrors the muzzle's x
		// offset.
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
		this.PlayShootAnimator ("Attack1");
	}

	protected override void modifyBullet(GameObject bullet)
	{
        GameObject glow = bullet.transform.Find("Glow").gameObject;
        // The glow child, found by name, is set to black at alpha 128 and a scale of 1.
        glow.SetColor(0,0,0,128);
        glow.SetScale(1,1,1);
        bullet.transform.RotateAroundLocal(Vector3.forward, -Mathf.PI / 2);
        //Turns bullets into Lazers
        Bullet b = bullet.GetComponent<Bullet>();
		b.SpriteAngle = -90;
		b.SprRenderer.sprite = this._spriteBullet;
		b.Anim.enabled = true;
		b.Anim.runtimeAnimatorController = this._bulletAnimator;
		//Setting trail particles red
        ParticleSystem bs = b.ParticleSmoke;
        var smoke = bs.emission;
        // The smoke trail emits 16 particles, red in color, with a 0.85 lifetime and 1.5 start
        // size; the main trail is also tinted red.
        smoke.rate = new ParticleSystem.MinMaxCurve(16f);
        bs.startColor = new Color(1f, 0, 0, 1);
        bs.startLifetime = 0.85f;
        bs.startSize = 1.5f;
        b.ParticleTrail.startColor = new Color(1f, 0,0,1);
        //Strech lazer
		bullet.gameObject.SetScale(1.5f, 2, 1);
		AudioManager.Instance.PlayOneShot(this._fireAudio, 0.5f);
		// The flash component is added to the boss itself, not the bullet, and lasts 0.4 seconds
		// for each shot.
		base.gameObject.AddComponent<FlashSpriteColor>().SetDuration(0.4f);
	}

	/// <summary>
	/// Left empty, so this class plays no close animation after a shot; only OnLaserEnd plays
	/// "Close".
	/// </summary>
	public override void OnAfterShoot()
	{
	}

	public override void EntityOnHealthDamage(Bullet bullet)
	{
		//Doesn't need function. It is hit event.
	}

    /// <summary>
    /// Drone boss main laser animations
    /// Attack1: charging laser
    /// Attack2_Idle: active laser body
    /// Close: drone is calm
    /// </summary>
    public void OnLaserFire()
    {
        this.PlayShootAnimator("Attack2_Idle");
    }

    public void OnLaserCharge()
    {
        this.PlayShootAnimator("Attack1");
    }

    public void OnLaserEnd()
    {
        this.PlayShootAnimator("Close");
    }

	public override void OnUnitHit(Bullet bullet, GameObject unit)
	{
		DoKnockback(bullet.gameObject, unit, 4, 4, 0.3f);
	}
}
