/*
 * Moves a box-collider body each physics step by casting rays from just inside its edges along the
 * intended step, cutting the step short at the first box collider hit, then moving a kinematic
 * Rigidbody2D with MovePosition. FixedUpdate adds gravity, calls Move, then applies ground
 * friction and bounce reflection using the overshoot recorded during the casts. Move runs the
 * horizontal casts before the vertical ones; each pass refills FrameCollisions and raises the
 * floor, ceiling, wall, edge and bounce events. A moving obstacle found by a cast, or handed over
 * by another body through SetPlatform, adds its previous delta to this step.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D), typeof(LayerMask))]
public class CollisionControl2D : MonoBehaviour {
    /// <summary>
    /// Handlers receive the object that was hit; the edge events pass null.
    /// </summary>
    public delegate void CollisionEvent(GameObject wall);

    public event CollisionEvent CCBounceCheck;
    public event CollisionEvent CCFloorCheck;
    public event CollisionEvent CCCeilingCheck;
    public event CollisionEvent CCRightEdgeCheck;
    public event CollisionEvent CCLeftEdgeCheck;
    public event CollisionEvent CCWallJump;
    public event CollisionEvent CCLeftWallCheck;
    public event CollisionEvent CCRightWallCheck;

    /// <summary>
    /// Contact flags for the latest Move. Reset clears only the four flags; objectX and objectY are
    /// cleared at the start of their own cast pass.
    /// </summary>
    public struct CurrentCollisions {
        public bool above;
        public bool below;
        public bool left;
        public bool right;
        public GameObject objectY;
        public GameObject objectX;

        public void Reset () {
            above = below = false;
            left = right = false;
        }
    }

    /// <summary>
    /// Corners of the collider shrunk by the skin width, rebuilt at the start of every Move.
    /// </summary>
    private struct RaycastOrigins {
        public Vector2 topLeft;
        public Vector2 topRight;
        public Vector2 botLeft;
        public Vector2 botRight;
    }

    /// <summary>
    /// When false, the body moves only while GOMacros.getDistanceTo between it and the main camera
    /// returns 30 or less; otherwise its rigidbody is put to sleep.
    /// </summary>
    public bool UpdateOffCamera = true;

    /// <summary>
    /// CalculateRaySpacing raises any count other than 1 to at least 2, so 0 or a negative value
    /// becomes 2; a count of 1 casts a single ray from the corner.
    /// </summary>
    public int HRayCount = 2;
    public int VRayCount = 2;

    private float _hRaySpacing;
    private float _vRaySpacing;

    private GameObject _camera;
    private BoxCollider2D _boxCollider;

    public LayerMask CollisionMask;

    /// <summary>
    /// Rays start this far inside the collider so a body resting flush against a surface still
    /// detects it; accepted hits are trimmed back by the same margin.
    /// </summary>
    private const float _skinWidth = .015f;

    /// <summary>
    /// Derived by calculateGravity from jumpHeight and timeToApex, so values typed into gravity or
    /// jumpVelocity are overwritten.
    /// </summary>
    public float gravity;
    public float jumpHeight = 7;
    public float timeToApex = .5f;
    public float jumpVelocity;
    public bool UseGravity;

    public bool isStatic;

    public float friction;

    /// <summary>
    /// Fraction of velocity kept and reversed on impact; 0 turns off bounce handling in
    /// FixedUpdate.
    /// </summary>
    public float bounce;
    private float _preBounce;

    /// <summary>
    /// Per-axis distance removed from the step by hits, added back to the velocity when it is
    /// reflected; cleared only when a bounce is applied.
    /// </summary>
    private Vector2 _bounceVel;
    private bool _didBounceY;
    private bool _didBounceX;

    private float _dirX, _dirY;
    private bool _didCollide;
    private float _rayLength;
    private Bounds _tempBounds;

    public CurrentCollisions FrameCollisions;
    private RaycastOrigins _raycastOrigins;

    /// <summary>
    /// Whether the first (left-most) and last (right-most) vertical ray hit during the latest
    /// vertical pass.
    /// </summary>
    private bool [] _edges = new bool [2];

    private Vector3 _velocity;

    /// <summary>
    /// Extra displacement from a carrying platform, zeroed at the start of each Move's platform
    /// step.
    /// </summary>
    private Vector2 _platformDiffs;

    private Rigidbody2D _rigidBody;
    private ObstacleMove _currentPlatform;

    private float _smoothX, _smoothY, _smoothZ;

    /// <summary>
    /// Ray origins and spacing come from the collider bounds at this point; spacing is not
    /// recalculated later unless CalculateRaySpacing is called again.
    /// </summary>
    void Awake () {
        _boxCollider = gameObject.GetComponent<BoxCollider2D> ();
        UpdateRaycastOrigins ();
        CalculateRaySpacing ();
        calculateGravity ();
        FrameCollisions = new CurrentCollisions ();
        _velocity = new Vector3 ();
    }
    /// <summary>
    /// Keeps the derived gravity values in step with inspector edits to jumpHeight or timeToApex.
    /// </summary>
    void OnValidate () {
        calculateGravity ();
    }
    /// <summary>
    /// Dropping all subscribers so the destroyed component holds no handler references.
    /// </summary>
    void OnDestroy () {
        CCBounceCheck = null;
        CCFloorCheck = null;
        CCCeilingCheck = null;
        CCRightEdgeCheck = null;
        CCLeftEdgeCheck = null;
        CCWallJump = null;
        CCLeftWallCheck = null;
        CCRightWallCheck = null;
    }
    /// <summary>
    /// A rigidbody added here is kinematic with position and rotation frozen, so it is moved by
    /// MovePosition in Move rather than by simulated forces.
    /// </summary>
    void Start () {
        _rigidBody = gameObject.GetComponent<Rigidbody2D> ();
        if (_rigidBody == null) {
            _rigidBody = gameObject.AddComponent<Rigidbody2D> ();
            _rigidBody.useAutoMass = false;
            _rigidBody.mass = 1;
            _rigidBody.drag = 0;
            _rigidBody.angularDrag = 0;
            _rigidBody.gravityScale = 1;
            _rigidBody.isKinematic = true;
            _rigidBody.interpolation = RigidbodyInterpolation2D.None;
            _rigidBody.sleepMode = RigidbodySleepMode2D.NeverSleep;
            _rigidBody.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
            _rigidBody.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
        }
        _currentPlatform = null;
        // Looked up by tag; FixedUpdate repeats the lookup while none is found.
        _camera = GameObject.FindGameObjectWithTag ("MainCamera");
    }
    /// <summary>
    /// Example: jumpHeight 7, timeToApex 0.5 gives gravity -(2*7)/0.25 = -56 and jumpVelocity
    /// 56*0.5 = 28; starting at 28 and slowing by 56 per second peaks after 0.5 s, 28*0.5/2 = 7
    /// units up.
    /// </summary>
    public void calculateGravity () {
        gravity = -(2 * jumpHeight) / Mathf.Pow (timeToApex, 2f);
        jumpVelocity = Mathf.Abs (gravity) * timeToApex;
    }

    void Update () {
    }

    void FixedUpdate () {
        if (_camera == null) {
            _camera = GameObject.FindGameObjectWithTag ("MainCamera");
        }
        if (GOMacros.getDistanceTo (gameObject, _camera) <= 30f || UpdateOffCamera) {
            if (_rigidBody.IsSleeping ()) {
                _rigidBody.WakeUp ();
            }
            // Gravity builds up only while the previous step found no floor.
            if (UseGravity && !FrameCollisions.below) {
                _velocity.y += gravity * Time.fixedDeltaTime;
            }
            // _velocity is per second; scaling by the fixed step turns it into this step's
            // displacement.
            Move (_velocity * Time.fixedDeltaTime);
        } else {
            if (_rigidBody.IsAwake()) {
                _rigidBody.Sleep ();
            }
        }
        // Runs after Move, so below reflects this step. Example: x velocity 10 with friction 0.2
        // becomes 8, then 6.4, and snaps to 0 once it drops under 1; speeds already under 1 are
        // left alone.
        if (UseGravity && FrameCollisions.below && friction > 0) {
            if (Mathf.Abs (_velocity.x) > 1) {
                _velocity.x -= _velocity.x * friction;
                if (Mathf.Abs (_velocity.x) < 1) {
                    _velocity.x = 0;
                }
            }
        }
        if (_didBounceY && bounce > 0) {
            _didBounceY = false;
            // Example: velocity.y -10, step -0.2 trimmed to -0.05 stores _bounceVel.y -0.15; with
            // bounce 0.5 the new velocity.y is (-10 - 0.15) * -1 * 0.5 = 5.075.
            _velocity.y = (_velocity.y + _bounceVel.y) * -1 * bounce;
            if (CCBounceCheck != null) {
                CCBounceCheck (FrameCollisions.objectY);
            }
            _bounceVel.y = 0;
        }
        if (_didBounceX && bounce > 0) {
            _didBounceX = false;
            _velocity.x = (_velocity.x + _bounceVel.x) * -1 * bounce;
            if (CCBounceCheck != null) {
                CCBounceCheck (FrameCollisions.objectX);
            }
            _bounceVel.x = 0;
        }
    }

    public void setUseGravity (bool b) {
        UseGravity = b;
    }

    public void setVelocityX (float x) {
        _velocity.x = x;
    }
    public void setVelocityY (float y) {
        _velocity.y = y;
    }

    public Vector3 GetVelocity () {
        return _velocity;
    }
    public void AddVelocity (Vector3 velocity) {
        _velocity.x += velocity.x;
        _velocity.x = Mathf.SmoothDamp (_velocity.x, _velocity.x, ref _smoothX, .1f);
        _velocity.y += velocity.y;
        _velocity.z += velocity.z;
    }

    /// <summary>
    /// Uses velocity.x already trimmed by the horizontal pass, so the vertical rays start where the
    /// body will stand after moving sideways.
    /// </summary>
    void VerticalCollisions (ref Vector3 velocity) {
        // Mathf.Sign returns 1 for 0, so a zero vertical step casts upward.
        _dirY = Mathf.Sign (velocity.y);
        _rayLength = Mathf.Abs (velocity.y) + _skinWidth;
        _didCollide = false;
        FrameCollisions.objectY = null;
        _edges [0] = _edges [1] = false;
        bool passPlatformHit = false;
        for (int i = 0; i < VRayCount; ++i) {
            Vector2 rayOrigin = ((_dirY == -1) ? _raycastOrigins.botLeft : _raycastOrigins.topLeft) + Vector2.right * (_vRaySpacing * i + velocity.x);
            // The body's own collider is switched off for the cast so the ray cannot hit it.
            _boxCollider.enabled = false;
            RaycastHit2D hit = Physics2D.Raycast (rayOrigin, Vector2.up * _dirY, _rayLength, CollisionMask);
            _boxCollider.enabled = true;

            Debug.DrawRay (rayOrigin, Vector2.up * _rayLength * _dirY, Color.red);
            // PassPlatform objects are ignored while moving up, letting the body pass through them
            // from below.
            if (hit.collider != null && (hit.collider.gameObject != gameObject) && (!(hit.collider.gameObject.tag == "PassPlatform" && _dirY > 0))) {
                // A PassPlatform hit at distance 0 means the ray starts inside it; the ray is
                // skipped and the floor or ceiling result is withheld for this step, even if other
                // rays hit.
                if(hit.collider.gameObject.tag == "PassPlatform" && hit.distance == 0) {
                    passPlatformHit = true;
                    continue;
                }
                // A body on the Obstacles layer registers itself as the carrier of whatever
                // controlled body it touches, and a body touching an Obstacles-layer mover with
                // ObstacleMove adopts it as its platform.
                CollisionControl2D cc = hit.collider.GetComponent<CollisionControl2D> ();
                if (cc && gameObject.layer == LayerMask.NameToLayer ("Obstacles")) {
                    cc.SetPlatform (gameObject.GetComponent<ObstacleMove> ());
                }
                if (cc && hit.collider.gameObject.layer == LayerMask.NameToLayer ("Obstacles")) {
                    if (hit.collider.GetComponent<ObstacleMove> ()) {
                        _currentPlatform = hit.collider.GetComponent<ObstacleMove> ();
                    }
                }
                // Only box colliders stop the body, and bodies on the Obstacles or Traps layers
                // are never stopped here, though they still register platforms.
                if (hit.collider as BoxCollider2D && gameObject.layer != LayerMask.NameToLayer ("Obstacles") && gameObject.layer != LayerMask.NameToLayer ("Traps")) {
                    _preBounce = velocity.y;
                    // Example: a step of -0.2 hitting at distance 0.065 becomes (0.065 - 0.015) *
                    // -1 = -0.05.
                    velocity.y = (hit.distance - _skinWidth) * _dirY;
                    _bounceVel.y += _preBounce - velocity.y;
                    // Later rays then accept only hits up to slightly beyond this one.
                    _rayLength = hit.distance + .05f;
                    _didCollide = true;
                    FrameCollisions.objectY = hit.collider.gameObject;

                    if (i == 0) {
                        _edges [0] = true;
                    } else if (i == VRayCount - 1) {
                        _edges [1] = true;
                    }
                    _didBounceY = true;
                }
            }
        }
        // Raised after every vertical pass, including one where no ray hit.
        onEdgeCheck (_edges);
        if (_didCollide && !passPlatformHit) {
            if (_dirY == -1) {
                FrameCollisions.below = true;
                // On landing the stored velocity is reset to one step of gravity, e.g. -56 * 0.02
                // = -1.12, so the next step still probes the floor; this is skipped while bouncing
                // off a non-platform, and on a platform it applies only when exactly one outer ray
                // hit.
                if ((bounce == 0 && _currentPlatform == null) || (_currentPlatform != null && _edges [0] != _edges [1])) {
                    _velocity.y = gravity * Time.fixedDeltaTime;
                }
                onFloorCollide ();
            } else {
                FrameCollisions.above = true;
                onCeilingCollide ();
            }
        }
    }
    private void onFloorCollide () {
        if (CCFloorCheck != null) {
            CCFloorCheck (FrameCollisions.objectY);
        }
    }
    private void onCeilingCollide () {
        if (CCCeilingCheck != null) {
            CCCeilingCheck (FrameCollisions.objectY);
        }
    }
    /// <summary>
    /// Only the left ray hitting means the right side hangs past a ledge, and the reverse for the
    /// left; both or neither hitting raises nothing.
    /// </summary>
    private void onEdgeCheck (bool[] e) {
        if (e [0] && !e [1]) {
            if (CCRightEdgeCheck != null) {
                CCRightEdgeCheck (null);
            }
        } else if (!e [0] && e [1]) {
            if (CCLeftEdgeCheck != null) {
                CCLeftEdgeCheck (null);
            }
        }
    }
    /// <summary>
    /// RaycastAll returns every collider along each ray; the distance check below keeps the nearest
    /// accepted hit because _rayLength shrinks to each one taken.
    /// </summary>
    void HorizontalCollisions (ref Vector3 velocity) {
        _dirX = Mathf.Sign (velocity.x);
        _rayLength = Mathf.Abs (velocity.x) + _skinWidth;
        _didCollide = false;
        FrameCollisions.objectX = null;
        bool passPlatformHit = false;
        for (int i = 0; i < HRayCount; ++i) {
            // Rays start at the bottom corner on the moving side and step upward by the spacing.
            Vector2 rayOrigin = ((_dirX == -1) ? _raycastOrigins.botLeft : _raycastOrigins.botRight) + Vector2.up * (_hRaySpacing * i);
            _boxCollider.enabled = false;
            RaycastHit2D[] hits = Physics2D.RaycastAll (rayOrigin, Vector2.right * _dirX, _rayLength, CollisionMask);
            _boxCollider.enabled = true;

            Debug.DrawRay (rayOrigin, Vector2.right * _rayLength * _dirX, Color.red);
            for (int j = 0; j < hits.Length; ++j) {
                var hit = hits[j];
                if (hit.collider != null && (hit.collider.gameObject != gameObject) && (hit.collider.gameObject.tag != "PassPlatform")) {
                    CollisionControl2D cc = hit.collider.GetComponent<CollisionControl2D> ();
                    if (cc && gameObject.layer == LayerMask.NameToLayer ("Obstacles")) {
                        cc.SetPlatform (gameObject.GetComponent<ObstacleMove> ());
                    }
                    if (cc && hit.collider.gameObject.layer == LayerMask.NameToLayer ("Obstacles")) {
                        if (hit.collider.GetComponent<ObstacleMove> ()) {
                            _currentPlatform = hit.collider.GetComponent<ObstacleMove> ();
                        }
                    }
                    if (hit.collider as BoxCollider2D && gameObject.layer != LayerMask.NameToLayer ("Obstacles") && gameObject.layer != LayerMask.NameToLayer ("Traps")) {
                        // While a platform is set, hits from the lowest ray are ignored;
                        // _currentPlatform is cleared at the end of every Move, so here it comes
                        // from SetPlatform or an earlier hit in this pass.
                        if ((_currentPlatform == null || !(i == 0)) && hit.distance <= _rayLength) {
                            _preBounce = velocity.x;
                            velocity.x = (hit.distance - _skinWidth) * _dirX;
                            _bounceVel.x += _preBounce - velocity.x;
                            // Unlike the vertical pass, no margin is added, so later rays must hit
                            // at least as close.
                            _rayLength = hit.distance;
                            _didCollide = true;
                            FrameCollisions.objectX = hit.collider.gameObject;
                            _didBounceX = true;
                        }
                    }
                }
            }
        }
        if (_didCollide && !passPlatformHit) {
            if (_dirX == -1) {
                FrameCollisions.left = true;
            } else {
                FrameCollisions.right = true;
            }
            onWallCollide ();
        }
    }
    /// <summary>
    /// CCWallJump depends on below, while the side events follow the direction of the hit.
    /// </summary>
    private void onWallCollide () {
        if (!FrameCollisions.below) {
            if (CCWallJump != null) {
                CCWallJump (FrameCollisions.objectX);
            }
        }
        if (FrameCollisions.left) {
            if (CCLeftWallCheck != null) {
                CCLeftWallCheck (FrameCollisions.objectX);
            }
        }
        if (FrameCollisions.right) {
            if (CCRightWallCheck != null) {
                CCRightWallCheck (FrameCollisions.objectX);
            }
        }
    }

    /// <summary>
    /// Origins must be rebuilt and flags cleared before casting; horizontal runs first so the
    /// vertical rays can use the trimmed sideways step.
    /// </summary>
    public void Move (Vector3 velocity) {
        UpdateRaycastOrigins ();
        FrameCollisions.Reset ();

        _didBounceY = false;
        _didBounceX = false;

        // With gravity off, both axes are cast even at zero velocity so resting contacts are still
        // reported.
        if (velocity.x != 0 || !UseGravity) {
            HorizontalCollisions (ref velocity);
        }
        if (velocity.y != 0 || !UseGravity) {
            VerticalCollisions (ref velocity);
        }
        _platformDiffs = new Vector2 (0, 0);
        // The platform is consumed here, so it must be detected again or handed over each step to
        // keep carrying the body.
        if (_currentPlatform != null) {
            MoveWithPlatform ();
            _currentPlatform = null;
        }
        _rigidBody.MovePosition (_rigidBody.position + (Vector2)velocity + _platformDiffs);
    }

    public void SetPlatform (ObstacleMove obj) {
        _currentPlatform = obj;
    }

    private void setPlatformDelta (Vector2 diffs) {
        _platformDiffs = diffs;
    }

    /// <summary>
    /// Adds the platform's previous delta, then corrects overlap by checking above, below, right
    /// and left in that order, stopping at the first match. Example: body bottom at 1.98 on a
    /// platform top at 2.0 with centres aligned gives temp -0.02, lifting the body by 0.02.
    /// </summary>
    public void MoveWithPlatform () {
        Vector2 delta = _currentPlatform.PrevDelta ();
        setPlatformDelta (delta);
        BoxCollider2D bc = _currentPlatform.GetComponent<BoxCollider2D> ();
        float temp = 0;
        if (_boxCollider.bounds.min.y < bc.bounds.max.y) {
            if (_boxCollider.bounds.center.y > bc.bounds.center.y) {
                if (_boxCollider.bounds.center.x > bc.bounds.min.x) {
                    if (_boxCollider.bounds.center.x < bc.bounds.max.x) {
                        temp = _boxCollider.bounds.min.y - bc.bounds.max.y;
                        _platformDiffs.y -= temp;
                        return;
                    }
                }
            }
        }
        if (_boxCollider.bounds.max.y > bc.bounds.min.y) {
            if (_boxCollider.bounds.center.y < bc.bounds.center.y) {
                if (_boxCollider.bounds.center.x > bc.bounds.min.x) {
                    if (_boxCollider.bounds.center.x < bc.bounds.max.x) {
                        temp = _boxCollider.bounds.max.y - bc.bounds.min.y;
                        _platformDiffs.y -= temp;
                        return;
                    }
                }
            }
        }
        if (_boxCollider.bounds.min.x < bc.bounds.max.x) {
            if (_boxCollider.bounds.center.x > bc.bounds.center.x) {
                if (_boxCollider.bounds.center.y < bc.bounds.max.y) {
                    if (_boxCollider.bounds.center.y > bc.bounds.min.y) {
                        temp = _boxCollider.bounds.min.x - bc.bounds.max.x;
                        _platformDiffs.x -= temp;
                        return;
                    }
                }
            }
        }
        if (_boxCollider.bounds.max.x > bc.bounds.min.x) {
            if (_boxCollider.bounds.center.x < bc.bounds.center.x) {
                if (_boxCollider.bounds.center.y < bc.bounds.max.y) {
                    if (_boxCollider.bounds.center.y > bc.bounds.min.y) {
                        temp = _boxCollider.bounds.max.x - bc.bounds.min.x;
                        _platformDiffs.x -= temp;
                    }
                }
            }
        }
    }

    void UpdateRaycastOrigins () {
        _tempBounds = _boxCollider.bounds;
        // Bounds.Expand changes the total size, so -2 * skin moves each side in by one skin width.
        _tempBounds.Expand (-2 * _skinWidth);

        _raycastOrigins.botLeft.x = _tempBounds.min.x;
        _raycastOrigins.botLeft.y = _tempBounds.min.y;
        _raycastOrigins.botRight.x = _tempBounds.max.x;
        _raycastOrigins.botRight.y = _tempBounds.min.y;
        _raycastOrigins.topLeft.x = _tempBounds.min.x;
        _raycastOrigins.topLeft.y = _tempBounds.max.y;
        _raycastOrigins.topRight.x = _tempBounds.max.x;
        _raycastOrigins.topRight.y = _tempBounds.max.y;
    }
    /// <summary>
    /// Example: a collider 1.03 wide shrinks to 1.0; with VRayCount 3 the spacing is 0.5, placing
    /// rays at 0, 0.5 and 1.0 from the left.
    /// </summary>
    public void CalculateRaySpacing () {
        if (_boxCollider != null) {
            Bounds bounds = _boxCollider.bounds;
            bounds.Expand (-2 * _skinWidth);

            if (HRayCount != 1) {
                HRayCount = Mathf.Clamp (HRayCount, 2, int.MaxValue);
                _hRaySpacing = bounds.size.y / (HRayCount - 1);
            } else {
                _hRaySpacing = bounds.size.y * .5f;
            }

            if (VRayCount != 1) {
                VRayCount = Mathf.Clamp (VRayCount, 2, int.MaxValue);
                _vRaySpacing = bounds.size.x / (VRayCount - 1);
            } else {
                _vRaySpacing = bounds.size.x * .5f;
            }
        }
    }
}
