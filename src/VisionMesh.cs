/*
 * Draws a sweeping 2D vision cone as a triangle-fan mesh on a child object and locks onto
 * Players-layer colliders that its rays touch. Update counts down the lock cooldown, turns the
 * facing while nothing is locked, and rebuilds the mesh only when the camera is within 30 units
 * and the cooldown is zero. updateMesh casts rays across the arc, may add corners of one nearby
 * box, sorts the points by angle and fans triangles from the origin. A lock sends OnVisionLocked,
 * and a lost target sends OnVisionLost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VisionMesh : MonoBehaviour
{
    /// <summary>
    /// Degrees per second, and updateAngle flips its sign outside MinAngle and MaxAngle.
    /// </summary>
    public float Speed = 30;
    /// <summary>
    /// Cone width in degrees, which also sets the ray count: Arc/5 rounded up, plus one, so 20
    /// gives five rays.
    /// </summary>
    public float Arc = 20;
    public float Range = 8;
    /// <summary>
    /// Seconds of cooldown after a lock, during which the cone is hidden and no new lock is taken.
    /// </summary>
    public float Timeout = 2f;
    public float StartAngle;
    /// <summary>
    /// A value of -1 in either bound turns off the back-and-forth limits.
    /// </summary>
    public float MinAngle = -1;
    public float MaxAngle = -1;
    public Material VisionMat;
    /// <summary>
    /// Set false on death so that Update stops rebuilding the mesh.
    /// </summary>
    private bool _willUpdate = true;

    private GameObject _cone;
    private GameObject _currentTarget;
    private GameObject _camera;
    private MeshFilter _meshFilter;
    private MeshRenderer _meshRenderer;
    private List<Vector2> _vertex;
    private Vector3[] _vArray;
    private int[] _tris;
    private Vector2[] _uvs;

	private float _facing;
    /// <summary>
    /// Lock cooldown in seconds, and zero means free to lock and redraw.
    /// </summary>
    private float _curTime;

    private void Awake()
    {
        
    }

    // Use this for initialization
    protected void Start () {
        // The first mesh is built before _facing takes StartAngle, so it faces zero until Update
        // rebuilds it. Start needs an Entity on this object and an object tagged MainCamera.
        _cone = new GameObject();
        _cone.name = "Vision";
        _cone.transform.SetParent(gameObject.transform);
        _cone.transform.localPosition = new Vector3();
            
        Mesh mesh = new Mesh();
        updateMesh(mesh);
        _meshFilter = _cone.AddComponent<MeshFilter>();
        _meshRenderer = _cone.AddComponent<MeshRenderer>();
        _meshFilter.mesh = mesh;
        _meshRenderer.material = VisionMat;
        _meshRenderer.material.color = new Color(1, 0, 0, 0.5f);
        _meshRenderer.receiveShadows = false;
        _meshRenderer.useLightProbes = false;
        _meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        _meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        Color c = _cone.GetComponent<Renderer>().material.color;
        _cone.GetComponent<Renderer>().material.color = c;
        _facing = StartAngle;
        // Order -1 draws the cone behind Characters-layer sprites at order 0 or above.
        _cone.GetComponent<Renderer>().sortingLayerName = "Characters";
        _cone.GetComponent<Renderer>().sortingOrder = -1;
        _camera = GameObject.FindGameObjectWithTag("MainCamera");
        gameObject.GetComponent<Entity>().EntityOnDeath += EntityOnDeath;
	}

    /// <summary>
    /// True when both points are about equally far from the origin, within 0.2, with direction
    /// ignored: (3, 4) and (0, 5.1) match.
    /// </summary>
    private bool approxPoint(Vector3 v1, Vector3 v2) {
        float dist1 = Mathf.Sqrt(Mathf.Pow(v1.y,2)+Mathf.Pow(v1.x,2));
        float dist2 = Mathf.Sqrt(Mathf.Pow(v2.y, 2) + Mathf.Pow(v2.x, 2));
        return Mathf.Abs(dist1 - dist2) < 0.2f;
    }

    private void updateMesh(Mesh mesh) {
        mesh.Clear();
        _vertex = new List<Vector2>();
        var mask = 1 << LayerMask.NameToLayer("Obstacles");
        mask |= 1 << LayerMask.NameToLayer("Destructibles");
        mask |= 1 << LayerMask.NameToLayer("Players");

        Vector2 fromvector = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
        float length = Range;
        float arc = Arc;

        // One collider within Range on the same layers, which is used below only if it is a box.
        Collider2D closestCollider = Physics2D.OverlapCircle(fromvector, length, mask);

        float densityAngle = Mathf.Ceil(arc/5);
        for (int i = 0; i <= densityAngle; i++) {
            // With Arc 20, densityAngle is 4, so anglev runs -20, -10, 0, 10 and 20, and after the
            // half-arc shift the rays point at _facing minus 30, 20 and 10, then _facing and
            // _facing plus 10.
            float anglev = arc * 2 / densityAngle * (i-2);
            var angledvector = new Vector2(Mathf.Cos(Mathf.Deg2Rad * (_facing + anglev - arc*0.5f)) * length
                , Mathf.Sin(Mathf.Deg2Rad * (_facing + anglev - arc * 0.5f)) * length);
            RaycastHit2D hit = Physics2D.Raycast(fromvector, angledvector, length, mask);
            if (hit.collider != null) {
                // A hit adds the local impact point, and a miss adds the ray's full-length offset.
                _vertex.Add(transform.InverseTransformPoint(hit.point));
                if (hit.collider 
                    && hit.collider.gameObject.layer == LayerMask.NameToLayer("Players")
                    && _currentTarget == null) {
                    // Only the first player hit locks, and setCurrentTarget also refuses while the
                    // cooldown runs.
                    setCurrentTarget(hit.collider.gameObject);
                }
            }
            else {
                _vertex.Add(angledvector);
            }
        }
        var col = closestCollider;
        if (col != null && col as BoxCollider2D) {
            var closest = col.gameObject.transform.position;
            // Bearing to the box in degrees, moved into 0 to 360, so an object at (-1, -1) gives
            // -135, which is stored as 225.
            float directionangle = Mathf.Atan2(closest.y - gameObject.transform.position.y
                , closest.x - gameObject.transform.position.x);
            directionangle *= Mathf.Rad2Deg;
            if (directionangle < 0) {
                directionangle += 360;
            }

            // Passes when the bearing is within Arc minus 6 of _facing, with no wrap: for Arc 20
            // and _facing 220, a bearing of 225 passes since 5 < 14.
            if (Mathf.Abs(directionangle - _facing) < arc - 6) {
                Vector3 bl = transform.InverseTransformPoint(new Vector2(col.bounds.min.x + 0.05f, col.bounds.min.y + 0.05f));
                Vector3 tl = transform.InverseTransformPoint(new Vector2(col.bounds.min.x + 0.05f, col.bounds.max.y - 0.05f));
                Vector3 br = transform.InverseTransformPoint(new Vector2(col.bounds.max.x - 0.05f, col.bounds.min.y + 0.05f));
                Vector3 tr = transform.InverseTransformPoint(new Vector2(col.bounds.max.x - 0.05f, col.bounds.max.y - 0.05f));

                RaycastHit2D hit1 = Physics2D.Raycast(fromvector, bl, length, mask);
                RaycastHit2D hit2 = Physics2D.Raycast(fromvector, tl, length, mask);
                RaycastHit2D hit3 = Physics2D.Raycast(fromvector, br, length, mask);
                RaycastHit2D hit4 = Physics2D.Raycast(fromvector, tr, length, mask);

                // A corner point is kept only when its ray strikes this same collider.
                if (hit1.collider == col) {
                    _vertex.Add(transform.InverseTransformPoint(hit1.point));
                }
                if (hit2.collider == col) {
                    _vertex.Add(transform.InverseTransformPoint(hit2.point));
                }
                if (hit3.collider == col) {
                    _vertex.Add(transform.InverseTransformPoint(hit3.point));
                }
                if (hit4.collider == col) {
                    _vertex.Add(transform.InverseTransformPoint(hit4.point));
                }

                if (hit1.collider == col
                    || hit2.collider == col
                    || hit3.collider == col
                    || hit4.collider == col) {
                    if (col.gameObject.layer == LayerMask.NameToLayer("Players")
                        && _currentTarget == null) {
                        setCurrentTarget(col.gameObject);
                    }
                }
            }
        }

        // Edge vertices are ordered by angle across the sweep so the fan follows the outline.
        float sweepMid = _facing - arc * 0.5f + arc / densityAngle * (densityAngle - 4);
        // The key is each point's signed angle from sweepMid. For Arc 20 that is _facing minus 10,
        // so points run from the clockwise side to the counter-clockwise side.
        _vertex.Sort((a, b) => Mathf.DeltaAngle(sweepMid, Mathf.Atan2(a.y, a.x) * Mathf.Rad2Deg)
            .CompareTo(Mathf.DeltaAngle(sweepMid, Mathf.Atan2(b.y, b.x) * Mathf.Rad2Deg)));

        // The origin is inserted after sorting so that it stays first as the hub all triangles
        // share.
        _vertex.Insert(0, new Vector3(0, 0, 0));
        _vArray = new Vector3[_vertex.Count];
        for (int i = 0; i < _vArray.Length; i++) {
            _vArray[i] = new Vector3(_vertex[i].x, _vertex[i].y, 0);
        }
        mesh.vertices = _vArray;

        // N vertices make N-2 triangles, so six vertices give four triangles and twelve indices.
        int triSize = 3 * (_vArray.Length - 2);
        _tris = new int[triSize];

        int n = 0;
        int m = 0;
        int flag = 1;
        int flag2 = 2;
        // The triangles are (0,1,2), (0,2,3) and so on, and neighbours in sorted order share an
        // edge. The lines appear in the Scene view.
        for (int i = 0; i < triSize; i+= 3) {
            _tris[n++] = m;
            _tris[n++] = flag;
            _tris[n++] = flag2;
            Debug.DrawLine(transform.TransformPoint(_vArray[m]), transform.TransformPoint(_vArray[flag]));
            Debug.DrawLine(transform.TransformPoint(_vArray[flag]), transform.TransformPoint(_vArray[flag2]));
            Debug.DrawLine(transform.TransformPoint(_vArray[flag2]), transform.TransformPoint(_vArray[m]));
            flag++;
            flag2++;
        }
        mesh.triangles = _tris;

        _uvs = new Vector2[_vertex.Count];
        for (int i = 0; i < _vertex.Count; i++) {
            // Even indexes, including the hub, get (0,0), and odd indexes get (1,1).
            if (i % 2 == 0) {
                _uvs[i] = new Vector2(0, 0);
            }
            else {
                _uvs[i] = new Vector2(1, 1);
            }
        }
        mesh.uv = _uvs;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// Clockwise comparator about the origin that starts at straight up. Points with x of zero or
    /// more come first. On the vertical axis y decides, and otherwise the cross product decides,
    /// with the farther of two collinear points first. For example, a at (0, 1) and b at (1, 0)
    /// give det -1, so a comes first.
    /// </summary>
    bool clockLess(Vector2 a, Vector2 b) {
        Vector2 c = Vector2.zero;
        if (((a.x - c.x) >= 0 && (b.x - c.x) < 0)) {
            return true;
        }
        if (((a.x - c.x) < 0 && (b.x - c.x) >= 0)) {
            return false;
        }
        if (((a.x - c.x) == 0 && (b.x - c.x) == 0)) {
            if (((a.y - c.y) >= 0 || (b.y - c.y) >= 0))
                return a.y > b.y;
            return b.y > a.y;
        }

        // compute the cross product of vectors (center -> a) x (center -> b)
        float det = (a.x - c.x) * (b.y - c.y) - (b.x - c.x) * (a.y - c.y);
        if (det < 0)
            return true;
        if (det > 0)
            return false;

        // points a and b are on the same line from the center
        // check which point is closer to the center
        float d1 = ((a.x - c.x) * (a.x - c.x) + (a.y - c.y) * (a.y - c.y));
        float d2 = ((b.x - c.x) * (b.x - c.x) + (b.y - c.y) * (b.y - c.y));
        return d1 > d2;
    }

    // Update is called once per frame
    protected void Update ()
    {
        // The floor at zero lets the equality tests below trigger once the cooldown ends.
        _curTime = Mathf.Max(0,_curTime - Time.deltaTime);
        if (gameObject.getDistanceTo(_camera) <= 30)
        {
            if (_curTime == 0)
            {
                updateAngle();
                if (_willUpdate)
                {
                    updateMesh(_meshFilter.mesh);
                }
            }
            else
            {
                // While the cooldown runs, the cone stays hidden and does not turn.
                _meshFilter.mesh.Clear();
            }

        }
        else
        {
            _meshFilter.mesh.Clear();
        }
        // The lock is re-checked only after the cooldown ends, even when the camera is far away.
        if (_currentTarget && _curTime == 0)
        {
            var angleto = gameObject.getAngleTo(_currentTarget);
            bool result = TargetFunctions.checkLineOfSight(gameObject
                ,_currentTarget.GetComponent<BoxCollider2D>()
            ,gameObject.getGlobalPos()
            , angleto, Range);
            if (gameObject.getDistanceTo(_currentTarget) >= Range + 0.5f 
                || !result)
            {
                _currentTarget = null;
                gameObject.SendMessage("OnVisionLost", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// The cone turns only while nothing is locked. Speed changes sign on every frame that _facing
    /// is outside the bounds, and _facing wraps only above 360.
    /// </summary>
    private void updateAngle() {
        if (_currentTarget == null) {
            _facing += Speed * Time.deltaTime;
            if (_facing > 360) {
                _facing -= 360;
            }

            if (MinAngle != -1 && MaxAngle != -1) {
                if (_facing < MinAngle || _facing > MaxAngle) {
                    Speed *= -1;
                }
            }
        }
    }

    /// <summary>
    /// After this runs Update no longer rebuilds, so the cone stays empty while lock tracking
    /// continues.
    /// </summary>
    private void EntityOnDeath(Bullet bullet) {
        _willUpdate = false;
        _meshFilter.mesh.Clear();
    }

    private void setCurrentTarget(GameObject go) {
        if (_curTime != 0) {
            return;
        }

        _curTime = Timeout;
        _currentTarget = go;
        // The effect spawns here, then is parented to the target at its origin so that it follows
        // the target. The asset must carry a ParticleSystem.
        var explosion = Instantiate(AssetManager.Instance.Load("YellowExplosion"),
            gameObject.transform.position, gameObject.transform.rotation) as GameObject;
        var ps = explosion.GetComponent<ParticleSystem>();
        ps.Play();
        ps.GetComponent<Renderer>().sortingLayerName = "Animations";
        explosion.AddComponent<ParticleAutoDestroy>();
        ps.transform.SetParent(_currentTarget.transform);
        ps.transform.localPosition = Vector3.zero;
        gameObject.SendMessage("OnVisionLocked", _currentTarget, SendMessageOptions.DontRequireReceiver);
    }
}
