/*
 * Moves the boss body each physics step relative to a target taken from its three weapon
 * components, holding it near a set range inside a box and sending it across the room when it
 * reaches a side edge. Update finds the target and its Rigidbody2D. FixedUpdate reads them,
 * computes the next position, clamps it and applies it with MovePosition. Reaching BoundMinX or
 * BoundMaxX sets _swapping, which halts FixedUpdate until endSwap clears it after a jump or a
 * tween. The phase component changes the public Follow/Run flags, Speed, RangeToTarget and Jumping
 * during the fight.
 */
using UnityEngine;

// Movement
public class MechBossMovement : MonoBehaviour
{
    /// <summary>
    /// FollowX closes the gap when farther than RangeToTarget, and RunX backs off when closer. Both
    /// move along the full line to the target, y included.
    /// </summary>
    public bool FollowX = false;
    public bool RunX = false;

    /// <summary>
    /// Limits are given relative to the parent, and Start turns them into world coordinates.
    /// </summary>
    public bool BoundX = false;
    public float BoundMinX = 0;
    public float BoundMaxX = 0;

    /// <summary>
    /// FollowY moves toward the target's height and RunY away from it. FollowY wins if both are
    /// set.
    /// </summary>
    public bool FollowY = false;
    public bool RunY = false;

    public bool BoundY = false;
    public float BoundMinY = 0;
    public float BoundMaxY = 0;

    public float RangeToTarget = 10f;

    /// <summary>
    /// The fraction of the remaining gap applied per fixed step, so motion eases as the gap
    /// shrinks.
    /// </summary>
    public float Speed = 0.06f;
    /// <summary>
    /// Start makes this world-space. Only its y is used, as the height of the cross-room tween.
    /// </summary>
    public Vector3 RoomCenter = new Vector3(28,0.8f);

    /// <summary>
    /// When true, edge swaps leap with set velocities instead of tweening.
    /// </summary>
    public bool Jumping = false;

    private MechBossRockets _hMissiles;
    private MechBossTrackingShot _guns;
    private MechBossVMissiles _vMissiles;

    private MechBossPhases _fsm;

    private GameObject _currentTarget = null;
    private Rigidbody2D _rigidBody = null;
    private Rigidbody2D _targetBody = null;
    private SpriteRenderer _sprite = null;
    private AnimatorBase _animatorRig;

    private Vector2 _currentPos;
    private float _angleToTarget;
    /// <summary>
    /// True while a swap is in progress. FixedUpdate does nothing until endSwap clears it.
    /// </summary>
    private bool _swapping;

    void Start()
    {
        _hMissiles = this.gameObject.GetComponent<MechBossRockets>();
        _vMissiles = this.gameObject.GetComponent<MechBossVMissiles>();
        _guns      = this.gameObject.GetComponent<MechBossTrackingShot>();
        _fsm = this.gameObject.GetComponent<MechBossPhases>();
        _rigidBody = this.gameObject.GetComponent<Rigidbody2D>();
        _sprite = this.gameObject.GetComponent<SpriteRenderer>();
        _animatorRig = this.gameObject.GetComponent<AnimatorBase>();
        _currentTarget = null;
        _targetBody = null;

        _swapping = false;

        // This needs a parent transform. Start runs once, so the offset is added once: BoundMinX 0
        // with the parent at x 28 becomes 28.
        BoundMinX += this.gameObject.transform.parent.position.x;
        BoundMaxX += this.gameObject.transform.parent.position.x;

        BoundMinY += this.gameObject.transform.parent.position.y;
        BoundMaxY += this.gameObject.transform.parent.position.y;

        RoomCenter += this.gameObject.transform.parent.position;

        // Death
        this.gameObject.GetComponent<Entity>().EntityOnDeath += new Entity.EntityDamageEvent(EntityOnDeath);
    }
	
    // Update is called once per frame
    void Update()
    {
        if (_rigidBody == null)
        {
            _rigidBody = this.gameObject.GetComponent<Rigidbody2D>();
        }

        // A found target is kept and looked up again only when it becomes null, trying rockets,
        // then guns, then vertical missiles.
        if (_currentTarget == null)
        {
            _currentTarget = _hMissiles.GetCurrentTarget();
        }

        if (_currentTarget == null)
        {
            _currentTarget = _guns.GetCurrentTarget();
        }

        if (_currentTarget == null)
        {
            _currentTarget = _vMissiles.GetCurrentTarget();
        }

        // The target body is refreshed every frame for FixedUpdate, which assumes the target has a
        // Rigidbody2D.
        if (_currentTarget != null)
        {
            _targetBody = _currentTarget.GetComponent<Rigidbody2D>();
        }
    }

