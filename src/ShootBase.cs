/*
 * Runs an auto-targeting gun on the object it sits on. Every 0.16 s, while no target is held and
 * the main camera is within 30 units, a coroutine calls ShootUpdate, which searches through
 * checkRange and loopColliders. FixedUpdate then runs the fire-rate, burst and cooldown timers
 * against the held target. Each shot goes through reCheckTarget, then doShots, then singleShot or
 * the multi coroutine, after a delay. Final stats are the base properties combined with the
 * object's BuffList, and subclasses hook in through the virtual methods. Start loads assets and
 * builds the cooldown bar before the coroutine begins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShootBase : MonoBehaviour, IPreloadable {

#region Fields

	/// <summary>
	/// The main camera, found by tag and looked up again by both loops whenever it is null;
	/// distance to it decides whether any searching or firing happens.
	/// </summary>
	private GameObject _camera;

	/// <summary>
	/// A CloneNumber other than -1 marks this shooter as a clone, whose cooldown bar FixedUpdate
	/// blanks.
	/// </summary>
	private CharControl _charControl;

	protected Sprite sr;

	protected BuffList _buffList;

	protected int _upgradeLevel;

	/// <summary>
	/// Handle to the running search coroutine, so Reinitialize and StopShootUpdateRoutine can stop
	/// it.
	/// </summary>
	protected Coroutine _shootUpdate;

	/// <summary>
	/// Set only at the end of Start; Reinitialize does nothing before then because the bar and
	/// coroutine do not exist yet.
	/// </summary>
	protected bool _didStart;

	/// <summary>
	/// Loop condition of ShootUpdateRoutine; nothing in this class sets it back to true, so after
	/// StopShootUpdateRoutine a Reinitialize starts a routine that ends at once.
	/// </summary>
	protected bool _autofire = true;

	/// <summary>
	/// Timers: rate counts up to TotalFireRate and a shot may fire once it gets there; burst counts
	/// shots and starts the cooldown when it reaches TotalBurst. Example with FireRate 0.5, Burst
	/// 3, Cooldown 2 and no buffs: three shots 0.5 s apart, then 2 s of cooldown, then the next
	/// shot at once.
	/// </summary>
	protected GameObject _currentTarget;
	protected float _currentRate;
	protected float _currentBurst;
	protected float _currentCooldown;
	
	/// <summary>
	/// Idle seconds with no target, added in 0.16 s steps by ShootUpdate; at 3 or more the weapon
	/// refills.
	/// </summary>
	protected float _resetCounter;
	/// <summary>
	/// Seconds between doShots deciding to fire and the bullet appearing.
	/// </summary>
	protected float _shotDelay;

	/// <summary>
	/// Angle snap step and forward arc limit in degrees for singleShot; Awake sets both to 0, which
	/// switches both off.
	/// </summary>
	protected float _shotClampAngle;
	protected float _shotClampArc;

	/// <summary>
	/// Offset from the transform to the sprite centre, used as the firing point; read once in
	/// Start.
	/// </summary>
	protected Vector2 _spriteOffset;
	
	protected Object _bulletPrefab;
	protected GameObject _cooldownBar;
	protected LifebarScript _cooldownBarScript;
	protected AudioClip _fireAudio;
	protected AudioClip _hitAudio;
	
	protected RuntimeAnimatorController _bulletAnimator;
	protected Material _impactMaterial;

	protected Object _explodeParticle;
	protected Object _reticle;
	protected Object _bar;

	protected Object _alienImpact;
	protected Object _enemyImpact;

#endregion

#region Members

	public float FireRate {get;set;}
	public float Burst {get;set;}
	public float Cooldown {get;set;}
	public float BulletLife {get;set;}
	public float BulletSpeed {get;set;}
	public float BulletHoming {get;set;}
	public float BulletRecoil {get;set;}
	public bool BulletDeflect {get;set;}
	public float TargetRange {get;set;}
	protected float TargetArc {get;set;}
	public int Damage {get;set;}
	public bool BulletIntercept {get;set;} = true;
	protected int BulletHP {get;set;} = 1;

	/// <summary>
	/// Multishots holds per-bullet angle offsets in degrees. Multidelays holds per-bullet waits
	/// with the same index. ShotOrigin holds per-bullet spawn offsets whose x is mirrored by
	/// facing. Index 0 of ShotOrigin is also used for a single shot.
	/// </summary>
	protected List<float> Multishots {get;set;} = new List<float>();
	protected List<float> Multidelays {get;set;} = new List<float>();
	protected List<Vector3> ShotOrigin {get;set;} = new List<Vector3>();

	protected AnimatorBase _animationRig;

#endregion

#region Overriden

	/// <summary>
	/// Loads every prefab the gun needs. The bullet is spawned hidden and destroyed straight away.
	/// Before the game starts, the bar, the impacts and the reticle are also spawned, with their
	/// AudioSources removed so they stay silent, and destroyed after 0.016 s. preloadVirtual runs
	/// last so subclasses can load their own assets.
	/// </summary>
	public void PreloadAssets() {
		_bulletPrefab = AssetManager.Instance.Load("Bullet");
		_bar = AssetManager.Instance.Load("Sprites/Lifebar/Lifebar");
		_reticle = AssetManager.Instance.Load("Sprites/Reticle/Reticle");
		_alienImpact = AssetManager.Instance.Load("Particles/AlienImpact");
		_enemyImpact = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");

		GameObject g = (GameObject)Instantiate(_bulletPrefab);
		g.SetVisible(false);
		Destroy(g);

		if (!GameManager.Instance.GameStarted) {
			GameObject barCopy = (GameObject)Instantiate(_bar);
			Destroy(barCopy, 0.016f);
			g = (GameObject)Instantiate(_alienImpact);
			Destroy(g.GetComponent<AudioSource>());
			Destroy(g, 0.016f);
			g = (GameObject)Instantiate(_enemyImpact);
			Destroy(g.GetComponent<AudioSource>());
			Destroy(g, 0.016f);
			g = (GameObject)Instantiate(_reticle);
			Destroy(g.GetComponent<AudioSource>());
			Destroy(g, 0.016f);
		}

		preloadVirtual();
	}

	protected virtual void preloadVirtual() {}
	
	/// <summary>
	/// Timers start from the FireRate and Cooldown values present at Awake, so the first burst is
	/// not held back by a cooldown.
	/// </summary>
	protected void Awake() {
		_currentTarget = null;

		_currentRate = FireRate;
		_currentBurst = 0;
		_currentCooldown = Cooldown;

		_cooldownBar = null;

		_shotDelay = 1f;

		_shotClampAngle = 0;
		_shotClampArc = 0;

		_camera = GameObject.FindGameObjectWithTag("MainCamera");
	}
	
	/// <summary>
	/// PreloadAssets must run first, because _bar is instantiated below and the impact particles
	/// are chosen from loaded assets. A "CooldownBar" child that already exists is reused rather
	/// than duplicated. The object must have an Entity component, since its damage and death events
	/// are subscribed here.
	/// </summary>
	protected void Start () {
		PreloadAssets();

		_spriteOffset = TargetFunctions.getSpriteOffset(gameObject);

		_buffList = GetComponent<BuffList>();

		_animationRig = GetComponent<AnimatorBase>();

		_charControl = gameObject.GetComponent<CharControl>();

		//create cooldown bar

		Transform existingBar = gameObject.transform.Find("CooldownBar");
		if (existingBar == null) {
			_cooldownBar = (GameObject)Instantiate(_bar);
			_cooldownBar.name = "CooldownBar";

			_cooldownBar.transform.SetParent(gameObject.transform);
		}
		else {
			_cooldownBar = existingBar.gameObject;
		}

		_cooldownBarScript = _cooldownBar.GetComponent<LifebarScript>();

		initCooldownBar();

		// bullet impact
		if (gameObject.tag == "Player") {
			_explodeParticle = _alienImpact;
		}
		else {
			_explodeParticle = _enemyImpact;
		}

		_shootUpdate = StartCoroutine(ShootUpdateRoutine());

		_didStart = true;

		gameObject.GetComponent<Entity>().EntityOnHealthDamage += EntityOnHealthDamage;
		gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
	}

	/// <summary>
	/// Re-applies the bar setup and restarts the search coroutine from scratch.
	/// </summary>
	public void Reinitialize() {
		if (_didStart) {
			initCooldownBar();

			if (_shootUpdate != null)
				StopCoroutine(_shootUpdate);

			_shootUpdate = StartCoroutine(ShootUpdateRoutine());
		}
	}

	public void StopShootUpdateRoutine() {
		_autofire = false;

		if (_shootUpdate != null)
			StopCoroutine(_shootUpdate);
	}

	public GameObject GetCurrentTarget() {
		return _currentTarget;
	}
	
#endregion

#region Private

	/// <summary>
	/// Player-tagged shooters get a visible half-scale bar below the sprite, with recoloured bars
	/// and the SH and HP children hidden; Enemy-tagged shooters have the bar hidden; other tags are
	/// left unchanged.
	/// </summary>
	private void initCooldownBar() {
		if (gameObject.tag == "Player") {
			_cooldownBar.SetVisible(true);
			_cooldownBar.SetScale(0.5f, 0.5f, 1);
			_cooldownBar.transform.localPosition = new Vector3(0, -0.9000001f, 0);

			//colors
			(_cooldownBar.transform.Find("Anchor_H").transform.Find("HP").gameObject).SetColor(0, 255, 255, 255);
			(_cooldownBar.transform.Find("Anchor_S").transform.Find("Shield").gameObject).SetColor(255, 255, 255, 255);

			_cooldownBar.transform.Find("SH").gameObject.SetActive(false);
			_cooldownBar.transform.Find("HP").gameObject.SetActive(false);
		}
		if (gameObject.tag == "Enemy") {
			if (_cooldownBar!=null && _cooldownBar.activeSelf)
				_cooldownBar.SetActive(false);
		}
	}

	/// <summary>
	/// Runs target search on a fixed 0.16 s tick rather than every frame, and passes the same 0.16
	/// as the elapsed time.
	/// </summary>
	private IEnumerator ShootUpdateRoutine() {
		while (_autofire) {
			// do this instead of FindWithTag in Update to minimize updates
			if (_camera == null) {
				_camera = GameObject.FindGameObjectWithTag("MainCamera");
			}

			if (enabled && gameObject.getDistanceTo(_camera) <= 30.0f) {
				ShootUpdate (0.16f);
			}

			yield return new WaitForSeconds(0.16f);
		}
	}

	/// <summary>
	/// Acts only while no target is held. With no target, the rate is kept full so that the first
	/// shot after acquiring one fires at once. After 3 idle seconds (19 ticks of 0.16 = 3.04) the
	/// cooldown finishes in 0.16 s steps while the burst is held full, and then the burst resets to
	/// 0, which restores full ammo.
	/// </summary>
	private void ShootUpdate (float deltaTime) {
		if(_currentTarget==null){
			checkRange();
			if (_currentTarget==null) {
				_currentRate = TotalFireRate();
				_resetCounter += deltaTime;
			}
			else _resetCounter = 0;
			if (_resetCounter >= 3) {
				if (_currentCooldown<TotalCooldown()) {
					_currentCooldown+=deltaTime;
					_currentBurst = TotalBurst();
					_currentRate = TotalFireRate();
				}
				else {
					_resetCounter = 0;
					_currentBurst = 0;
					_currentRate = TotalFireRate();
				}
			}
		}
	}
	
	
	/// <summary>
	/// Skipped when the first child Renderer is off-screen or the camera is 30 units or more away;
	/// at exactly 30 the coroutine still searches but nothing fires.
	/// </summary>
	protected void FixedUpdate () {
		// do this instead of FindWithTag in Update to minimize updates
		if (_camera == null) {
			_camera = GameObject.FindGameObjectWithTag("MainCamera");
		}

		if (!gameObject.GetComponentInChildren<Renderer>().isVisible || gameObject.getDistanceTo(_camera) >= 30.0f) {
			return;
		}

		bool clone = false;
		if (_charControl!=null) {
			clone = (_charControl.CloneNumber!=-1);
		}

		//CooldownBar
		if (gameObject.tag == "Player" && !clone) {
			_cooldownBar.SetScale(0.5f, 0.5f, 1);

			if (_currentCooldown<TotalCooldown())
				_cooldownBarScript.RefreshDisplay(0, Mathf.Min(_currentCooldown / TotalCooldown(), 1));
			else _cooldownBarScript.RefreshDisplay(0, 0);

			if (_currentCooldown<=0 || _currentCooldown>=TotalCooldown())
				_cooldownBarScript.RefreshAmmo((int)(Burst-_currentBurst));
			else _cooldownBarScript.RefreshAmmo(0);
		}

		if (clone) {
			_cooldownBarScript.RefreshAmmo(0);
			_cooldownBarScript.RefreshDisplay(0, 0);
		}

		if (_cooldownBar!=null && gameObject.tag == "Enemy") {
			if (_cooldownBar.activeSelf)
				_cooldownBar.SetActive(false);
		}

		//try do easy shots first
		if(_currentTarget){
			_resetCounter = 0;
			if(_currentBurst < TotalBurst()){
				if(_currentRate < TotalFireRate()) {
					_currentRate += Time.fixedDeltaTime;
				}
				else {
					// reCheckTarget may clear the target; doShots then returns false, the counters
					// stay put, and ShootUpdate searches again on its next tick.
					reCheckTarget();
					if(doShots()) {
						_currentRate = 0;
						_currentCooldown = 0;
						_currentBurst ++;
							}
				} 
			}
			else {
				if( _currentCooldown < TotalCooldown()){
					_currentCooldown += Time.fixedDeltaTime;
				}
				else {
					// The rate is set full so the first shot of the next burst needs no wait.
					_currentBurst = 0;
					_currentRate = TotalFireRate();
					OnAfterShoot();
				}
			} 
		}
	}
	
	/// <summary>
	/// Considers only BoxCollider2D hits and measures the angle and distance to each sprite centre.
	/// When wall-sticking outside the "Shoot" animation state, the arc test is run on the angle
	/// turned by 180°. Each collider that passes overwrites _currentTarget, so the last passing one
	/// in the array is kept, and a reticle is attempted for each.
	/// </summary>
	private void loopColliders(float sourceX, float sourceY, Collider2D[] collides) {
		foreach( Collider2D c in collides ){
			if(c as BoxCollider2D) {
				Vector2 offset = TargetFunctions.getSpriteOffset(c.gameObject);
				float targetX = c.gameObject.transform.position.x + offset.x;
				float targetY = c.gameObject.transform.position.y + offset.y;
				
				float rotationAngle = Mathf.Atan2(targetY - sourceY, targetX - sourceX);
				float relDeg = Mathf.Rad2Deg * rotationAngle;

				float runningDistance = Mathf.Sqrt(Mathf.Pow(targetY - sourceY, 2) + Mathf.Pow(targetX - sourceX, 2));
				bool los = TargetFunctions.checkLineOfSight(gameObject, c, new Vector2(sourceX, sourceY), relDeg, runningDistance);
				// bullets aren't affected by cover
				los = los || c.GetComponent<Bullet>() != null;

				
				
				bool validTarget = TargetFunctions.isValidTarget(gameObject,c, BulletDeflect);
				CharControl charCon = gameObject.GetComponent<CharControl>();
				bool validAngle = TargetFunctions.isValidAngle(gameObject, relDeg, TargetArc);
				if(charCon!=null && charCon.WallStick && !_animationRig.IsCurrentStateName("Shoot"))
					validAngle = TargetFunctions.isValidAngle(gameObject, relDeg + 180, TargetArc);
				if(validTarget && validAngle && los) {
					Debug.DrawRay(new Vector3(sourceX, sourceY, 0), new Vector3(Mathf.Cos(rotationAngle)*runningDistance, Mathf.Sin(rotationAngle)*runningDistance, 0), Color.white, 0.25f);
					_currentTarget = c.gameObject;

					//start fire rate timer only when bursts are 0
					if (_currentBurst == 0) {
						_currentRate = TotalFireRate();
					}

					addReticle();
				}
			}			
		}
	}
	
	/// <summary>
	/// Units on the target mask are searched first; the Bullets layer is searched only when that
	/// finds nothing, so units take priority over bullets.
	/// </summary>
	private void checkRange() {		
		float sourceX = gameObject.transform.position.x + _spriteOffset.x;
		float sourceY = gameObject.transform.position.y + _spriteOffset.y;
		int layerMask;
		layerMask = TargetFunctions.getTargetMask(gameObject);
		float checkRange = TargetRange;

		Collider2D[] collides = Physics2D.OverlapCircleAll(new Vector2(sourceX, sourceY), checkRange, layerMask);
		loopColliders(sourceX, sourceY, collides);
		
		if(_currentTarget==null){
			Collider2D[] bullets = Physics2D.OverlapCircleAll(new Vector2(sourceX, sourceY), checkRange, 1 << LayerMask.NameToLayer("Bullets"));
			loopColliders(sourceX, sourceY, bullets);
		}
	}
	
	/// <summary>
	/// Keeps the target until it is beyond TargetRange + 2 (range 8 keeps it out to 10), leaves
	/// line of sight, or leaves the arc. It also drops a target that is a disabled Entity with
	/// health 0 or less and is not a bullet. FixedUpdate ignores the return value and relies on
	/// doShots' null check instead.
	/// </summary>
	private bool reCheckTarget () {
		float sourceX = gameObject.transform.position.x + _spriteOffset.x;
		float sourceY = gameObject.transform.position.y + _spriteOffset.y;
		Vector2 offset = TargetFunctions.getSpriteOffset(_currentTarget);
		float targetX = _currentTarget.transform.position.x + offset.x;
		float targetY = _currentTarget.transform.position.y + offset.y;
		float rotationAngle = Mathf.Atan2(targetY - sourceY, targetX - sourceX);
		float runningDistance = Mathf.Sqrt(Mathf.Pow(targetY - sourceY, 2) + Mathf.Pow(targetX - sourceX, 2));
		float unitVectorX = Mathf.Cos(rotationAngle);
		float unitVectorY = Mathf.Sin(rotationAngle);
		float relDeg = Mathf.Rad2Deg * rotationAngle;

		bool los = TargetFunctions.checkLineOfSight(gameObject, _currentTarget.GetComponent<Collider2D>(), new Vector2(sourceX, sourceY), relDeg, runningDistance);
		// bullets aren't affected by cover
		los = los || _currentTarget.GetComponent<Bullet>();
		
		CharControl charCon = gameObject.GetComponent<CharControl>();
		bool validAngle = TargetFunctions.isValidAngle(gameObject, relDeg, TargetArc);
		if(charCon!=null && charCon.WallStick && !_animationRig.IsCurrentStateName("Shoot"))
			validAngle = TargetFunctions.isValidAngle(gameObject, relDeg + 180, TargetArc);
		if(runningDistance > TargetRange + 2 || !los || !validAngle){
			removeReticle();
			_currentTarget = null;
			return false;
		}
		else {
			Entity entity = _currentTarget.GetComponent<Entity>();
			Bullet bullet = _currentTarget.GetComponent<Bullet>();
			if(entity && entity.GetHealth() <= 0 && !entity.enabled && bullet == null){
				removeReticle();
				_currentTarget = null;
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Refuses a bullet target whose Entity has no health left. The target position is captured
	/// now, so bullets aim where the target was at the trigger, not after the delay. Returns true
	/// once the shot is scheduled, so the counters advance before the bullet exists.
	/// </summary>
	protected virtual bool doShots() {
		if(_currentTarget==null) return false;
		if(_currentTarget.GetComponent<Bullet>()!=null && _currentTarget.GetComponent<Entity>()!=null && _currentTarget.GetComponent<Entity>().GetHealth()<=0) return false;

		//Wait a sec
		float delay = _shotDelay;
		if (Multishots.Count==0) {
			OnBeforeShoot(ShotOrigin[0]);
			Vector3 targetLoc = _currentTarget.transform.position;
			LeanTween.delayedCall(gameObject, delay, () => {
				singleShot(0.0f,ShotOrigin[0], targetLoc);
				});
		}
		else StartCoroutine(multi(delay));
		return true;
	}
	
	/// <summary>
	/// Waits the delay, and longer while the component is disabled, then fires each entry in order.
	/// ShotOrigin, and Multidelays when it is non-empty, need at least Multishots.Count entries.
	/// </summary>
	private IEnumerator multi(float delay) {
		Vector3 targetLoc = _currentTarget.transform.position;
		OnBeforeShoot(ShotOrigin[0]);
		yield return new WaitForSeconds(delay);
		while (!enabled) {
			yield return new WaitForSeconds(delay);
		}

		for (int i=0;i<Multishots.Count;i++) {
			OnBeforeMulti(ShotOrigin[i]);
			if (Multidelays.Count>0) yield return new WaitForSeconds (Multidelays[i]);
			while (!enabled && Multidelays.Count>0) {
				yield return new WaitForSeconds (Multidelays[i]);
			}
			singleShot(Multishots[i], ShotOrigin[i],targetLoc);
		}
	}
	
	/// <summary>
	/// The angle is computed twice. The first pass, from the sprite centre, decides facing. The
	/// source is then shifted by origin with x mirrored when facing left, so origin (0.5, 0.2)
	/// becomes x −0.5 facing left, and the angle is recomputed from there.
	/// </summary>
	protected virtual void singleShot (float multi, Vector3 origin, Vector3 lastTargetLoc) {
		if (gameObject.GetComponent<Entity>() && gameObject.GetComponent<Entity>().IsDead()) {
			return;
		}

		float sourceX = gameObject.transform.position.x + _spriteOffset.x;
		float sourceY = gameObject.transform.position.y + _spriteOffset.y;
		Vector2 offset = TargetFunctions.getSpriteOffset(_currentTarget);
		float targetX = lastTargetLoc.x + offset.x;
		float targetY = lastTargetLoc.y + offset.y;
		float rotationAngle = Mathf.Atan2(targetY - sourceY, targetX - sourceX);
			
		sourceX = gameObject.transform.position.x + _spriteOffset.x + origin.x*Mathf.Sign(Mathf.Cos(rotationAngle));
		sourceY = gameObject.transform.position.y + _spriteOffset.y + origin.y;
		rotationAngle = Mathf.Atan2(targetY - sourceY, targetX - sourceX);
		
		//bullet can be snapped to set angles like 8-way
		if (_shotClampAngle!=0) {
			// Right-facing angles round down to a step and left-facing angles round up. With a
			// step of 45: 30° becomes 0°, and 100° (facing left) becomes ceil(2.22)×45 = 135°.
			rotationAngle = Mathf.Sign(Mathf.Cos(rotationAngle))>0?
				Mathf.Floor((Mathf.Rad2Deg*rotationAngle)/_shotClampAngle):
					Mathf.Ceil((Mathf.Rad2Deg*rotationAngle)/_shotClampAngle);
			rotationAngle *= _shotClampAngle;
			rotationAngle *= Mathf.Deg2Rad;
		}
		
		//bullet can also be locked to arc facing forward
		if (_shotClampArc != 0) {
			// Right-facing angles are clamped to [−arc, arc]. Left-facing angles are moved into
			// 0–360 and clamped around 180. With arc 30: −170° becomes 190° and stays; 120°
			// becomes 150°.
			float signCos = Mathf.Sign(Mathf.Cos(rotationAngle));
			rotationAngle *= Mathf.Rad2Deg;
			if (signCos>0) {
				rotationAngle = Mathf.Max(-_shotClampArc, rotationAngle);
				rotationAngle = Mathf.Min(_shotClampArc, rotationAngle);
			}
			else {
				if (rotationAngle<0) rotationAngle += 360;
				rotationAngle = Mathf.Max(180-_shotClampArc, rotationAngle);
				rotationAngle = Mathf.Min(180+_shotClampArc, rotationAngle);
			}
			rotationAngle *= Mathf.Deg2Rad;
		}
		
		
		// Mirrors the spread offset by facing, so +10° facing right becomes −10° facing left; a
		// random recoil of ±BulletRecoil degrees is then added.
		multi *= Mathf.Sign(Mathf.Cos(rotationAngle));
		rotationAngle += multi * Mathf.Deg2Rad;
		rotationAngle += Mathf.Deg2Rad * UnityEngine.Random.Range(-BulletRecoil, BulletRecoil);


		float runningDistance = Mathf.Sqrt(Mathf.Pow(targetY - sourceY, 2) + Mathf.Pow(targetX - sourceX, 2));
		float unitVectorX = Mathf.Cos(rotationAngle);
		float unitVectorY = Mathf.Sin(rotationAngle);


		//Generate bullet
		GameObject b = (GameObject)Instantiate(_bulletPrefab, new Vector3(sourceX, sourceY, 0f), transform.rotation);
		
		//put under gamestage
		b.transform.SetParent(GameObject.Find("GameStage").transform);

		//Rotate bullet
		b.transform.RotateAroundLocal(Vector3.forward, (rotationAngle+Mathf.PI/2));

        CollisionControl2D cc = b.GetComponent<CollisionControl2D>();
		Bullet bullet = b.GetComponent<Bullet>();
		
		// No gravity; velocity is the direction times TotalBulletSpeed at spawn time.
		cc.setUseGravity(false);
		cc.AddVelocity(new Vector3(unitVectorX * TotalBulletSpeed(), unitVectorY * TotalBulletSpeed(), 0));

		bullet.Source = gameObject;
		bullet.SourceShoot(this);
		bullet.TimeOut = BulletLife;
		
		// Damage and the other stats are copied at spawn; Target is whatever is held now, which
		// may differ from the target at the trigger or be null.
		bullet.Damage = TotalDamage();
		bullet.Target = _currentTarget;
		bullet.Homing = BulletHoming;
		bullet.Intercept = BulletIntercept;
		bullet.HP = BulletHP;
		bullet.Explosion = _explodeParticle;
		bullet.SfxExplode = _hitAudio;

		// modifyBullet runs after every default is set so subclasses can override them;
		// DidConsumeAmmo goes to this object's components and needs no receiver.
		modifyBullet(b);
		gameObject.SendMessage("DidConsumeAmmo", SendMessageOptions.DontRequireReceiver);
	}

	protected virtual void modifyBullet(GameObject bullet) {}

	public virtual void ModifyImpact(ParticleSystem particle) {
		// nothing
	}
	
#endregion

#region Reticle

	/// <summary>
	/// Adds at most one reticle per target, never for Enemy-tagged shooters, and only on targets
	/// with a LifebarScript child, whose lifebar is then shown.
	/// </summary>
	private void addReticle () {
		if(_currentTarget == null) return;
		if(_currentTarget.GetComponentInChildren<ReticleAnimations>() != null) return;
		if(gameObject.tag == "Enemy") return;
		if(_currentTarget.GetComponentInChildren<LifebarScript>() == null) return;
		GameObject r = (GameObject)Instantiate(_reticle);
		
		r.transform.SetParent(_currentTarget.transform);
		r.transform.localPosition = new Vector3(TargetFunctions.getSpriteOffset(_currentTarget).x, TargetFunctions.getSpriteOffset(_currentTarget).y);

		LifebarScript l = _currentTarget.GetComponentInChildren<LifebarScript>();
		if (l != null) l.SetVisible(true);
	}
	
	private void removeReticle () {
		if(_currentTarget == null) return;
		ReticleAnimations ra = _currentTarget.GetComponentInChildren<ReticleAnimations>();
		if(ra != null) {
			ra.RemoveSelf();
		}
	}
#endregion

#region Virtual Methods

	public virtual void OnUnitHit (Bullet bullet, GameObject unit) {}
	public virtual void OnBulletHit (Bullet bullet, GameObject target) {}
	/// <summary>
	/// The particle is detached before the bullet is destroyed; the explode sound plays at volume
	/// 0.3.
	/// </summary>
	public virtual void OnDestHit (Bullet bullet, GameObject cover) {
		bullet.HP = 0;
		bullet.DetachParticle();
		Destroy(bullet.gameObject);

		AudioManager.Instance.PlayOneShot(bullet.SfxExplode, 0.3f);
	}
	public virtual void OnBulletDestroyed (Bullet bullet) {}
	public virtual void OnBulletTimeout (Bullet bullet) {}
	public virtual void OnBeforeShoot (Vector3 origin) {}
	public virtual void OnBeforeMulti (Vector3 origin) {}
	public virtual void OnAfterShoot () {}
	public virtual void OnBulletBounce (Bullet bullet) {}
	public virtual void OnDoodHit (Bullet bullet, GameObject dest) {}
	public virtual void EntityOnHealthDamage(Bullet bullet) {
		DoHitStun();
	}

	/// <summary>
	/// Sets the burst full and the cooldown to 0, so the shooter must wait a whole TotalCooldown
	/// before firing again.
	/// </summary>
	public void DoHitStun() {
		_currentCooldown = 0;
		_currentBurst = Burst;
		_currentRate = TotalFireRate();
	}

	/// <summary>
	/// Disabling stops FixedUpdate, skips ShootUpdate in the coroutine and pauses multi; objects on
	/// the "Players" layer stay enabled.
	/// </summary>
	public virtual void EntityOnDeath(Bullet bullet) {
		if(gameObject.layer != LayerMask.NameToLayer("Players")){
			enabled = false;
		}
	}

	public void PlayShootAnimator(string name) {
		// Needs an Entity component when an animation rig exists.
		if (_animationRig && !gameObject.GetComponent<Entity>().IsDead()) {
			_animationRig.Play(name);
		}
	}
#endregion

#region Stats


	//Get total weapon stats from buffs 
	public float TotalFireRate() {
		// Buffs shorten the interval, floored at 0.125 s: FireRate 0.5 with a buff of 0.6 gives
		// 0.125.
		if (_buffList == null) {
			return FireRate;
		}
		else {
			return Mathf.Max(0.125f, FireRate - _buffList.TotalFireRate());
		}
	}

	public float TotalBurst() {
		return Burst;
	}

	public float TotalCooldown() {
		if (_buffList == null) {
			return Cooldown;
		}
		else {
			// Buffs are added, and the result is never shorter than TotalFireRate: Cooldown 1,
			// buff −0.8 and rate 0.5 give max(0.2, 0.5) = 0.5.
			return Mathf.Max(Cooldown + _buffList.TotalCooldown(), TotalFireRate());
		}
	}

	public float TotalBulletLife() {
		return BulletLife;
	}

	public float TotalBulletSpeed() {
		if (_buffList == null) {
			return BulletSpeed;
		}
		else {
			return BulletSpeed + _buffList.TotalBulletSpeed();
		}
	}

	public float TotalBulletHoming() {
		return BulletHoming;
	}

	public float TotalBulletRecoil() {
		return BulletRecoil;
	}

	public float TotalTargetRange() {
		return TargetRange;
	}

	public float TotalTargetArc() {
		return TargetArc;
	}

	public int TotalDamage() {
		if (_buffList == null) {
			return Damage;
		}
		else {
			// The buff is cast to int, which truncates, so 2.7 adds 2.
			return Damage + (int)_buffList.TotalDamage();
		}
	}

	/// <summary>
	/// Horizontal push direction comes from the sign of the cosine of the bullet-to-target angle.
	/// Players get AddKnockback for dur. Enemies with an EnemyAIBase are told AfterKnockback after
	/// dur, or have their velocity zeroed if the AI is gone by then. Other targets are left
	/// unchanged.
	/// </summary>
	public void DoKnockback (GameObject bullet, GameObject target, float fx, float fy, float dur) {
		float rotationAngle = bullet.getAngleTo(target) * Mathf.Deg2Rad;
		CollisionControl2D cc = target.GetComponent<CollisionControl2D>();
		// for cloned player
		if(target.tag == "Player"){
			target.GetComponent<CharControl>().AddKnockback(dur);
			cc.setVelocityY(fy);
			cc.setVelocityX( fx* Mathf.Sign(Mathf.Cos(rotationAngle)) );
		}
		// for autonomous enemies
		else if(target.tag == "Enemy" && target.GetComponent<EnemyAIBase>()!=null){
			cc.setVelocityY(fy);
			cc.setVelocityX( fx* Mathf.Sign(Mathf.Cos(rotationAngle)) );
			LeanTween.delayedCall (gameObject, dur, () => {
				if(target.GetComponent<EnemyAIBase>()){
					target.GetComponent<EnemyAIBase>().AfterKnockback();
				}
				else {
					cc.setVelocityY( 0);
					cc.setVelocityX( 0);
				}
			});
		}
	}

	public void ManualCheckRange() {
		if(_currentTarget==null) {
			checkRange();
		}
	}

	/// <summary>
	/// Assigns without range or sight checks; reCheckTarget still applies them before the next shot
	/// in FixedUpdate.
	/// </summary>
	public void ManualNoTargetFire(GameObject target) {
		if (_currentTarget==null) _currentTarget = target;
	}

	public void ManualReleaseTarget() {
		if (_currentTarget!=null) _currentTarget=null;
	}

	/// <summary>
	/// Like ShootUpdate's idle refill but without the 3-second wait. During a burst the rate
	/// advances by Time.fixedDeltaTime rather than deltaTime.
	/// </summary>
	public void ManualCooldown (float deltaTime) {
		if(_currentBurst < TotalBurst()){
			if(_currentRate < TotalFireRate()) {
				_currentRate += Time.fixedDeltaTime;
			}
			return;
		}
		if( _currentCooldown < TotalCooldown()){
			_currentCooldown += deltaTime;
			_currentBurst = TotalBurst();
			_currentRate = TotalFireRate();
		}	
		else {
			_resetCounter = 0;
			_currentBurst = 0;
			_currentRate = TotalFireRate();
		}
	}

	/// <summary>
	/// Builds an inert bullet: no speed, 1 s timeout, zero damage, a disabled zero-size collider,
	/// and the Smoke and Glow children removed. Source is set but SourceShoot is not called.
	/// </summary>
	public static Bullet CreateDummy(GameObject source) {
		GameObject b = (GameObject)Instantiate(AssetManager.Instance.Load("Bullet"), source.transform.position, source.transform.rotation);
		b.transform.SetParent(GameObject.Find("GameStage").transform);
		CollisionControl2D cc = b.GetComponent<CollisionControl2D>();
		Bullet bullet = b.GetComponent<Bullet>();
		BoxCollider2D col = b.GetComponent<BoxCollider2D>();
		
		cc.setUseGravity(false);
		cc.AddVelocity(Vector3.zero);
		bullet.Source = source;
		bullet.TimeOut = 1;
		
		bullet.Damage = 0;
		
		col.enabled = false;
		col.size = Vector2.zero;
		col.isTrigger = false;

		Destroy(b.transform.Find("Smoke").gameObject);
		Destroy(b.transform.Find("Glow").gameObject);
		return bullet;
	}
#endregion
}
