/*
 * Spins the Spinner child like a wheel: each physics step rotates it about z by InitialForce × the
 * fixed time step and lowers InitialForce by Friction, so the speed falls linearly to a stop.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoulleteSpinner : MonoBehaviour 
{

    public float InitialForce;
    public float Friction;
    private GameObject _spinner;

    private RectTransform _spinTransform;
    private Vector3 _angles;
    private Quaternion _qt;
    void OnEnable ()
    {
        _angles.z = 0;
        if (_spinTransform != null) _spinTransform.eulerAngles = _angles;
        // Re-enabling resets the wheel to 0° and Friction to 5, overriding the inspector value.
        Friction = 5;
    }

    // Use this for initialization
    void Start () 
    {
        _spinner = gameObject.transform.Find("Spinner").gameObject;
        _spinTransform = _spinner.GetComponent<RectTransform>();
        _angles = new Vector3();
        
    }
	
	// Update is called once per frame
	void Update ()
	{
	    
	}

    void FixedUpdate()
    {
        // Example: force 500, friction 5, step 0.02 s gives 10° on the first step and 505° in
        // total over 100 steps.
        _angles.z = InitialForce * Time.fixedDeltaTime;

        if (InitialForce > 0.0f)
        {
            _spinTransform.Rotate(_angles);
            InitialForce -= Friction;
        }
        else
        {
            InitialForce = 0.0f;
            Debug.Log(_spinTransform.rotation.eulerAngles.z);
        }
        
    }

}
