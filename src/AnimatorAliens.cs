using UnityEngine;

/// <summary>
/// The AnimatorBase of the aliens, whose body is a DragonBonesSprite in the rig.
/// </summary>
public class AnimatorAliens : AnimatorBase {

	public DragonBonesSprite DBSprite;

	protected override void Awake () {
		base.Awake();
		if (DBSprite == null) DBSprite = GetComponentInChildren<DragonBonesSprite>();
	}
}
