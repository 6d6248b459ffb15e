/*
 * Wraps the Android system vibrator through Unity's Java bridge. Initialize must run first to
 * fetch the current activity's vibrator service; until then every call does nothing and
 * HasVibrator returns false.
 */
using UnityEngine;
public static class Vibration {
	public static AndroidJavaClass unityPlayer;
	public static AndroidJavaObject currentActivity;
	public static AndroidJavaObject vibrator;
	
	public static void Initialize() {
		unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService", "vibrator");
	}
	public static void Vibrate() {
		if (vibrator != null){
			// Each Vibrate overload cancels any running vibration before starting the new one.
			Cancel();
			vibrator.Call("vibrate");
		}
	}
	public static void Vibrate(long milliseconds) {
		if (vibrator != null){
			Cancel();
			vibrator.Call("vibrate", milliseconds);
		}
	}
	public static void Vibrate(long[] pattern, int repeat) {
		if (vibrator != null){
			Cancel();
			vibrator.Call("vibrate", pattern, repeat);
		}
	}
	public static bool HasVibrator() {
		if (vibrator == null) {
			return false;
		}
		return vibrator.Call<bool>("hasVibrator");
	}
	public static void Cancel() {
		if (vibrator != null){
			vibrator.Call("cancel");
		}
	}
}
