/*
 * Civilian that a player can collect. Awake adds a DragonBonesSprite with one of two random skins.
 * The base proximity check runs only once the game has started or while the active scene is
 * TitleScreen. doPickup plays a death animation, stops horizontal motion, counts an achievement
 * and destroys the object after 1.05 seconds. If the game is running, it also spawns coins after
 * 0.33 seconds. OnDestroy then places an abduction particle under GameStage.
 */
using UnityEngine;

public class PickUpCivilian : PickUpBase
{
    private bool _didPickup;
    private Object _particle;
    private Object _coin;

    private bool _willPick;

    DragonBonesSprite _dragonBones;

    void Awake()
    {
        _dragonBones = gameObject.AddComponent<DragonBonesSprite>();
        _dragonBones.OffsetPos = new Vector3(0, .05f, 0);
        _dragonBones.Scale = new Vector3(1, 1, 1);

        // A roll below 0.5 picks the first skin, giving an even split between the two.
        if (Random.Range(0.0f, 1.0f) < 0.5f)
        {
            _dragonBones.DragonBonesPath = "Sprites/Humans/Civilian2/DragonBones";
        }
        else
        {
            _dragonBones.DragonBonesPath = "Sprites/Humans/Civilian3/DragonBones";
        }

        _coin = AssetManager.Instance.Load("LevelDesign/GameStage/Objects/Coins");
    }

	// Use this for initialization
	void Start ()
    {
        _particle = AssetManager.Instance.Load("Particles/abduct/abduct_anim");
        _didPickup = false;
        // The pickup radius is larger than the base default of 1.
        _radius = 1.5f;

        _willPick = GameManager.Instance.GameStarted || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScreen";

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScreen")
        {
            // On the title screen the runaway AI's DefaultWalk is set to 0.5.
            gameObject.GetComponent<EnemyAIRunaway>().DefaultWalk = 0.5f;
        }
    }

    void Update()
    {
    }

    new void FixedUpdate()
    {
        // This is rechecked every step because the game can start after Start has run.
        _willPick = GameManager.Instance.GameStarted || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScreen";

        if (_willPick)
        {
            base.FixedUpdate();
        }
    }

    void OnDestroy()
    {
        _willPick = GameManager.Instance.GameStarted || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScreen";

        // The particle appears only after an actual pickup, and only while the game is running or
        // on the title screen.
        if (_didPickup && _willPick)
        {
            GameObject particleGO = (GameObject)Instantiate(_particle, gameObject.transform.position + new Vector3(0.0f, 1.0f, 0.0f), Quaternion.identity);
            particleGO.transform.SetParent(GameObject.Find("GameStage").transform);
            // The particle's sorting layer and order are switched half a second after it spawns.
            LeanTween.delayedCall(0.5f, () =>
            {
                particleGO.GetComponent<ParticleSystemRenderer>().sortingLayerName = "Animations";
                particleGO.GetComponent<ParticleSystemRenderer>().sortingOrder = 0;
            }
            );
        }
    }

    protected override void doPickup(GameObject go)
    {
        _willPick = GameManager.Instance.GameStarted || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScreen";

        // _didPickup prevents repeat pickups during the 1.05-second wait before destruction, since
        // the base check keeps firing.
        if (!_didPickup)
        {
            _owner = go;
            AudioManager.Instance.PlayOneShot((AudioClip)AssetManager.Instance.Load("Audio/powerup"), 0.5f);
            _didPickup = true;
            gameObject.GetComponent<DragonBonesSprite>().HitFlash(Color.white, 1.0f);
            Destroy(gameObject, 1.05f);
            gameObject.GetComponent<AnimatorBase>().Play("Death");
            gameObject.GetComponent<CollisionControl2D>().setVelocityX(0);
            AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_CIVILIANS, 1);
			FeedbackService.Manager.ImpactLight ();

            // This callback fires at 0.33 seconds, before the Destroy at 1.05 seconds, so the
            // object's position is still available.
            LeanTween.delayedCall(gameObject, 0.33f, () =>
            {
                if (GameManager.Instance.GameStarted)
                {
                    AudioManager.Instance.PlayOneShot((AudioClip)AssetManager.Instance.Load("Audio/coins"), 1.0f);
                    int coins = GameManager.Instance.CoinSpawnRate(gameObject.transform.position + new Vector3(0, 0.75f, 0));
                    GameManager.Instance.SpawnCoins(coins, 3, gameObject.transform.position + new Vector3(0, 0.75f, 0));
                }
            }
            );
        }
    }
}
