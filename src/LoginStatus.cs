/// <summary>
/// States of a daily task kept by DailyManager: 0 undone, 1 done with its reward pending, 2 done and
/// rewarded this day.
/// </summary>
public static class LoginStatus {

	public const int LoggedInThisDay = 2;
}
