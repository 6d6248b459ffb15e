using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Short helpers on GameObjects, callable as GOMacros.X(go, ...) or go.X(...). Angles are in
/// degrees and distances are measured in the x-y plane.
/// </summary>
public static class GOMacros {

	public static void SetScale(this GameObject go, float x, float y, float z) {
		go.transform.localScale = new Vector3(x, y, z);
	}

	/// <summary>
	/// Channels are 0 to 255. Tints the object's SpriteRenderer, else its UI Graphic.
	/// </summary>
	public static void SetColor(this GameObject go, float r, float g, float b, float a) {
		Color c = new Color(r / 255f, g / 255f, b / 255f, a / 255f);
		SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
		if (sr != null) {
			sr.color = c;
			return;
		}
		Graphic graphic = go.GetComponent<Graphic>();
		if (graphic != null) {
			graphic.color = c;
		}
	}

	/// <summary>
	/// From a to b, counter-clockwise from +x: a target straight above gives 90.
	/// </summary>
	public static float getAngleTo(this GameObject a, GameObject b) {
		Vector3 d = b.transform.position - a.transform.position;
		return Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Switches every Renderer on the object and its children.
	/// </summary>
	public static void SetVisible(this GameObject go, bool visible) {
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true)) {
			r.enabled = visible;
		}
	}

	/// <summary>
	/// True when the first Renderer on the object or its children is enabled.
	/// </summary>
	public static bool IsVisible(this GameObject go) {
		Renderer r = go.GetComponentInChildren<Renderer>(true);
		return r != null && r.enabled;
	}

	public static void drawRayTo(this GameObject a, GameObject b, Color color) {
		Debug.DrawRay(a.transform.position, b.transform.position - a.transform.position, color);
	}

	/// <summary>
	/// Finds the named sprite in an atlas; a missing one falls back to Resources, which gives a
	/// blank sprite of that name.
	/// </summary>
	public static Sprite loadSpritefromAtlas(this MonoBehaviour mono, string atlas, string name) {
		foreach (Sprite s in AssetManager.Instance.LoadSpriteAtlas(atlas)) {
			if (s != null && s.name == name) {
				return s;
			}
		}
		return AssetManager.Instance.LoadSprite(atlas + "/" + name);
	}

	public static float getDistanceTo(this GameObject a, GameObject b) {
		return Vector2.Distance(a.transform.position, b.transform.position);
	}

	public static void translateLocal(this GameObject go, float x, float y, float z) {
		go.transform.localPosition += new Vector3(x, y, z);
	}

	/// <summary>
	/// The point of a's collider box nearest to b; a's position when it has no collider.
	/// </summary>
	public static Vector3 getPointOfContact(this GameObject a, GameObject b) {
		Collider2D c = a.GetComponent<Collider2D>();
		if (c == null) {
			return a.transform.position;
		}
		Bounds box = c.bounds;
		Vector3 p = b.transform.position;
		return new Vector3(Mathf.Clamp(p.x, box.min.x, box.max.x), Mathf.Clamp(p.y, box.min.y, box.max.y), a.transform.position.z);
	}

	public static Vector2 getGlobalPos(this GameObject go) {
		return go.transform.position;
	}
}
