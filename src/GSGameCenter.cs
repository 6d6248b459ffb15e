/*
 * Game Center version of GSInterface. Authenticate signs in and, on success, loads the player's
 * achievements into a local map. IncrementAchievement turns local progress into a percentage of
 * the final tier and reports it only when it exceeds the loaded value, then reloads the map.
 * SyncAchievements sends every mapped id through that same path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;

public class GSGameCenter : GSInterface
{
    /// <summary>
    /// Null until the first achievement load. IncrementAchievement returns early until
    /// then.
    /// </summary>
    private Dictionary<string,IAchievement> _currentAchievements;

    public override void Initialize ()
    {
        initIDs();
    }

    private void initIDs()
    {
        // Keys and Game Center ids are identical here, so the map mainly lists the achievements
        // SyncAchievements visits.
        _achievementID = new Dictionary<string, string>();
        _achievementID.Add(AchievementManager.ACHIEVEMENT_ELIMINATE, AchievementManager.ACHIEVEMENT_ELIMINATE);
        _achievementID.Add(AchievementManager.ACHIEVEMENT_CIVILIANS, AchievementManager.ACHIEVEMENT_CIVILIANS);
        _achievementID.Add(AchievementManager.ACHIEVEMENT_OBJECTS, AchievementManager.ACHIEVEMENT_OBJECTS);
        _achievementID.Add(AchievementManager.ACHIEVEMENT_UPGRADES, AchievementManager.ACHIEVEMENT_UPGRADES);
        _achievementID.Add(AchievementManager.ACHIEVEMENT_MODS, AchievementManager.ACHIEVEMENT_MODS);
        _achievementID.Add(AchievementManager.ACHIEVEMENT_STAGES, AchievementManager.ACHIEVEMENT_STAGES);
        _achievementID.Add(AchievementManager.ACHIEVEMENT_BOSSES, AchievementManager.ACHIEVEMENT_BOSSES);
    }

    public override void Authenticate(System.Action<bool> didAuthenticate)
    {
        System.Action<bool> subCallAction = delegate(bool success)
        {
            if (success)
            {
                Social.LoadAchievements (ProcessLoadedAchievements);
                // The load started above finishes later through its callback, so
                // didAuthenticate(true) can run before _currentAchievements is filled.
                didAuthenticate(true);
            }
            else
            {
                didAuthenticate(false);
            }
        };

        Social.localUser.Authenticate(subCallAction);
    }

    /// <summary>
    /// Rebuilds the map from scratch on each load. A duplicate id in the array would make
    /// Dictionary.Add throw.
    /// </summary>
    void ProcessLoadedAchievements (IAchievement[] achievements) 
    {
        // An empty result leaves an empty map.
        if(achievements.Length == 0)
        {
            Debug.Log ("Error: no achievements found");
            _currentAchievements = new Dictionary<string,IAchievement>();
            return;
        }

        Debug.Log ("Got " + achievements.Length + " achievements");

        _currentAchievements = new Dictionary<string,IAchievement>();
        foreach(IAchievement achievement in achievements)
        {
            Debug.Log (achievement.id + " " + achievement.percentCompleted);
            _currentAchievements.Add(achievement.id, achievement);
        }
    }

    public override void SignOut()
    {
        
    }

    public override void IncrementAchievement(string id)
    {
        if(_currentAchievements == null)
        {
            Debug.Log("No Interface detected.");
            return;
        }
        
        // The AchievementManager indexer throws if the id is missing. An id absent from the loaded
        // set counts as no progress.
        IAchievement achCurrent;
        _currentAchievements.TryGetValue(id, out achCurrent);
        AchievementManager.AchievementData targetAchievement = AchievementManager.Instance.GetAchievements()[id];
        // Progress as a percentage of the last tier. For example, progress 30 with a final tier of
        // 120 gives 25.
        float progressPercent = 100f * (float)targetAchievement.progress/(float)targetAchievement.tiers[targetAchievement.tiers.Count-1];
        // Only increases are reported. If 40 percent is already recorded, a local value of 25
        // sends nothing.
        if((achCurrent == null ? 0.0 : achCurrent.percentCompleted) < progressPercent)
        {
            Social.ReportProgress(_achievementID[id], progressPercent, (bool result) => {
                if (result)
                {
                    Debug.Log ("Successfully reported achievement progress");
                }
                else
                {
                    Debug.Log("Failed to report achievement");
                }
            });
        }
        // Reloads after every call, even when nothing was reported, so the next comparison sees
        // current platform values.
        Social.LoadAchievements (ProcessLoadedAchievements);
    }

    public override void SyncAchievements()
    {
        // Needs Initialize to have built _achievementID first. Each of the seven ids goes through
        // IncrementAchievement.
        foreach(string achievementID in _achievementID.Keys)
        {
            IncrementAchievement(achievementID);
        }
    }

    public override void OpenNativeAchievements()
    {
        Social.ShowAchievementsUI();
    }
}
