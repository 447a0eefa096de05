/*
 * Loads two achievement tables from JSON text resources when the singleton initializes, then
 * unlocks Google Play Games achievements from them. Initialize turns each entry of each top-level
 * JSON list into an AreaAchievement or PictBookAchievement through Json2Data and keeps them in
 * arrays. The unlock methods only scan those arrays, so Initialize must have run first. Every
 * unlock is sent through GooglePlayGameService with a progress of 100.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager : EL_Singleton<AchievementManager>
{
    private class AreaAchievement
    {
        public int areaId;
        public string androidAchievementId;

        public AreaAchievement()
        { }

        /// <summary>
        /// A missing AreaID becomes area 0, and a missing id becomes an empty string, instead of
        /// failing.
        /// </summary>
        public void Json2Data(JSONObject json)
        {
            areaId = json.GetInt("AreaID", 0);
            androidAchievementId = json.GetString("AndroidAchievementId", string.Empty);
        }
    }

    private class PictBookAchievement
    {
        public int count;
        public string androidAchievementId;

        public PictBookAchievement()
        { }

        /// <summary>
        /// A missing Count reads as 0, which any non-negative collect count in
        /// UnlockPictBookAchievement already reaches.
        /// </summary>
        public void Json2Data(JSONObject json)
        {
            count = json.GetInt("Count", 0);
            androidAchievementId = json.GetString("AndroidAchievementId", string.Empty);
        }
    }

    const string TutorialClearAndroidId = "YOUR_TUTORIAL_CLEAR_ACHIEVEMENT_ID";

    AreaAchievement[] areaAchievements;
    PictBookAchievement[] pictBookAchievements;

    protected override void Initialize()
    {
        TextAsset areaAchievementAsset = (TextAsset)Resources.Load("JSON/AreaAchievement.json");
        JSONObject areaAchievementJson = new JSONObject(areaAchievementAsset.text);
        List<AreaAchievement> areaAchievementList = new List<AreaAchievement>();
        // Entries keep their JSON order, and an empty list gives an empty array, so the unlock
        // loops then do nothing.
        foreach (JSONObject achievement in areaAchievementJson.list)
        {
            AreaAchievement areaAchievement = new AreaAchievement();
            areaAchievement.Json2Data(achievement);
            areaAchievementList.Add(areaAchievement);
        }
        areaAchievements = areaAchievementList.ToArray();

        TextAsset pictBookAchievementAsset = (TextAsset)Resources.Load("JSON/PictBookAchievement.json");
        JSONObject pictBookAchievementJson = new JSONObject(pictBookAchievementAsset.text);
        List<PictBookAchievement> pictBookAchievementList = new List<PictBookAchievement>();
        foreach (JSONObject achievement in pictBookAchievementJson.list)
        {
            PictBookAchievement pictBookAchievement = new PictBookAchievement();
            pictBookAchievement.Json2Data(achievement);
            pictBookAchievementList.Add(pictBookAchievement);
        }
        pictBookAchievements = pictBookAchievementList.ToArray();
    }

    public void UnlockTutorialClearAchievement()
    {
        GooglePlayGameService.GetInstance().UnlockAchievement(AchievementManager.TutorialClearAndroidId, 100.0f);
    }

    public void UnlockAreaAchievement(int areaId)
    {
        // Only the first entry for the area is unlocked, because the break skips later duplicates.
        // An unknown area unlocks nothing.
        foreach (var achievement in areaAchievements)
        {
            if (achievement.areaId == areaId)
            {
                GooglePlayGameService.GetInstance().UnlockAchievement(achievement.androidAchievementId, 100.0f);
                break;
            }
        }
    }

    public void UnlockAreaAchievementWithTutorialStep(int step)
    {

    }

    public void UnlockPictBookAchievement(int collectCount)
    {
        // Every threshold already reached is unlocked, not just the newest one. With counts 10, 50
        // and 100 and collectCount 60, the 10 and 50 achievements are sent again on each call.
        foreach (var achievement in pictBookAchievements)
        {
            if (achievement.count <= collectCount)
            {
                GooglePlayGameService.GetInstance().UnlockAchievement(achievement.androidAchievementId, 100.0f);
            }
        }
    }
}
