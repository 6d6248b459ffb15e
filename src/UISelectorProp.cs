/*
 * Holds a per-object cursor offset and scale that UISelector applies.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UISelectorProp : MonoBehaviour {

    public Vector3 Position = new Vector3(0,0,0);
    public Vector3 Scale = new Vector3(1,1,1);

}
