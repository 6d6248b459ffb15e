using UnityEngine;

public class PlayWalkAnim : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Asks for "Walk" every frame on the first Animator in this object or its children.
        gameObject.GetComponentInChildren<Animator>().Play("Walk");
    }
}
