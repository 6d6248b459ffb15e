/*
 * Moves the boss each physics step toward or away from a target, keeps it inside a box placed
 * relative to its parent, and sends it across the room when it touches the left or right edge.
 * Update takes a target from the homing-missile weapon, or failing that from the guns. FixedUpdate
 * then steps the Rigidbody2D using the Follow/Run flags and Speed, which HunterBossPhases changes
 * during the fight. A swap turns both weapons off and tweens the boss for 4 s. endSwap then turns
 * one weapon back on according to HunterBossPhases.Phase.
 */
using UnityEngine;

public class HunterBossMovement : MonoBehaviour
{
    public float RangeToTarget = 10f;
    public float Speed = 0.06f;
    public bool FollowX;
    public bool RunX;
    public bool BoundX;
    public float BoundMinX;
    public float BoundMaxX;
    public bool FollowY;
    public bool RunY;
    public bool BoundY;
    public float BoundMinY;
    public float BoundMaxY;

    /// <summary>
    /// HunterBossPhases reads this as the point summoned hunters are placed around.
    /// </summary>
    public Vector3 RoomCenter = new Vector3(28, 5);
    private Vector3 _roomCenter = new Vector3(28, 5);

    private HunterBossHMissiles _hMissiles;
    private HunterBossGuns _guns;
    private HunterBossPhases _fsm;
    private GameObject _currentTarget;
    private Rigidbody2D _rigidBody;
    private Rigidbody2D _targetBody;
    private SpriteRenderer _sprite;
    private AnimatorBase _animatorRig;
    private Vector2 _currentPos;
    private float _angleToTarget;

    private bool _swapping;

    private void Start()
    {
        _hMissiles = gameObject.GetComponent<HunterBossHMissiles>();
        _guns = gameObject.GetComponent<HunterBossGuns>();
        _fsm = gameObject.GetComponent<HunterBossPhases>();
        _rigidBody = gameObject.GetComponent<Rigidbody2D>();
        _sprite = gameObject.GetComponent<SpriteRenderer>();
        _animatorRig = gameObject.GetComponent<AnimatorBase>();
        _currentTarget = null;
        _targetBody = null;
        _swapping = false;

        // The bounds are entered relative to the parent and shifted once here into world
        // coordinates, matching the rigidbody positions clamped in FixedUpdate.
        BoundMinX += gameObject.transform.parent.position.x;
        BoundMaxX += gameObject.transform.parent.position.x;
        BoundMinY += gameObject.transform.parent.position.y;
        BoundMaxY += gameObject.transform.parent.position.y;

        gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath; 
    }

    private void Update()
    {
        if (_rigidBody == null)
        {
            _rigidBody = gameObject.GetComponent<Rigidbody2D>();
        }

        // A target is looked up only while none is held. Unity's null check also becomes true once
        // the held target is destroyed, which triggers a new lookup. The target's Rigidbody2D is
        // cached for FixedUpdate.
        if (_currentTarget == null)
        {
            _currentTarget = _hMissiles.GetCurrentTarget();
            if (_currentTarget == null)
            {
                _currentTarget = _guns.GetCurrentTarget();
            }
            if (_currentTarget != null)
            {
                _targetBody = _currentTarget.GetComponent<Rigidbody2D>();
            }
        }
    }

    private void FixedUpdate()
    {
        // Nothing moves without a target or during a swap, so the tween alone drives the position
        // then.
        if (_currentTarget == null || _swapping) { return; }

        float enX = _rigidBody.position.x;
        float enY = _rigidBody.position.y;
        float tgtX = _targetBody.position.x;
        float tgtY = _targetBody.position.y;
        float angle = Mathf.Atan2(tgtY - enY, tgtX - enX);

        float distToTarget = GOMacros.getDistanceTo(gameObject, _currentTarget);

        _currentPos = _rigidBody.position;

        // Positive when the boss is too far, negative when too close, applied along the line to
        // the target on both axes. With Speed 0.06, range 10 and a target 15 away, the boss steps
        // 0.3 toward it; at 5 away with RunX set, it steps 0.3 away.
        float distTrust = distToTarget - RangeToTarget;
        if ((RunX && distTrust < 0f) || (FollowX && distTrust > 0f))
        {
            _currentPos.x += distTrust * Mathf.Cos(angle) * Speed;
            _currentPos.y += distTrust * Mathf.Sin(angle) * Speed;
        }
        
        // Uses the y already moved above. With Speed 0.05 and the target 4 higher, FollowY adds
        // 0.2 and RunY subtracts 0.2; FollowY wins if both flags are set.
        float yTrust = (tgtY - _currentPos.y);
        if (FollowY)
        {
            _currentPos.y += yTrust * Speed;
        } else if (RunY)
        {
            _currentPos.y -= yTrust * Speed;
        }


        // Bounds
        _currentPos.x = Mathf.Clamp(_currentPos.x, BoundMinX, BoundMaxX);
        _currentPos.y = Mathf.Clamp(_currentPos.y, BoundMinY, BoundMaxY);

        // Exact equality works because Clamp returns the bound itself once the position reaches or
        // passes it. Touching the left edge sends the boss to 8 units inside the right edge, and
        // the right edge mirrors this.
        if (_currentPos.x == BoundMinX)
        {
            _swapping = true;
            _guns.Activate(false);
            _hMissiles.Activate(false);
            _animatorRig.Play("Move");
            LeanTween.move(gameObject, new Vector3(BoundMaxX - 8, _currentPos.y, 0), 4f).setEase(LeanTweenType.easeOutSine).setOnComplete(endSwap);
        }

        if (_currentPos.x == BoundMaxX)
        {
            _swapping = true;
            _guns.Activate(false);
            _hMissiles.Activate(false);
            _animatorRig.Play("Move");
            LeanTween.move(gameObject, new Vector3(BoundMinX + 8, _currentPos.y, 0), 4f).setEase(LeanTweenType.easeOutSine).setOnComplete(endSwap);
        }

        // The clamped position is still applied this step, before the tween takes over.
        _rigidBody.MovePosition(_currentPos);
        // Faces the target, flipping when it lies to the left.
        _sprite.flipX = Mathf.Cos(angle) < 0;
    }

    private void endSwap()
    {
        // Guns resume in phases 2, 4 and 5 and homing missiles in phase 3; in phase 1 neither
        // does.
        _swapping = false;
        _animatorRig.Play("Idle");
        if (_fsm.Phase == 2 || _fsm.Phase == 4 || _fsm.Phase == 5)
        {
            _guns.Activate(true);
        } else if (_fsm.Phase == 3)
        {
            _hMissiles.Activate(true);
        }
    }

    public void EntityOnDeath(Bullet bullet)
    {
        // LeanTween.cancel stops every tween tied to the boss object, including a running swap and
        // delayed calls created on it, and disabling stops movement.
        LeanTween.cancel(gameObject);
        enabled = false;
    }
}
