/*
 * Makes a tile prop destructible: it shows damage sprites, sparks fire particles and pays out
 * coins when its health runs out. Start builds the damage sprite list from the current stage's
 * tile atlas, then OnHit lowers health, tints the sprite, steps the damage sprite every two hits
 * and spawns a short fire effect. At zero health a civilian plays its death animation and is
 * destroyed, while other objects spawn coins, count toward an achievement and are either destroyed
 * or hidden and brought back later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoodadLife : MonoBehaviour {
    public bool Respawn;
    public int Health = 4;
    public List<Sprite> Sprites;
    private int _spIndex;
    private bool _didDestroy;
    private Object _coin;

    /// <summary>
    /// Any inspector list is replaced, so the sprites come only from initSprites.
    /// </summary>
    void Awake () {
        Sprites = new List<Sprite> ();
        _coin = AssetManager.Instance.Load ("LevelDesign/GameStage/Objects/Coins");
    }
    // Use this for initialization
    void Start () {
        initSprites ();
    }

    // Update is called once per frame
    void Update () {
    }

    void OnDestroy () {
    }
    private void initSprites () {
        // Runs only when the current sprite's name contains "dest".
        if (Sprites != null && Sprites.Count == 0 && gameObject.GetComponent<SpriteRenderer> ().sprite && gameObject.GetComponent<SpriteRenderer> ().sprite.name.Contains ("dest")) {
            Dictionary<string, Sprite> sp = new Dictionary<string, Sprite> ();
            foreach (Sprite s in AssetManager.Instance.LoadSpriteAtlas (string.Format ("Atlases/Stage{0}Tiles", GameManager.Instance.TileSet))) {
                sp.Add (s.name, s);
            }
            string spname = gameObject.GetComponent<SpriteRenderer> ().sprite.name;
            // Drops the last character and tries suffixes 0 to 3; for example "rock_dest1" looks
            // up rock_dest0 to rock_dest3, adding only those present, then shows the first.
            spname = spname.Substring (0, spname.Length - 1);
            for (int i = 0; i < 4; i++) {
                Sprite spt = null;
                if (sp.TryGetValue (spname + i.ToString (), out spt)) {
                    Sprites.Add (spt);
                }
            }
            gameObject.GetComponent<SpriteRenderer> ().sprite = Sprites [0];
        }
    }
    public void OnHit () {
        Health--;
        if (gameObject.GetComponent<FillSpriteColor> () != null) {
            Destroy (gameObject.GetComponent<FillSpriteColor> ());
        }
        gameObject.AddComponent<FillSpriteColor> ().Init (new Color (0.2f, 0.06600001f, 0f, 0.15f), .33f);
        _spIndex++;
        // Integer division: hits 1 gives index 0, hits 2 and 3 give 1, hit 4 gives 2; fire spawns
        // on every hit whose index is within the list.
        int _spriteIndex = Mathf.FloorToInt (_spIndex / 2);
        if (_spriteIndex < Sprites.Count) {
            gameObject.GetComponent<SpriteRenderer> ().sprite = Sprites [_spriteIndex];

            GameObject obj = Instantiate (AssetManager.Instance.Load ("DoodadFire"), gameObject.transform.position, gameObject.transform.rotation) as GameObject;
            obj.GetComponent<ParticleSystem> ().Play ();
            obj.transform.SetParent (gameObject.transform);
            Vector2 size = gameObject.GetComponent<BoxCollider2D> ().size;
            size.x /= 3;
            // Fire is placed at a random point within a third of the collider width either side of
            // centre and between 0.15 and the collider height, and removed after 3 seconds.
            obj.transform.localPosition = new Vector3 (Random.Range (-size.x, size.x), Random.Range (.15f, size.y), 1);
            Destroy (obj, 3);
        }

        if (Health == 0) {
            AudioManager.Instance.PlayOneShot ((AudioClip)AssetManager.Instance.Load ("Audio/missile_hit"), 1);
            StartCoroutine (fade ());
            if (gameObject.GetComponent<PickUpCivilian> () != null) {
                gameObject.GetComponent<AnimatorBase> ().Play ("Death");
                Destroy (gameObject, 1.1f);
            } else {
                _didDestroy = true;
            }
            if (_didDestroy) {
                AudioManager.Instance.PlayOneShot ((AudioClip)AssetManager.Instance.Load ("Audio/coins"), 1);

                // Half of the position-based rate, rounded down by integer division.
                int coinCount = GameManager.Instance.CoinSpawnRate (gameObject.transform.position) / 2;
                GameManager.Instance.SpawnCoins (coinCount, 1, gameObject.transform.position);
                // Hidden after 0.5 seconds and restored 10 seconds after that.
                if (Respawn) {
                    LeanTween.delayedCall (gameObject, 0.5f, () => {
                        gameObject.SetActive (false);
                    });
                    LeanTween.delayedCall (gameObject, 10.5f, () => {
                        respawnSelf ();
                    });
                } else {
                    Destroy (gameObject, 0.5f);
                }

                AchievementManager.Instance.AddAchievementCounter (AchievementManager.ACHIEVEMENT_OBJECTS, 1);
            }
        }
    }
    private IEnumerator fade () {
        yield return new WaitForSeconds (3);
        gameObject.AddComponent<FlashSprite> ().SetDuration (.5f);
    }
    /// <summary>
    /// Comes back with health 8 and the first damage sprite.
    /// </summary>
    private void respawnSelf () {
        Health = 8;
        _didDestroy = false;
        gameObject.SetActive (true);
        _spIndex = 0;
        gameObject.GetComponent<SpriteRenderer> ().sprite = Sprites [_spIndex];
    }
}