    // Fixed
    void FixedUpdate()
    {
        // Without a target or during a swap, nothing moves, leaving any running tween or jump in
        // control.
        if (_currentTarget == null || _swapping)
        {
            return;
        }

        // Positions
        var thisX = _rigidBody.position.x;
        var thisY = _rigidBody.position.y;
        var targetX = _targetBody.position.x;
        var targetY = _targetBody.position.y;

        // Distance & speed
        var vx = targetX - thisX;
        var vy = targetY - thisY;
        float angle = Mathf.Atan2(vy, vx);
        // Distance comes from getDistanceTo, while direction comes from the rigidbody positions.
        float distance = this.gameObject.getDistanceTo(_currentTarget);
        _currentPos = _rigidBody.position;

        // This is the signed gap to the preferred range. With distance 14, range 10 and Speed
        // 0.06, and the target straight right, dist is 4, so FollowX moves the boss 0.24 toward
        // it. At distance 6, dist is -4 and RunX moves it 0.24 away.
        float dist = distance - RangeToTarget;
        if ((RunX && dist < 0) || (FollowX && dist > 0))
        {
            _currentPos.x += dist * Mathf.Cos(angle) * Speed;
            _currentPos.y += dist * Mathf.Sin(angle) * Speed;
        }

        // This uses the y already shifted above. With Speed 0.06, a 5-unit gap moves y by 0.3 this
        // step.
        float gapY = (targetY - _currentPos.y);
        if (FollowY)
        {
            _currentPos.y += gapY * Speed;
        }
        else if (RunY)
        {
            _currentPos.y -= gapY * Speed;
        }

        // Clamping makes the exact equality tests below hold: any step that would pass a side edge
        // lands exactly on it.
        _currentPos.x = Mathf.Clamp(_currentPos.x, BoundMinX, BoundMaxX);
        _currentPos.y = Mathf.Clamp(_currentPos.y, BoundMinY, BoundMaxY);

        // At edge
        if (_currentPos.x == BoundMinX)
        {
            // MovePosition below still applies this step's clamped position.
            _swapping = true;

            if (Jumping)
            {
                // Jumps toward the other side with upward 16 and rightward 24, ending the swap
                // after 0.6 s.
                var collider = this.gameObject.GetComponent<CollisionControl2D>();
                collider.setVelocityY(16f);
                collider.setVelocityX(24f);
                LeanTween.delayedCall(this.gameObject, 0.6f, endSwap);
            }
            else
            {
                // The weapon components skip their shoot animations while IdleCharge or ChargeIdle
                // plays.
                if (!_animatorRig.IsCurrentStateName("ChargeIdle"))
                {
                    _animatorRig.Play("IdleCharge");
                }
                // Tweens to 8 units inside the far edge at room height over 3 s, then calls
                // endSwap.
                LeanTween.move(this.gameObject, new Vector3(BoundMaxX - 8, RoomCenter.y, 10), 3f).setEase(LeanTweenType.easeOutSine).setOnComplete(endSwap);
            }
        }
        if (_currentPos.x == BoundMaxX)
        {
            _swapping = true;

            if (Jumping)
            {
                var collider = this.gameObject.GetComponent<CollisionControl2D>();
                collider.setVelocityY(16f);
                collider.setVelocityX(-24f);
                LeanTween.delayedCall(this.gameObject, 0.6f, endSwap);
            }
            else
            {
                if (!_animatorRig.IsCurrentStateName("ChargeIdle"))
                {
                    _animatorRig.Play("IdleCharge");
                }
                LeanTween.move(this.gameObject, new Vector3(BoundMinX + 8, RoomCenter.y, 10), 3f).setEase(LeanTweenType.easeOutSine).setOnComplete(endSwap);
            }
        }

        _rigidBody.MovePosition(_currentPos);
        // The sprite faces left whenever the target is left of the boss.
        _sprite.flipX = Mathf.Cos(angle) < 0;
    }

    /// <summary>
    /// Returns to ChargeIdle and lets FixedUpdate move the body again.
    /// </summary>
    void endSwap()
    {
        _animatorRig.Play("ChargeIdle");
        _swapping = false;
    }

    // Handle Death
    public void EntityOnDeath(Bullet bullet)
    {
        // Cancels pending tweens and delayed calls on this object, including a swap's endSwap,
        // then stops updates.
        LeanTween.cancel(this.gameObject);
        this.enabled = false;
    }
}
