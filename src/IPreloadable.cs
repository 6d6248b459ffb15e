/// <summary>
/// A behaviour that loads its assets ahead of play, run by PreloadInterface.
/// </summary>
public interface IPreloadable {

	void PreloadAssets();
}
