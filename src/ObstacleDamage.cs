/*
 * Damages a player that enters this object's trigger, pushes the player away and spawns a hit
 * effect. Start must run first, because it creates the hit list and loads the effect prefab.
 * OnTriggerEnter2D applies Damage through the player's Entity and records the player in _damaged.
 * Further trigger events from that player are ignored until a delayed call removes it 0.16 seconds
 * later.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleDamage : MonoBehaviour
{

    public int Damage = 50;
    private Collider2D _playerHit;
    private List<GameObject> _damaged;
    private Renderer _renderer;
    private BoxCollider2D _box;
    private Object _particleHit;


    // Use this for initialization
    void Start()
    {
        _damaged = new List<GameObject>();
        _renderer = this.gameObject.GetComponentInChildren<SpriteRenderer>();
        _box = this.gameObject.GetComponent<BoxCollider2D>();
        _particleHit = AssetManager.Instance.Load("Particles/GalakZ/EnemyBulletExp");
    }
	
    // Update is called once per frame
    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D other)
    {
		// Only BoxCollider2D hits are kept. Any other collider type becomes null here and fails
		// the check below.
		_playerHit = other as BoxCollider2D;
		Collider2D p = _playerHit;

        // The enabled check lets a disabled component ignore triggers. Unity still delivers
        // trigger events to disabled behaviours.
        if (enabled && p != null && p.gameObject != null && p.gameObject.layer == LayerMask.NameToLayer("Players") && _damaged != null && !_damaged.Contains(p.gameObject))
        {
            p.gameObject.GetComponent<Entity>().TakeDamage(Damage, ShootBase.CreateDummy(gameObject), gameObject);
            _damaged.Add(p.gameObject);
            LeanTween.delayedCall(gameObject, .16f, () => {
                _damaged.Remove(p.gameObject);
            }
            );

            GameObject particleGO = Instantiate(_particleHit, GOMacros.getPointOfContact(gameObject, p.gameObject), Quaternion.identity) as GameObject;
            particleGO.transform.SetParent(GameObject.Find("GameStage").transform);
            particleGO.name = "ObstacleDamageParticle";
            Destroy(particleGO, 2);

            // The sign of the cosine of the angle to the player picks the push direction. For
            // example, 30 degrees gives +1 and positive X velocity, while 150 degrees gives -1 and
            // negative X velocity.
            float sign = Mathf.Sign(Mathf.Cos((GOMacros.getAngleTo(gameObject, p.gameObject))*Mathf.Deg2Rad));
            CollisionControl2D cc = p.gameObject.GetComponent<CollisionControl2D>();
            cc.setVelocityY(4);
            cc.setVelocityX(4 * sign);
        }
    }
}
