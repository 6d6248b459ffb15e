/// <summary>
/// Holds the ad network configuration as public static strings, grouped by platform. For Android
/// and iOS there are Unity Ads game IDs, Fuse continue and daily zone IDs, Chartboost app IDs and
/// signatures, and AdMob app and ad unit IDs. There are also Unity Ads zone names for a default
/// video and five rewarded-video zones. Numbered fields, such as the second to fifth daily and
/// rewarded zones, are separate settings beside the unnumbered one. The fields are neither const
/// nor readonly, so any code can assign new values at runtime, and readers see whatever was last
/// written.
/// </summary>
public class AppAdsSettings {
	public static string AndroidIDUnity = "YOUR_ANDROID_UNITY_ADS_GAME_ID";
	public static string IOSIDUnity = "YOUR_IOS_UNITY_ADS_GAME_ID";
	public static string DefaultZoneIdUnity = "video";
	public static string RewardedZoneIdUnity = "rewardedVideo";
	public static string RewardedZoneIdUnity2 = "rewardedVideo2";
	public static string RewardedZoneIdUnity3 = "rewardedVideo3";
	public static string RewardedZoneIdUnity4 = "rewardedVideo4";
	public static string RewardedZoneIdUnity5 = "rewardedVideo5";
	public static string AndroidContinueZoneIdFuse = "YOUR_ANDROID_FUSE_CONTINUE_ZONE_ID";
	public static string AndroidDailyZoneIdFuse = "YOUR_ANDROID_FUSE_DAILY_ZONE_ID";
	public static string AndroidDailyZoneIdFuse2 = "YOUR_ANDROID_FUSE_DAILY_ZONE_ID_2";
	public static string AndroidDailyZoneIdFuse3 = "YOUR_ANDROID_FUSE_DAILY_ZONE_ID_3";
	public static string AndroidDailyZoneIdFuse4 = "YOUR_ANDROID_FUSE_DAILY_ZONE_ID_4";
	public static string AndroidDailyZoneIdFuse5 = "YOUR_ANDROID_FUSE_DAILY_ZONE_ID_5";
	public static string IOSContinueZoneIdFuse = "YOUR_IOS_FUSE_CONTINUE_ZONE_ID";
	public static string IOSDailyZoneIdFuse = "YOUR_IOS_FUSE_DAILY_ZONE_ID";
	public static string IOSDailyZoneIdFuse2 = "YOUR_IOS_FUSE_DAILY_ZONE_ID_2";
	public static string IOSDailyZoneIdFuse3 = "YOUR_IOS_FUSE_DAILY_ZONE_ID_3";
	public static string IOSDailyZoneIdFuse4 = "YOUR_IOS_FUSE_DAILY_ZONE_ID_4";
	public static string IOSDailyZoneIdFuse5 = "YOUR_IOS_FUSE_DAILY_ZONE_ID_5";

	public static string AndroidIDChartboost = "YOUR_ANDROID_CHARTBOOST_APP_ID";
	public static string IOSIDChartboost = "YOUR_IOS_CHARTBOOST_APP_ID";
	public static string AndroidSignatureChartboost = "YOUR_ANDROID_CHARTBOOST_APP_SIGNATURE";
	public static string IOSSignatureChartboost = "YOUR_IOS_CHARTBOOST_APP_SIGNATURE";

	public static string AndroidIDAdMob = "YOUR_ANDROID_ADMOB_APP_ID";
	public static string IOSIDAdMob = "YOUR_IOS_ADMOB_APP_ID";
	public static string AndroidAdUnitIDAdMob = "YOUR_ANDROID_ADMOB_AD_UNIT_ID";
	public static string IOSAdUnitIDAdMob = "YOUR_IOS_ADMOB_AD_UNIT_ID";
}
