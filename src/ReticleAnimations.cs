using UnityEngine;

/// <summary>
/// The target marker on the Reticle prefab, parented to the unit a weapon has locked on.
/// </summary>
public class ReticleAnimations : MonoBehaviour {

	/// <summary>
	/// Takes the marker off its unit; it is destroyed at the end of the frame.
	/// </summary>
	public void RemoveSelf () {
		Destroy(gameObject);
	}
}
