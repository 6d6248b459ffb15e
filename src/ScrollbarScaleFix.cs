/*
 * Sets the Scrollbar on this object to a handle size of 0 in both Awake and Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollbarScaleFix : MonoBehaviour 
{

    void Awake()
    {
        transform.GetComponent<Scrollbar>().size = 0;
    }

    // Use this for initialization
	void Start () 
    {
        transform.GetComponent<Scrollbar>().size = 0;
    }

}
