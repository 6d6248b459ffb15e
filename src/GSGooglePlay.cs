/*
 * Google Play Games version of GSInterface. Initialize activates the Play Games platform so
 * Unity's Social calls go to it, and maps each AchievementManager id to a Play Games id.
 * IncrementAchievement sends only the step difference between local progress and the platform's
 * steps. Opening the native list syncs every mapped achievement first.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;

public class GSGooglePlay : GSInterface
{
    public override void Initialize ()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

        // Activate the Google Play Games platform
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        initIDs();
    }

    private void initIDs()
    {
        _achievementID = new Dictionary<string, string>();
        _achievementID.Add(AchievementManager.ACHIEVEMENT_ELIMINATE, "YOUR_ACHIEVEMENT_ID_1");
        _achievementID.Add(AchievementManager.ACHIEVEMENT_CIVILIANS, "YOUR_ACHIEVEMENT_ID_2");
        _achievementID.Add(AchievementManager.ACHIEVEMENT_OBJECTS, "YOUR_ACHIEVEMENT_ID_3");
        _achievementID.Add(AchievementManager.ACHIEVEMENT_UPGRADES, "YOUR_ACHIEVEMENT_ID_4");
        _achievementID.Add(AchievementManager.ACHIEVEMENT_MODS, "YOUR_ACHIEVEMENT_ID_5");
        _achievementID.Add(AchievementManager.ACHIEVEMENT_STAGES, "YOUR_ACHIEVEMENT_ID_6");
        _achievementID.Add(AchievementManager.ACHIEVEMENT_BOSSES, "YOUR_ACHIEVEMENT_ID_7");
    }

    public override void Authenticate(System.Action<bool> didAuthenticate)
    {
        // The callback is passed straight through, with no achievement load after sign-in.
        Social.localUser.Authenticate(didAuthenticate);
    }

    public override void SignOut()
    {
        PlayGamesPlatform.Instance.SignOut();
    }

    public override void IncrementAchievement(string id)
    {
        Achievement achCurrent = PlayGamesPlatform.Instance.GetAchievement(_achievementID[id]);
        // If local progress is 30 and the platform has 25 steps, an increment of 5 is sent. Equal
        // or higher platform steps send nothing.
        if(achCurrent.CurrentSteps < AchievementManager.Instance.GetAchievements()[id].progress)
        {
            int progressLeftToCurrentAchievement = AchievementManager.Instance.GetAchievements()[id].progress - achCurrent.CurrentSteps;
            PlayGamesPlatform.Instance.IncrementAchievement(
                _achievementID[id], progressLeftToCurrentAchievement, (bool success) =>
                {
                });
        }
    }

    public override void SyncAchievements()
    {
        foreach(string achievementID in _achievementID.Keys)
        {
            IncrementAchievement(achievementID);
        }
    }

    public override void OpenNativeAchievements()
    {
        // Syncing first lets the list reflect local progress.
        SyncAchievements();
        PlayGamesPlatform.Instance.ShowAchievementsUI();
    }
}
