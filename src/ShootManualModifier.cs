/*
 * Replaces ShootBase's own firing loop with player-driven shots aimed at a dummy target child. On
 * enable it creates the dummy once, caches sibling components, stops ShootBase's routine and fills
 * the hold timer, so the first held shot is ready at once. A press fires immediately, and a held
 * button fires while the timer has reached FireRate, which FixedUpdate refills. On any frame with
 * no shot, Update releases the target and advances ShootBase's cooldown.
 */
using UnityEngine;

public class ShootManualModifier : MonoBehaviour
{
    /// <summary>
    /// Seconds counted toward FireRate, capped at FireRate by FixedUpdate.
    /// </summary>
    private float _manualRate;
    private ShootBase _shootBase;
    private PlayerControl _playerControl;
    private CharControl _charControl;
    private AnimatorBase _animatorBase;

    private GameObject _dummyTarget;

	void OnEnable ()
	{
	    Debug.Log("Start Manual");
        if (_dummyTarget == null)
        {
            _dummyTarget = (GameObject)Instantiate(AssetManager.Instance.Load("ShootDummyTarget"));
            _dummyTarget.transform.SetParent(gameObject.transform);
            _dummyTarget.transform.localPosition = new Vector3(2f, 1f, 0f);
        }
	    _animatorBase = gameObject.GetComponent<AnimatorBase>();
        _playerControl = gameObject.GetComponent<PlayerControl>();
        _charControl = gameObject.GetComponent<CharControl>();
        _shootBase = gameObject.GetComponent<ShootBase>();
        _shootBase.StopShootUpdateRoutine();
        _manualRate = _shootBase.FireRate;
    }

    protected void FixedUpdate()
    {
        _manualRate += Time.fixedDeltaTime;
        if (_manualRate > _shootBase.FireRate)
        {
            _manualRate = _shootBase.FireRate;
        }
    }

    public bool HoldShoot()
    {
        if (_manualRate >= _shootBase.FireRate)
        {
            _manualRate = _shootBase.FireRate;
            return true;
        }
        return false;
    }

    void Update()
    {
        if (_playerControl.KeyFire())
        {
            shoot();
            return;
        }

        if (_playerControl.HoldFire())
        {
            if (HoldShoot())
            {
                shoot();
                return;
            }
        }
        
        // Reached only on frames without a shot, because both firing branches return first.
        _shootBase.ManualReleaseTarget();
        _shootBase.ManualCooldown(Time.deltaTime);
    }
    
    private void shoot()
    {
        if (_shootBase == null)
        {
            _shootBase = gameObject.GetComponent<ShootBase>();
            _shootBase.StopShootUpdateRoutine();
        }
        _shootBase.ManualCheckRange();
        _shootBase.ManualNoTargetFire(_dummyTarget);
        // After each shot the dummy moves 4 units to the side given by flipX, mirrored again while
        // wall-sticking, so the next shot aims there. For example, flipX true and WallStick true
        // give -4 and then 4.
        var localNumber = _animatorBase.SprRenderer.flipX ? -4 : 4;
        localNumber = (_charControl.WallStick) ? localNumber*-1 : localNumber;
        _dummyTarget.transform.localPosition = new Vector3(localNumber, 1f, 0f);
    }
}
