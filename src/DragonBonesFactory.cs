using System.Collections.Generic;

/// <summary>
/// Keeps the DragonBones armatures built so far, by export path, so each is built once.
/// </summary>
public class DragonBonesFactory {

	public static DragonBonesFactory Instance { get; } = new DragonBonesFactory();

	private HashSet<string> _armatures = new HashSet<string>();

	public void AddArmature (string path) {
		_armatures.Add(path);
	}

	/// <summary>
	/// Drops every cached armature; the next sprite to start builds its own again.
	/// </summary>
	public void ClearArmatureCache () {
		_armatures.Clear();
	}
}
