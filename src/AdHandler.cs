/// <summary>
/// Defines the contract each ad provider implements: readiness check, load, reload, name, and a
/// show that reports a Result.
/// </summary>
public abstract class AdHandler {
    public enum Result { SUCCESS, FAILED, CANCELLED }
    public abstract bool IsReady();
    public abstract void Load();
    public abstract void Reload();
    public abstract void Show(int type, System.Action<Result> callback);
    public abstract string Name();
}
