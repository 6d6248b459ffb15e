using UnityEngine;

/// <summary>
/// Destroys its object once none of the particle systems on it or its children is alive.
/// </summary>
public class ParticleAutoDestroy : MonoBehaviour {

	void LateUpdate () {
		foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>()) {
			if (ps.IsAlive()) {
				return;
			}
		}
		Destroy(gameObject);
	}
}
