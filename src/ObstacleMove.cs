/*
 * Moves an object back and forth between its starting local position and that position plus
 * EndPoint, using eased timing. FixedUpdate waits Delay, eases toward the target over Period,
 * rests for RestTime, then swaps the two ends. After the return leg it waits GroupDelay before
 * restarting the delay, unless GroupDelay is -1. Every step's displacement is reported as velocity
 * to a CollisionControl2D that Start adds. Only objects flagged ParentedMovement write their
 * transform directly, and Start sets that flag on each ObstacleMove nested below this one.
 * PrevDelta exposes the last step's displacement.
 */
using UnityEngine;

public class ObstacleMove : MonoBehaviour
{
    public float Delay;
    public float Period;
    public Vector3 EndPoint;
    public float RestTime;
    public bool ParentedMovement;
    /// <summary>
    /// These are ray counts for the collision control. Start sets them to zero unless the object is
    /// tagged MovingPlatform.
    /// </summary>
    public Vector2 Sensitivity = new Vector2(2.0f, 2.0f);
    /// <summary>
    /// A value of -1 turns off the group wait. It also means Delay is applied only once, at the
    /// very start.
    /// </summary>
    public float GroupDelay = -1;

    private float _curDelay;

    private float _currentTime;

    private float _curRest;

    private float _curGroup;

    private Vector3 _startPos;

    private Vector3 _endPos;

    private Transform _parent;

    private Vector3 _targetPos;

    private Vector3 _prevPos;

    private Vector3 _curPos;

    private Vector2 _deltaPos;
    private Vector2 _preDeltaPos;
    private Vector2 _movementPos;

    private bool _reverse;

    private CollisionControl2D _collisionControl;
    
    void Awake()
    {
        _parent = this.gameObject.transform.parent;
        _curDelay = 0.0f;
        _currentTime = 0.0f;
        _curRest = 0.0f;
        _curGroup = 0.0f;

        _reverse = false;
    }

    // Use this for initialization
    void Start()
    {
        //Setup collisions when moving
        if (gameObject.GetComponent<Rigidbody2D>())
            DestroyImmediate(gameObject.GetComponent<Rigidbody2D>());

        if (this.gameObject.tag != "MovingPlatform")
        {
            Sensitivity = Vector2.zero;
        }

        _startPos = this.gameObject.transform.localPosition;
        _endPos = this.gameObject.transform.localPosition + EndPoint;
        _movementPos = _startPos;
        _preDeltaPos = _movementPos;
        _prevPos = _startPos;
        _targetPos = _endPos;

        // The controller is set up as a gravity-free, frictionless, non-bouncing mover that keeps
        // updating off camera. It collides with the Players and Enemies layers.
        _collisionControl = gameObject.AddComponent<CollisionControl2D>();
        _collisionControl.UpdateOffCamera = true;
        _collisionControl.VRayCount = (int)Sensitivity.y;
        _collisionControl.HRayCount = (int)Sensitivity.x;
        _collisionControl.jumpHeight = 0.0f;
        _collisionControl.timeToApex = 0.0f;
        _collisionControl.setUseGravity(false);
        _collisionControl.isStatic =  false;
        _collisionControl.friction = 0.0f;
        _collisionControl.bounce = 0.0f;

        int mask = 1 << LayerMask.NameToLayer("Players");
        mask |= 1 << LayerMask.NameToLayer("Enemies");

        _collisionControl.CollisionMask = mask;

        // GetComponentsInChildren includes this object itself, which is why the loop skips it.
        ObstacleMove[] moves = gameObject.GetComponentsInChildren<ObstacleMove>();

        foreach (ObstacleMove move in moves)
        {
            if (move.gameObject != this.gameObject)
            {
                move.ParentedMovement = true;
            }
        }
    }

    void FixedUpdate()
    {
        if (EndPoint != Vector3.zero)
        {
            if (_curDelay < Delay)
            {
                _curDelay += Time.fixedDeltaTime;
            }
            else if (_currentTime <= Period)
            {
                //Jump
                float t = _currentTime;
                float b = Period;
                Vector3 c = _targetPos - _prevPos;
                Vector3 p = _prevPos;
                // Quadratic ease-in-out over t scaled to 0..2: the first half accelerates and the
                // second half decelerates. For example, with c.x = 4 and p.x = 0, halfway gives t
                // = 1 and, after t-- in the else branch, −2 × (0 − 1) = 2. The end gives t = 2,
                // which becomes 1, and −2 × (1 − 2 − 1) = 4.
                t /= (b / 2);

                if (t < 1)
                {
                    _curPos.x = (c.x / 2) * t * t + p.x;
                    _curPos.y = (c.y / 2) * t * t + p.y;
                }
                else
                {
                    t--;
                    _curPos.x = -(c.x / 2) * (t * (t - 2) - 1) + p.x;
                    _curPos.y = -(c.y / 2) * (t * (t - 2) - 1) + p.y;
                }

                // _movementPos feeds the velocity computed below even when this object's transform
                // is not written.
                _movementPos = _curPos;

                if (ParentedMovement)
                {
                    gameObject.transform.localPosition = _curPos;
                }
                _currentTime += Time.fixedDeltaTime;
            }
            else if (_curRest < RestTime)
            {
                _curRest += Time.fixedDeltaTime;

                _movementPos = _curPos;

                if (ParentedMovement)
                {
                    gameObject.transform.localPosition = _curPos;
                }
            }
            else if (!_reverse)
            {
                _curRest = 0.0f;
                _currentTime = 0.0f;
                // The end just reached becomes the new start, and the old start becomes the target
                // for the next leg.
                _curPos = _targetPos;
                _targetPos = _prevPos;
                _prevPos = _curPos;
                _reverse = true;
            }
            else if (GroupDelay != -1 && _curGroup < GroupDelay)
            {
                // Inside FixedUpdate, Unity returns the fixed step from Time.deltaTime, so this
                // timer advances at the same rate as the others.
                _curGroup += Time.deltaTime;
            }
            else
            {
                // Delay is rewound only when group waiting is on.
                if (GroupDelay != -1)
                {
                    _curDelay = 0;
                    _curGroup = 0;
                }
                _curRest = 0.0f;
                _currentTime = 0.0f;
                _curPos = _targetPos;
                _targetPos = _prevPos;
                _prevPos = _curPos;
                _reverse = false;
            }
        }

        // Displacement since the last step divided by the fixed step gives velocity. For example,
        // 0.1 units over 0.02 seconds is 5 units per second. If EndPoint is zero, _movementPos
        // never moves from the start, so the velocity stays zero.
        _deltaPos = _movementPos - _preDeltaPos;
        _preDeltaPos = _movementPos;

        _collisionControl.setVelocityX(_deltaPos.x / Time.fixedDeltaTime);
        _collisionControl.setVelocityY(_deltaPos.y / Time.fixedDeltaTime);
    }

    /// <summary>
    /// Returns the last fixed step's displacement in local units, not divided by time.
    /// </summary>
    public Vector2 PrevDelta()
    {
        return (_deltaPos);
    }

    private void OnValidate()
    {

    }
}
