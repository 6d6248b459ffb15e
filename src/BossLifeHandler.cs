/*
 * Drives a boss health bar from the HP, SH and Name children under "Window", which Awake caches.
 * Start hides the object, and SetTarget binds it to an Entity and writes the target's name into
 * the Name text. While a target is set, Update sets the HP bar's x scale to the health fraction
 * and the shield bar's x scale to the shield fraction times that value. Update also calls
 * RemoveLifebar on the entity every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossLifeHandler : MonoBehaviour
{
    private GameObject _targetObject;
    private Entity _targetEntity;
    private GameObject _healthBar;
    private GameObject _shieldBar;
    private RectTransform _hRect;
    private RectTransform _sRect;
    private Vector3 _hpScale;
    private Vector3 _shScale;
    private GameObject _name;

    void Awake()
    {
        _healthBar = this.gameObject.transform.Find("Window").Find("HP").gameObject;
        _shieldBar = this.gameObject.transform.Find("Window").Find("SH").gameObject;
        _name = this.gameObject.transform.Find("Window").Find("Name").gameObject;
        _hRect = _healthBar.GetComponent<RectTransform>();
        _sRect = _shieldBar.GetComponent<RectTransform>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // SetTarget does not reactivate the object, so it stays hidden until something activates
        // it.
        this.gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Unity's null check is also true for a destroyed object, so a destroyed target stops the
        // updates; a non-null target without an Entity would throw below.
        if (_targetObject != null) {
            _hpScale = _hRect.localScale;
            _hpScale.x = _targetEntity.GetPercHealth();
            _hRect.localScale = _hpScale;
            _shScale = _sRect.localScale;
            // The shield is scaled by health: health 0.5 and shield 0.8 give a shield bar x of
            // 0.4, so with fractions up to 1 it never extends past the HP bar.
            _shScale.x = _targetEntity.GetPercShield() * _hpScale.x;
            _sRect.localScale = _shScale;
            _targetEntity.RemoveLifebar();
        }
    }
    
    public void SetTarget(GameObject target) {
        _targetObject = target;
        if (_targetObject != null) {
            _targetEntity = target.GetComponent<Entity>();
            _targetEntity.RemoveLifebar();
            _name.GetComponent<Text>().text = _targetObject.name;
        } else {
            _targetEntity = null;
        }
    }
}
