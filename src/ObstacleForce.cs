/*
 * While this object's sprite is visible, launches any player that overlaps its box, applying a
 * knockback stun and a fixed velocity. Update tests the box bounds against the Players layer every
 * frame. It applies Stun and Force to the player it finds, then keeps that player in _damaged for
 * Stun plus 0.16 seconds. This stops the launch from repeating every frame while the player is
 * still inside the box.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObstacleForce : MonoBehaviour
{

    public float Stun = .5f;
    public Vector2 Force = new Vector2(0, 32);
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
        _particleHit = AssetManager.Instance.Load("JumpTrapParticle");
    }
	
    // Update is called once per frame
    void Update()
    {
        if (_renderer != null && _renderer.isVisible)
        {
            // OverlapArea returns a single collider, so only one player is handled per frame even
            // if several are inside.
            _playerHit = Physics2D.OverlapArea(_box.bounds.min, _box.bounds.max, 1 << LayerMask.NameToLayer("Players"));
            Collider2D p = _playerHit;

            if (p != null && !_damaged.Contains(p.gameObject))
            {
                p.gameObject.GetComponent<CharControl>().AddKnockback(Stun);
                p.gameObject.GetComponent<CollisionControl2D>().setVelocityX(Force.x);
                p.gameObject.GetComponent<CollisionControl2D>().setVelocityY(Force.y);
                _damaged.Add(p.gameObject);
                // The cooldown lasts longer than the stun. With the default Stun of 0.5, the
                // player is ignored for 0.66 seconds.
                LeanTween.delayedCall(Stun + .16f, () => {
                    _damaged.Remove(p.gameObject);
                }
                );

                GameObject particleGO;

                particleGO = Instantiate(_particleHit, GOMacros.getPointOfContact(gameObject, p.gameObject), Quaternion.identity) as GameObject;
                particleGO.transform.SetParent(GameObject.Find("GameStage").transform);
                particleGO.name = "ObstacleDamageParticle";
                Destroy(particleGO, 2);
            }
        }
    }
}
