using UnityEngine;

/// <summary>
/// Start is empty, so attaching this component changes nothing at runtime.
/// </summary>
public class BlurPlatformDependent : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
}
