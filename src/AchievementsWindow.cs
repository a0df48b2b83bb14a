using UnityEngine;

/// <summary>
/// Provides a way to load and update the content of the achievement window
/// </summary>
public class AchievementsWindow : Window
{
    public SimpleAchievements achievements;

    /// <summary>
    /// Reloads the achievement list every time the window opens, after the base show.
    /// </summary>
    public override void Show()
    {
        base.Show();

        achievements.ReLoad();
    }
}
