/*
 * Fills a scroll view with achievement slots taken from AchievementManager. Start finds the
 * Viewport/Content child and calls drawAchievements. drawAchievements copies the manager's
 * achievement dictionary and can reorder the copy by progress or at random. It then instantiates
 * one slot prefab per non-hidden entry under that content and asks the ScrollFilmLayer on the same
 * object to lay them out. Any sort value other than ORDERED draws at most three slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementLoader : MonoBehaviour
{
    private enum SortType
    {
        ORDERED = 0,
        PROGRESS = 1,
        RANDOM = 2,
    }
    /// <summary>
    /// Compared as an int against SortType values. 0 draws every visible achievement in dictionary
    /// order, while 1 and 2 sort first. Any value other than 0 stops after three slots, so an
    /// unknown value such as 5 draws the first three unsorted.
    /// </summary>
    public int SortingType;
    private GameObject _content;
    void Start()
    {
        // Transform.Find returns null for a missing child, so an object without Viewport/Content
        // throws here and nothing is drawn.
        _content = base.gameObject.transform.Find("Viewport").Find("Content").gameObject;
        drawAchievements();
    }

    void drawAchievements()
    {
        UnityEngine.Object achievementSlot = AssetManager.Instance.Load("UI/AchievementSlot");
        // The sort helpers clear and refill the dictionary they are given, so they work on this
        // copy instead of the manager's own dictionary.
        Dictionary<string, AchievementManager.AchievementData> copyDict = new Dictionary<string, AchievementManager.AchievementData>(AchievementManager.Instance.GetAchievements());
        if (SortingType == (int)SortType.PROGRESS)
        {
            sortByProgress(ref copyDict);
        }

        if (SortingType == (int)SortType.RANDOM)
        {
            sortByRandom(ref copyDict);
        }
        int drawCount = 0;
        foreach (KeyValuePair<string, AchievementManager.AchievementData> currentKVP in copyDict)
        {
            // Hidden achievements get no slot and do not count toward the three-slot limit.
            if (currentKVP.Value.hidden == true)
            {
                continue;
            }
            GameObject go = (GameObject)Instantiate(achievementSlot);
            go.transform.SetParent(_content.transform);
            GOMacros.SetScale(go, 1f, 1f, 1f);
            AchievementManager.Instance.UpdatePrefab(go, currentKVP.Value.id);
            drawCount++;
            if (drawCount == 3)
            {
                if (SortingType != (int)SortType.ORDERED)
                {
                    break;
                }
            }
        }
        // DrawItems is deferred by 0.016 s instead of being called here, so it runs after every
        // slot above has been parented.
        LeanTween.delayedCall(0.016f, () =>
        {
            gameObject.GetComponent<ScrollFilmLayer>().DrawItems();
        });
    }

    /// <summary>
    /// sorts a dictionary by progress, DESC. Doesn't consider completion and will
    /// change the original dictionary so as to respect the new order.
    /// </summary>
    /// <param name="original"></param>
    private void sortByProgress(ref Dictionary<string, AchievementManager.AchievementData> original)
    {
        List<AchievementManager.AchievementData> achievements = new List<AchievementManager.AchievementData>(original.Values);
        // Insertion-style pass: each new element is swapped toward the front while its
        // progress/nearestTier ratio is larger than its left neighbour's. For example, ratios
        // [0.2, 0.5, 0.1] become [0.5, 0.2, 0.1] after the first pass and stay there.
        for (int unsortedIndex = 0; unsortedIndex < achievements.Count - 1; unsortedIndex++)
        {
            for (int compareIndex = unsortedIndex + 1; compareIndex > 0; compareIndex--)
            {
                var a = achievements[compareIndex - 1];
                float a_ratio = (float)(a.progress) / a.nearestTier();
                var b = achievements[compareIndex];
                float b_ratio = (float)(b.progress) / b.nearestTier();
                if (a_ratio < b_ratio)
                {
                    AchievementManager.AchievementData temp = achievements[compareIndex - 1];
                    achievements[compareIndex - 1] = achievements[compareIndex];
                    achievements[compareIndex] = temp;
                }
            }
        }
        // The dictionary is rebuilt by adding entries in sorted order, keyed by each entry's id,
        // so two entries with the same id make Add throw.
        original.Clear();
        foreach (AchievementManager.AchievementData currentAchievement in achievements)
        {
            original.Add(currentAchievement.id, currentAchievement);
        }
    }

    private void sortByRandom(ref Dictionary<string, AchievementManager.AchievementData> original)
    {
        List<AchievementManager.AchievementData> achievements = new List<AchievementManager.AchievementData>(original.Values);
        // The same nested loop is used, but each visited adjacent pair is swapped with probability
        // one half, which gives a random order.
        for (int unsortedIndex = 0; unsortedIndex < achievements.Count - 1; unsortedIndex++)
        {
            for (int compareIndex = unsortedIndex + 1; compareIndex > 0; compareIndex--)
            {
                if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                {
                    AchievementManager.AchievementData temp = achievements[compareIndex - 1];
                    achievements[compareIndex - 1] = achievements[compareIndex];
                    achievements[compareIndex] = temp;
                }
            }
        }
        original.Clear();
        foreach (AchievementManager.AchievementData currentAchievement in achievements)
        {
            // Only entries whose progress is still below nearestTier are kept, so RANDOM mode
            // drops finished achievements, which PROGRESS mode keeps.
            if (currentAchievement.progress < currentAchievement.nearestTier())
            {
                original.Add(currentAchievement.id, currentAchievement);
            }
        }
    }

    void Update()
    {

    }
}
