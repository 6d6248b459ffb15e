/*
 * Runs a repeating laser cycle driven by per-frame timers. It waits Delay seconds, charging during
 * the last half second, then grows the Beam child over Period seconds and holds it for ActiveTime
 * seconds. It then stays off for GroupDelay seconds before resetting every timer. Each phase
 * change plays an animation on the DragonBonesSprite and sends OnLaserCharge, OnLaserFire or
 * OnLaserEnd up the hierarchy, with no receiver required. Start captures the beam's editor scale
 * as the growth reference and shrinks the beam to zero.
 */
using UnityEngine;

public class ObstacleLaser : MonoBehaviour
{
    private Vector3 _finalScale;

    private GameObject _beam;
    private GameObject _end;

    private DragonBonesSprite _animator;

    public float Delay;

    public float Period;

    public float ActiveTime;

    public float GroupDelay;

    private float _curDelay;

    private float _currentTime;

    private float _curRest;

    private float _curGroup;

    /// <summary>
    /// This field is left at its default zero vector, so the growth in Update adds no offset.
    /// </summary>
    private Vector3 _prevScale;

    private Vector3 _curScale;

    private bool _charging;

    private bool _firing;

    private bool _idle;

    // Use this for initialization
    void Awake()
    {
        _animator = gameObject.GetComponent<DragonBonesSprite>();
        // Awake requires a child named Beam. The End child under it is optional.
        _beam = gameObject.transform.Find("Beam").gameObject;

        if (_beam.transform.Find("End"))
        {
            _end = _beam.transform.Find("End").gameObject;
        }
    }

    void Start()
    {
        _curDelay = 0.0f;
        _currentTime = 0.0f;
        _curRest = 0.0f;
        _curGroup = 0.0f;
        _charging = false;
        _firing = false;
        _idle = false;

        _finalScale = _beam.transform.localScale;
        _beam.transform.localScale = Vector3.zero;

        if (_end != null)
        {
            // End's x scale is the inverse of a quarter of the beam's final x scale. For example,
            // a beam x scale of 4 gives 1 / (4 × 0.25) = 1.
            _end.transform.localScale = new Vector3(1.0f / (_finalScale.x * 0.25f), 1.5f, 1.5f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_curDelay < Delay)
        {
            _curDelay += Time.deltaTime;

            // Charging starts once less than 0.5 seconds of the delay remain. The _charging flag
            // makes it happen once per cycle.
            if (!_charging && Delay - _curDelay < 0.5f)
            {
                gameObject.SendMessageUpwards("OnLaserCharge", null, SendMessageOptions.DontRequireReceiver);
                _animator.PlayAnimation("charging");
                _charging = true;
            }

            if (_beam.activeSelf)
            {
                _beam.SetActive(false);
            }
        }
        else if (_currentTime <= Period)
        {
            float t = _currentTime;
            float b = Period;
            // c is recomputed from the beam's current scale every frame, and t/b runs from 0 to 1.
            // For example, with a final x of 1, a current x of 0.4 and t/b of 0.5, the new x is (2
            // − 0.4) × 0.5 = 0.8.
            Vector3 c = (_finalScale * 2.0f) - _beam.transform.localScale;
            Vector3 p = _prevScale;

            _curScale.x = (c.x * t / b) + p.x;
            _curScale.y = (c.y * t / b) + p.y;
            _curScale.z = 1.0f;

            _beam.transform.localScale = _curScale;
            // The timer advances after scaling, so the first firing frame uses t = 0 and the beam
            // starts from zero size.
            _currentTime += Time.deltaTime;

            if (!_firing)
            {
                gameObject.SendMessageUpwards("OnLaserFire", null, SendMessageOptions.DontRequireReceiver);
                _animator.PlayAnimation("fire");
                _firing = true;
                _idle = false;
                _beam.SetActive(true);
            }
        }
        else
        {
            // During ActiveTime the beam keeps whatever scale the growth phase left it at.
            if (_curRest < ActiveTime)
            {
                _curRest += Time.deltaTime;
            }
            else if (_curGroup < GroupDelay && GroupDelay != -1)
            {
                _curGroup += Time.deltaTime;
                _beam.transform.localScale = Vector3.zero;

                if (!_idle)
                {
					_animator.PlayAnimation("idle");
                    gameObject.SendMessageUpwards("OnLaserEnd", null, SendMessageOptions.DontRequireReceiver);
                    _idle = true;
                    _charging = false;
                    _firing = false;
                }

                if (_beam.activeSelf)
                {
                    _beam.SetActive(false);
                }
            }
            else
            {
                // Zeroing every timer returns the laser to the Delay phase, so the cycle starts
                // over.
                _curDelay = 0.0f;
                _currentTime = 0.0f;
                _curRest = 0.0f;
                _curGroup = 0.0f;
                _beam.transform.localScale = Vector3.zero;

                // The end message and idle animation are also sent here when the off phase was
                // skipped, because _idle is still false at that point.
                if (!_idle)
                {
					_animator.PlayAnimation("idle");
                    gameObject.SendMessageUpwards("OnLaserEnd", null, SendMessageOptions.DontRequireReceiver);
                    _idle = true;
                    _charging = false;
                    _firing = false;
                }

                if (_beam.activeSelf)
                {
                    _beam.SetActive(false);
                }
            }
        }
    }
}
