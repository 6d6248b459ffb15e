/*
 * Tracks health and shield for a game unit, applies damage and regeneration, and handles death,
 * timeouts and the floating life bar. Start preloads assets, builds the life bar and calls
 * ResetEntity. ResetEntity copies the public health and shield into masked maximum and current
 * values, which every getter and setter goes through. TakeDamage drains shield first, spills the
 * rest into health, raises the damage events and calls kill at zero health. Update runs the
 * timeout, an off-map check, regeneration and lifebar visibility, and destroys the object once a
 * death path has set _willDestroy.
 */
using UnityEngine;

[RequireComponent (typeof (CollisionControl2D))]
public class Entity : MonoBehaviour, IPreloadable {

    public delegate void EntityDamageEvent(Bullet bullet);
    public event EntityDamageEvent EntityOnHealthDamage;
    public event EntityDamageEvent EntityOnShieldDamage;
    public event EntityDamageEvent EntityOnDeath;

    private CollisionControl2D _collisionControl;
    private LifebarScript _lifeBarScript;
    private CharControl _charControl;
    private BuffList _buffList;

    public int health, shield;
    public int shield_regen;
    public int health_regen;
    public float timeOut;

    static float PRD_C = 0.0557f; // Manually selected magic number for 5% base chance
    static int PRD_N = 1;
    static int PRD_MAXN = 17; // ceil(1 / PRD_C) = ceil(17.94) = 17

    /// <summary>
    /// These counters are static, so every Entity shares them. Each miss raises the chance by
    /// PRD_C, so try n succeeds with n * 0.0557: 5.57% on the first try and 22.28% on the fourth.
    /// </summary>
    bool pseudoRandomPowerup() {
        float pRandom = PRD_C * PRD_N;
        bool val = Random.Range(0.0f, 1.0f) <= pRandom;

        // The counter resets after a hit, or after try 17 whatever its outcome. The chance
        // therefore never exceeds 17 * 0.0557 = 0.9469.
        if (PRD_N == PRD_MAXN || val) {
            PRD_N = 1;
        }
        else {
            PRD_N++;
        }

        return val;
    }

