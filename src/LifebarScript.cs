using UnityEngine;

/// <summary>
/// The bar under a unit, on the Lifebar prefab: the Anchor_H and Anchor_S children are scaled in
/// x to the health and shield left, the HP and SH texts show the numbers. Used both as an
/// Entity's life bar and as a weapon's cooldown bar with an ammo count.
/// </summary>
public class LifebarScript : MonoBehaviour {

	public int Ammo { get; private set; }

	private Transform _healthBar;
	private Transform _shieldBar;
	private TextMesh _healthText;
	private TextMesh _shieldText;

	/// <summary>
	/// A life bar starts hidden; Entity shows it once the unit is hurt, and always for players.
	/// </summary>
	public void Init () {
		SetVisible(false);
	}

	/// <summary>
	/// Both values are fractions from 0 to 1.
	/// </summary>
	public void RefreshDisplay (float health, float shield) {
		findParts();
		if (_healthBar != null) setWidth(_healthBar, health);
		if (_shieldBar != null) setWidth(_shieldBar, shield);
	}

	/// <summary>
	/// Shows the numbers, and sizes the bars against the maxima of the Entity that owns the bar.
	/// </summary>
	public void RefreshDisplayText (int health, int shield) {
		findParts();
		if (_healthText != null) _healthText.text = health.ToString();
		if (_shieldText != null) _shieldText.text = shield.ToString();
		Entity entity = transform.parent != null ? transform.parent.GetComponent<Entity>() : null;
		if (entity != null) {
			RefreshDisplay(entity.GetMaxHealth() > 0 ? (float)health / entity.GetMaxHealth() : 0f,
				entity.GetMaxShield() > 0 ? (float)shield / entity.GetMaxShield() : 0f);
		}
	}

	public void RefreshAmmo (int ammo) {
		Ammo = ammo;
	}

	public void SetVisible (bool visible) {
		GOMacros.SetVisible(gameObject, visible);
	}

	private void findParts () {
		if (_healthBar == null) _healthBar = transform.Find("Anchor_H");
		if (_shieldBar == null) _shieldBar = transform.Find("Anchor_S");
		if (_healthText == null) _healthText = textAt("HP");
		if (_shieldText == null) _shieldText = textAt("SH");
	}

	private TextMesh textAt (string name) {
		Transform t = transform.Find(name);
		return t != null ? t.GetComponent<TextMesh>() : null;
	}

	private static void setWidth (Transform bar, float fraction) {
		Vector3 s = bar.localScale;
		s.x = Mathf.Clamp01(fraction);
		bar.localScale = s;
	}
}
