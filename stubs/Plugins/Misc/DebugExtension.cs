// Stands in for the DebugExtension drawing helpers: debug shapes are drawn in the editor only, so
// nothing happens here.
using UnityEngine;

public static class DebugExtension
{
	public static void DebugCircle(Vector3 position, Vector3 up, Color color, float radius, float duration) { }
}
