using UnityEngine;

/// <summary>
/// Bridge to Google Play game services (achievements) on the phone's native layer.
/// </summary>
public class GooglePlayGameService : EL_Singleton<GooglePlayGameService>
{
	private static readonly string CLASS_NAME = Property.BundleIdentifier + ".GooglePlayGameService";

	public void ShowAchievements()
	{
		new AndroidJavaClass(CLASS_NAME).CallStatic("showAchievements");
	}

	// progress: 達成率 (0～100)
	public void UnlockAchievement(string achievementId, float progress)
	{
		new AndroidJavaClass(CLASS_NAME).CallStatic("unlockAchievement", achievementId, progress);
	}
}
