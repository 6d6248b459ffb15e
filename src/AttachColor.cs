/// <summary>
/// Units named by their position in SaveManager.CharData, for upgrade look-ups by index.
/// </summary>
public enum AttachColor {
	GHOST = 6,
	GROW = 7,
	GOBLYN = 12
}
