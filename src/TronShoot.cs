/*
 * Configures a bouncing projectile weapon on top of ShootBase. Awake sets base stats and flag
 * upgrades before base.Awake, and Start adds level-scaled upgrades after base.Start. modifyBullet
 * styles each fired bullet and, shortly after firing, makes it bounce off obstacles. Unit hits
 * spawn a red impact and knock the unit back, and each bounce or cover hit costs the bullet one
 * HP.
 */
using UnityEngine;

public class TronShoot : ShootBase {

	protected override void preloadVirtual(){
		_fireAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile");
		_hitAudio = (AudioClip)AssetManager.Instance.Load("Audio/missile_hit");
		sr = GOMacros.loadSpritefromAtlas(this, "Atlases/Projectiles", "projectile_tron");
		_impactMaterial = AssetManager.Instance.LoadMaterial("Particles/asset_tank_impact");
		_particleHit = AssetManager.Instance.Load("Particles/AlienImpact");
		// Before the game starts, one impact particle is spawned with its AudioSource removed, so
		// it plays silently, and it is destroyed after 0.016 s.
		if(!GameManager.Instance.GameStarted){
			GameObject particle = (GameObject)Instantiate(_particleHit);
			Destroy(particle.GetComponent<AudioSource>());
			Destroy(particle, 0.016f);
		}
	}

	Object _particleHit;

	void Awake()
	{
		FireRate = 0.45f;
		Burst = 1;
		Cooldown = 1.5f;
		BulletLife = 5f;
		BulletSpeed = 15f;
		BulletHoming = 0;
		BulletHP = 4;
		BulletIntercept = false;
		TargetRange = 8;
		TargetArc = 120;
		Damage = 4;
		
		ShotOrigin.Add(new Vector3(0.5f,-0.8f, 0));
		
		// Slots 0 and 1 act as flags: any level adds 5 s of bullet life or 4 bullet HP.
		if(SaveManager.Instance.GetUpgradeForUnit(13, 0)>0){BulletLife += 5f;}
		if(SaveManager.Instance.GetUpgradeForUnit(13, 1)>0){BulletHP += 4;}

		base.Awake ();

		//SET SHOT DELAY
		_shotDelay = 0.16f;
	}

