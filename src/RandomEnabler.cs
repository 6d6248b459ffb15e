using UnityEngine;

public class RandomEnabler : MonoBehaviour {

    public float EnableChance = 0.5f;

    private void Awake()
    {
        // Decided once in Awake. An EnableChance of 0.3 keeps the object about 30% of the time,
        // and 1 always keeps it.
        if (Random.Range(0f, 1f) > EnableChance)
        {
            gameObject.SetActive(false);
        }
    }
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