    public void PreloadAssets() {
        _bar = AssetManager.Instance.Load("Sprites/Lifebar/Lifebar");
        _disintegrateAnim = AssetManager.Instance.Load("Particles/disintegrate/Disintegrate");
        _alienDieClip = AssetManager.Instance.Load("Audio/alien_die") as AudioClip;
        
        _powerup = AssetManager.Instance.Load("PowerUp");
        _coin = AssetManager.Instance.Load("LevelDesign/GameStage/Objects/Coins");

		// Before the game starts, each prefab is spawned once and destroyed 0.016 s later. As a
		// result, its first real spawn is not its first instantiation.
		if(!GameManager.Instance.GameStarted) {
            GameObject o;
            o = (GameObject)GameObject.Instantiate(_bar); // Preload This
            Destroy(o, 0.016f);

            o = (GameObject)GameObject.Instantiate(_disintegrateAnim); // Preload This
            Destroy(o, 0.016f);

            o = (GameObject)GameObject.Instantiate(_powerup); // Preload This
            Destroy(o, 0.016f);

            o = (GameObject)GameObject.Instantiate(_coin); // Preload This
            Destroy(o, 0.016f);

            o = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("Particles/CoinGet"));
            Destroy(o, 0.016f);
		}
    }

    // Use this for initialization
    void Awake () {
        _willDestroy = false;
        _isDead = false;
    }

    void Start() {
        // PreloadAssets also fills the prefab fields, so it must run before the lifebar is
        // instantiated from _bar.
        PreloadAssets();

        _lifebar = (GameObject)GameObject.Instantiate(_bar);
        _lifebar.transform.SetParent(gameObject.transform);
        _lifebar.name = "EntityLife";
        _lifeBarScript = _lifebar.GetComponent<LifebarScript>();
        _lifeBarScript.Init();

        GOMacros.SetScale(_lifebar.transform.Find("Dim").gameObject, 1.5f, 1.3f, 1.0f);
        GOMacros.SetColor(_lifebar.transform.Find("Dim").gameObject, 0, 0, 0, 64);

        if (gameObject.tag == "Player") {
            _lifebar.transform.localPosition = new Vector3(0.0f, -0.4f, 0.0f);
        }
        else {
            _lifebar.transform.localPosition = new Vector3(0.0f, -1.25f, 0.0f);
        }

        _collisionControl = GetComponent<CollisionControl2D> ();
        _charControl = GetComponent<CharControl> ();
        _buffList = GetComponent<BuffList>();

        // ResetEntity also caches the main camera's CameraTarget, which TakeDamage uses for every
        // hit.
        ResetEntity();

        _animatorRig = GetComponent<AnimatorBase>();
    }

    public void ResetEntity() {

        // Maximums come from the public health and shield fields, and current values are refilled
        // to them. _regenTime of 1 makes the regen tick fire on the next Update, and _curTime
        // restarts from timeOut.
        _curTime = timeOut;
        _maxHealthMasked = DataMaskManager.Mask(health);
        _maxShieldMasked = DataMaskManager.Mask(shield);

        _curHealthMasked = _maxHealthMasked;
        _curShieldMasked = _maxShieldMasked;

        _regenTime = 1.0f;

        ResetCameraReference();
    }

    public void ResetCameraReference() {
        GameObject o = GameObject.FindWithTag ("MainCamera");
        _camTarget = o.GetComponent<CameraTarget> ();
    }

    private void OnDestroy() {
        // Clearing the events drops every subscriber once the object is destroyed.
        EntityOnHealthDamage = null;
        EntityOnShieldDamage = null;
        EntityOnDeath = null;
    }

    int _maxHealthMasked;
    int _maxShieldMasked;

    private int _curHealthMasked;
    private int _curShieldMasked;

    private float _curTime;
    private float _regenTime;

    void Update () {
        if (_willDestroy) {
			Destroy (gameObject);
		}

        // A _curTime of -1 or less means no countdown. Any timeOut above -1, including 0, runs
        // down and despawns the unit; setting -1 afterwards keeps it from firing again.
        if (_curTime > -1.0f) {
            _curTime -= Time.deltaTime;

            if (_curTime <= 0.0f && !_isDead) {
                _curTime = -1.0f;
                despawn ();
            }
        }

        if (!_isDead) { // Kill self if outside of all visible areas; like destructible terrain.
            int mask = 1 << LayerMask.NameToLayer("Rooms"); 
            mask |= 1 << LayerMask.NameToLayer("Default");
            // Point test against the Rooms and Default layers. If the unit's position overlaps
            // neither, it takes 10000 damage from itself through a dummy bullet.
            Collider2D groundCheck = Physics2D.OverlapPoint (gameObject.transform.position, mask);

            if(groundCheck == null) {
                TakeDamage (10000, ShootBase.CreateDummy(gameObject), this.gameObject);
            }
        }

        powerUpRegen ();
  
        _regenTime += Time.deltaTime;
        // Once per second, regen goes to shield until it is full, and only then to health, capped
        // at the maximums. Shield 8/10 with shield_regen 3 becomes 10, and health is untouched
        // that second.
        if(_regenTime >= 1.0f) {
            _regenTime = 0.0f;

            if (GetShield() < GetMaxShield()) {
                SetShield(Mathf.Min(GetMaxShield(), GetShield() + shield_regen));
            }
            else {
                SetHealth(Mathf.Min(GetMaxHealth(), GetHealth() + health_regen));
            }

            if(_lifeBarScript != null) {
                _lifeBarScript.RefreshDisplayText(GetHealth(), GetShield());
            }
        }

        // The bar appears when health is below its maximum or shield is below its maximum. An
        // entity with zero maximum shield qualifies only through health.
        if ((GetPercHealth() < 1 || GetPercShield() < 1 && GetShield() != GetMaxShield()) && _lifeBarScript != null) {
            if (!GOMacros.IsVisible(_lifeBarScript.gameObject)) {
                _lifeBarScript.SetVisible (true);
            }
        }

        if (gameObject.tag == "Player" && _lifeBarScript != null) { // lifebar is otherwise invisible so always show the player's
            if (!GOMacros.IsVisible(_lifeBarScript.gameObject)) {
                _lifeBarScript.SetVisible (true);
            }
        }
    }

    public void AddHealth(int i) {
        _curHealthMasked = DataMaskManager.Mask(DataMaskManager.Unmask(_curHealthMasked) + i);
    }

    public void SetHealth(int i) {
        _curHealthMasked = DataMaskManager.Mask(i);
    }

    public int GetHealth() {
        return DataMaskManager.Unmask(_curHealthMasked);
    }

    public void AddMaxHealth(int i) {
        this.health += i;

        _maxHealthMasked = DataMaskManager.Mask(DataMaskManager.Unmask(_maxHealthMasked) + i);
    }

    public int GetMaxHealth() {
        return DataMaskManager.Unmask(_maxHealthMasked);
    }

    public float GetPercHealth() {
        return Mathf.Max(0, (float)GetHealth () / (float)GetMaxHealth());
    }

    public void AddShield(int i) {
        _curShieldMasked = DataMaskManager.Mask(DataMaskManager.Unmask(_curShieldMasked) + i);
    }

    public void SetShield(int i) {
        _curShieldMasked = DataMaskManager.Mask(i);
    }

    public int GetShield() {
        return DataMaskManager.Unmask(_curShieldMasked);
    }

    public void AddMaxShield(int i) {
        this.shield += i;

        _maxShieldMasked = DataMaskManager.Mask(DataMaskManager.Unmask(_maxShieldMasked) + i);
    }

    public int GetMaxShield() {
        return DataMaskManager.Unmask(_maxShieldMasked);
    }

    public float GetPercShield() {
        if (GetMaxShield () == 0) {
            return 0.0f;
        }

        return Mathf.Max (0, (float)GetShield () / (float)GetMaxShield ());
    }

    public void TakeDamage(int damage, Bullet bullet, GameObject source) {
        if (IsPreloader) {
            return;
        }

        // Every IDamageModifier on this object or its children rewrites the damage in turn, each
        // one seeing the previous result.
        foreach (var modifier in gameObject.GetComponentsInChildren<IDamageModifier>()) {
            damage = modifier.ModifyDamage(damage, bullet);
        }

        // Shield absorbs first and the overflow carries into health. Shield 5 and damage 12 leave
        // shield at -7, so health loses 7 and shield is set to 0. Damage exactly equal to the
        // shield leaves 0, which counts only as shield damage.
        AddShield(-damage);

        if (GetShield() < 0) {
            AddHealth(GetShield());
            SetShield(0);
            if (EntityOnHealthDamage != null) {
                EntityOnHealthDamage (bullet);
            }

            if(gameObject.GetComponent<FlashSprite>() == null) {
                gameObject.AddComponent<FlashSprite>().SetDuration(0.16f);
            }
        } else {
            if (EntityOnShieldDamage != null) {
                EntityOnShieldDamage(bullet);
            }
        }

        // The player gets a stronger camera shake, a red screen flash and a red hit flash. Others
        // get a lighter shake and an orange flash.
        if (gameObject.tag == "Player") {
            _camTarget.ShakeCamera (0.3f, 0.3f, 0.3f);
            _camTarget.FlashRed();

            if(_animatorRig != null) {
                _animatorRig.HitFlash(new Color(1.0f, 0.0f, 0.0f, 1.0f), 3.0f);
            }
        }
        else {
            _camTarget.ShakeCamera (0.12f, 0.12f, 0.3f);

            if(_animatorRig != null) {
                _animatorRig.HitFlash(new Color(1.0f, 0.33f, 0.0f, 0.95f), 0.66f);
            }
            else {
                // Any existing FillSpriteColor is removed before a new one is added with the
                // orange fill.
                if(gameObject.GetComponent<FillSpriteColor>() != null) {
                    Destroy(gameObject.GetComponent<FillSpriteColor>());
                }
                FillSpriteColor fsc = gameObject.AddComponent<FillSpriteColor>();
                fsc.Init(new Color(1.0f, 0.33f, 0.0f, 0.95f), 0.66f);
            }
        }

        // _isDead keeps kill from running twice when hits land after death.
        if (GetHealth() <= 0 && !_isDead) {
            killedByObject (source);
            kill ();
        }

        if (_lifeBarScript != null) {
            _lifeBarScript.RefreshDisplayText (GetHealth (), GetShield ());
        }
    }

    void powerUpRegen() {
        if (_buffList != null) {
            float totalHealthRegen = _buffList.TotalHealth();
            float totalShieldRegen = _buffList.TotalShield();

            totalHealthRegen *= Time.deltaTime;
            totalShieldRegen *= Time.deltaTime;

            // Buff totals are per-second rates scaled by the frame time. The result is added,
            // capped at the maximum and truncated to int.
            SetHealth((int)Mathf.Min(GetHealth() + totalHealthRegen, GetMaxHealth()));
            SetShield((int)Mathf.Min(GetShield() + totalShieldRegen, GetMaxShield()));
        }
    }

    void killedByObject(GameObject killer) {
        if (_charControl != null) {// Uses the player
            // Only the part of the killer's name before '(' is logged, so "Sentry(Clone)" is
            // reported as "Sentry".
            string[] name = killer.name.Split('(');
            AnalyticsService.Manager.LogAlienDeath (gameObject.name, name [0], (int)GameManager.Instance.Mode, GameManager.Instance.GetGameModeLevel ());
        }
    }

    AudioClip _alienDieClip;
    Object _coin;
    Object _powerup;
    Object _disintegrateAnim;
    Object _bar;
        
	void kill(){
        
        if (IsPreloader) {
            return;
        }
        
        AudioManager.Instance.PlayOneShot(_alienDieClip, 1f);

        bool isEnemyDeath = gameObject.tag == "Enemy";

        if (isEnemyDeath) { // Enemy
            AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_ELIMINATE, 1);

            GameObject p = (GameObject)GameObject.Instantiate(_disintegrateAnim);
            p.transform.SetParent(gameObject.transform);
            p.transform.localPosition = Vector3.zero;

            Destroy(gameObject.GetComponentInChildren<FlashSprite>()); // Prevent Visible ON
        }

        // Because of the &&, pseudoRandomPowerup is reached only for enemies, so the shared drop
        // counter advances only on enemy deaths. An enemy drops either a powerup or coins, never
        // both.
        if (isEnemyDeath && pseudoRandomPowerup ()) { // Powerup
            GameObject o = (GameObject)GameObject.Instantiate(_powerup);
            o.transform.SetParent(GameObject.Find("GameStage").transform); 
            o.transform.position = gameObject.transform.position;

            o.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(Random.Range(-2.5f, 2.5f), Random.Range(5.0f, 15f), 0.0f));
        }
        else if(isEnemyDeath) { // Coins
            int spawnChance = GameManager.Instance.CoinSpawnRate(gameObject.transform.position);
            GameManager.Instance.SpawnCoins(spawnChance, 2, gameObject.transform.position);
        }
        
        string tagPrev = gameObject.tag;
        gameObject.tag = "Untagged"; // change tag to disable from system
        
        _isDead = true;
        _collisionControl.setVelocityX (0.0f);
        _collisionControl.setVelocityY (0.0f);
        _collisionControl.setUseGravity (true);

        float prevY = gameObject.transform.position.y;

        // The tag was cleared just above, so this is the last player when no other object still
        // carries the Player tag.
        bool isLastPlayer = GameObject.FindGameObjectsWithTag("Player").Length == 0 && tagPrev == "Player";
        bool isBoss = gameObject.GetComponent<BossDeathDrops>() != null;
    
        // After the delay, the last player is moved back to its height at death and handed to
        // checkContinue. A boss only disables this component. Anything else sets _willDestroy, and
        // Update then destroys it.
        System.Action callbackDestroy = () => {
            if(isLastPlayer) {
                Vector3 newPos = gameObject.gameObject.transform.position;
                newPos.y = prevY;
                gameObject.gameObject.transform.position = newPos;
                checkContinue ();
            }
            else { // Bosses do this themselves in the boss setter scripts
                if (isBoss) {
                    enabled = false; // Stop updating state the the Entity, forget about it
                }
                else {
                    if (!_willDestroy) {
                        _willDestroy = true;
                    }
                }
            }
        };

        // Enemies are removed after 0.85 s; players and other tags after 2.5 s.
        LeanTween.delayedCall (tagPrev == "Enemy" ? 0.85f : 2.50f, callbackDestroy);

        if (_charControl != null) { // Uses the player
            _charControl.OnDeath ();
        }

        if (gameObject.GetComponentInChildren<ReticleAnimations>()) {
            gameObject.GetComponentInChildren<ReticleAnimations>().RemoveSelf();
        }

        if (EntityOnDeath != null) {
            // The death event passes a null bullet rather than the killing one.
            EntityOnDeath (null);
        }
    }

    void checkContinue() {

        // The Player tag is restored because kill cleared it. _willDestroy makes the next Update
        // destroy the object, after ContinueOnEntityDeath has received it.
        gameObject.tag = "Player";
        _isDead = true;
        _collisionControl.setUseGravity (true);
        _willDestroy = true;

        GameEventManager.Instance.ContinueOnEntityDeath (gameObject);
    }

    void respawn() {
        Vector3 position = this.transform.position;
        position.x+=Random.Range(-10,10);
        position.y+=Random.Range(-2,3);
        
        GameObject clone;
        clone = Instantiate(_clone,position,transform.rotation);
        clone.GetComponent<Entity>().timeOut=3;
        clone.GetComponent<CollisionControl2D> ().setUseGravity (false);
    }

    void despawn() {
        _isDead = true;
        _collisionControl.setVelocityY(0.0f);
        _collisionControl.setUseGravity (true);

        Sequence s = new Sequence();
        // The object is flagged 0.5 s later and removed by the next Update after that.
        s.RunActions(LeanTween.delayedCall(gameObject, 0.5f, () => {
            _willDestroy = true;
        }));
    }

    public bool IsDead() {
        return _isDead;
    }

    bool _isDead;
    bool _willDestroy;

    public void RemoveLifebar() {
        // Both references are nulled below, so later calls return here and Update's null checks
        // skip the bar.
        if (_lifeBarScript == null || _lifebar == null) {
            return;
        }

        _lifeBarScript.SetVisible (false);
        Destroy (_lifeBarScript);
        Destroy (_lifebar);
        _lifebar = null;
        _lifeBarScript = null;
    }

    GameObject _clone;
    GameObject _lifebar;
    CameraTarget _camTarget;

    public bool IsPreloader;
    AnimatorBase _animatorRig;
} //Entity