	// Use this for initialization
	void Start ()
	{
		base.Start ();
		// Scales with upgrade level. Level 2 in slot 3 raises Damage from 4 to 8, and level 3 in
		// slot 6 adds 3 range and 0.3 s of life. ResetEntity runs after the shield and health
		// changes.
		Damage 							+= 2*(SaveManager.Instance.GetUpgradeForUnit(13, 3));
		gameObject.GetComponent<Entity>().shield += 3*(SaveManager.Instance.GetUpgradeForUnit(13, 4));
		gameObject.GetComponent<Entity>().health += 3*(SaveManager.Instance.GetUpgradeForUnit(13, 5));
		TargetRange 					+= 1*(SaveManager.Instance.GetUpgradeForUnit(13, 6));
		BulletLife 						+= 0.1f*(SaveManager.Instance.GetUpgradeForUnit(13, 6));

		gameObject.GetComponent<Entity>().ResetEntity();
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	void FixedUpdate ()
	{
		base.FixedUpdate ();
	}

	protected override void modifyBullet(GameObject bullet){
		AudioManager.Instance.PlayOneShot(_fireAudio, 0.5f);
		bullet.transform.RotateAroundLocal(Vector3.forward, -1.5707963267948966f);		//-PI/2
		Bullet b = bullet.GetComponent<Bullet>();
		b.SpriteAngle = -90f;
		b.SprRenderer.sprite = sr;

		ParticleSystem ps = b.ParticleSmoke;
		ParticleSystem.EmissionModule emm = ps.emission;
		emm.rate = new ParticleSystem.MinMaxCurve(18f);
		ps.startColor = new Color(1,0,0,1);
		ps.startLifetime = 2f;
		ps.startSize = 1.25f;
		b.ParticleTrail.startColor = new Color(1,0,0,1);

		gameObject.GetComponent<CharControl>().AnimateSpriteShoot();

		// INIT BULLET SIZE //
		Vector2 bsize = bullet.GetComponent<SpriteRenderer>().sprite.bounds.size;
		bullet.GetComponent<BoxCollider2D>().size = new Vector2(1f,0.25f);
		GameObject glow = bullet.transform.Find("Glow").gameObject;
		GOMacros.SetColor(glow, 255,0,0,128);
		GOMacros.SetScale(glow, 1,1,1);
		GOMacros.SetScale(bullet, 1.33f,1.33f,1.33f);

		CollisionControl2D cc = bullet.GetComponent<CollisionControl2D>();
		// After 0.08 s, the bullet collides only with Obstacles and bounces fully with no
		// friction. OnBulletBounce later widens this mask.
		LeanTween.delayedCall(gameObject, 0.08f, delegate(){
			int mask = (1<<LayerMask.NameToLayer("Obstacles"));
			cc.CollisionMask = mask;
			cc.bounce = 1;
			cc.friction = 0;
		});
	}

	public override void OnUnitHit(Bullet bullet, GameObject unit){
		GameObject explosion = Instantiate(_particleHit, bullet.gameObject.transform.position, bullet.gameObject.transform.rotation) as GameObject;
		explosion.transform.SetParent (GameObject.Find("GameStage").transform);
		explosion.name = "BulletDestroyParticle";
		ParticleSystem particle = explosion.GetComponent<ParticleSystem>();
		ModifyImpact(particle);
		particle.Play();
		particle.GetComponent<Renderer>().sortingLayerName = "Animations"; 

		//ADD PARTICLE DESTROYER
		explosion.AddComponent<ParticleAutoDestroy>();
		DoKnockback(bullet.gameObject, unit, 4f, 4f, 0.1f);
	}

	public override void OnBulletHit(Bullet bullet, GameObject target){
	}

	/// <summary>
	/// Cover hits go through the bounce path, so they cost HP and widen the mask the same way.
	/// </summary>
	public override void OnDestHit(Bullet bullet, GameObject cover){
		OnBulletBounce(bullet);
	}

	public override void OnBulletDestroyed(Bullet bullet){
	}

	public override void ModifyImpact(ParticleSystem particle){
		particle.startSize = 2;
		particle.gameObject.GetComponentInChildren<ParticleSystemRenderer>().material = _impactMaterial;
		ParticleSystem.TextureSheetAnimationModule textureSheet = particle.textureSheetAnimation;
		textureSheet.numTilesX = 3;
		textureSheet.numTilesY = 3;

		ParticleSystem.ColorOverLifetimeModule col = particle.gameObject.transform.Find("Sparks").GetComponent<ParticleSystem>().colorOverLifetime;
		Gradient g = new Gradient();
		// Sparks stay red and fade from opaque to transparent over their lifetime.
		g.SetKeys(new GradientColorKey[] { new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.red, 1.0f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });
		col.color = new ParticleSystem.MinMaxGradient(g);
	}


	public override void OnBulletBounce(Bullet bullet){

		CollisionControl2D cc = bullet.GetComponent<CollisionControl2D>();
		// With slot 2, each call adds 6, so a bullet at 4 damage reaches 10 after one bounce and
		// 16 after two.
		if(SaveManager.Instance.GetUpgradeForUnit(13, 2)>0){
			bullet.Damage+=6;
		}
		int mask = (1<<LayerMask.NameToLayer("Obstacles"));
		mask |= (1<<LayerMask.NameToLayer("Players"));
		mask |= (1<<LayerMask.NameToLayer("Destructibles"));
		cc.CollisionMask = mask;
		
		bullet.HP--;
		bullet.RefreshTargets();
		// One HP is lost per call: a bullet with HP 4 is destroyed on its fourth call, or its
		// eighth with the slot 1 upgrade.
		if(bullet.HP<=0){
			bullet.DetachParticle();
			Destroy(bullet.gameObject);
		}
	}

}
