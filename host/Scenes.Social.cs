// The title scene's social part: achievements with their rewards, the leaderboard and the profile, opened from
// the main menu; without a signed-in user (or when the leaderboard cannot load) a notice window shows instead.
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static partial void TitleSocial(TitleScreenWindow title, Window mainMenu)
        {
            // TitleSocial runs after the feed, level, shop, lobby and friends parts, so this
            // captures whatever array title.titleWindows holds at that point; a later reassignment
            // of titleWindows (as TitleOnline does with Append().ToArray()) would not reach the
            // back buttons built from it here.
            Window[] menu = title.titleWindows;
            // One notice array is shared by all four main-menu buttons below: the achievements,
            // leaderboard, leaderboard UI and profile buttons all fall back to this same window.
            Window[] notSignedIn = { Kit.Notice("SocialNotAvailableWindow", "Not signed in to the social service", "BackButton", menu) };

            AchievementsWindow achievementsWindow = Kit.Window<AchievementsWindow>("AchievementsWindow");
            SimpleAchievements achievements = achievementsWindow.gameObject.AddComponent<SimpleAchievements>();
            achievements.achievementIDs = new string[] { AchievementsManager.ADD_FRIENDS, AchievementsManager.WIN_MATCHES,
                AchievementsManager.RESCUE_KNIGHTS, AchievementsManager.COLLECT_GEMS, AchievementsManager.BUY_ITEMS, AchievementsManager.GET_POINTS };
            // The number of achievement IDs sets how many progress texts and reward buttons there
            // are; rewards lists six values, one per ID in the same order.
            int rows = achievements.achievementIDs.Length;
            achievements.progressTextMesh = new TextMesh[rows];
            achievements.rewardButtons = new CollectRevardButton[rows];
            achievements.rewards = new int[] { 10, 10, 10, 10, 10, 10 };
            for (int i = 0; i < rows; i++)
            {
                string id = achievements.achievementIDs[i];
                // Rows step down 2 units from y = 5, so the six rows sit at 5, 3, 1, -1, -3 and
                // -5, clear of the back button at -8. Each label shows its raw ID as text.
                Kit.Text(id + "Label", achievementsWindow, -8f, 5f - 2f * i, id);
                // Progress starts as "0%" until the achievements component writes the real value.
                achievements.progressTextMesh[i] = Kit.Text(id + "Progress", achievementsWindow, 0f, 5f - 2f * i, "0%");
                achievements.rewardButtons[i] = Kit.Button<CollectRevardButton>(id + "Reward", achievementsWindow, 6f, 5f - 2f * i);
            }
            achievementsWindow.achievements = achievements;
            Kit.Switch("AchievementsBackButton", achievementsWindow, 0f, -8f, menu);

            LeaderboardWindow leaderboardWindow = Kit.Window<LeaderboardWindow>("LeaderboardWindow");
            SimpleLeaderboard leaderboard = leaderboardWindow.gameObject.AddComponent<SimpleLeaderboard>();
            leaderboard.leaderboardID = "default";
            leaderboard.nameTextMeshes = new TextMesh[5];
            leaderboard.scoreTextMeshes = new TextMesh[5];
            // Five leaderboard rows run from y = 6 down to y = -2, with names at x = -4 and scores
            // at x = 4.
            for (int i = 0; i < 5; i++)
            {
                leaderboard.nameTextMeshes[i] = Kit.Text("LeaderboardName" + i, leaderboardWindow, -4f, 6f - 2f * i);
                leaderboard.scoreTextMeshes[i] = Kit.Text("LeaderboardScore" + i, leaderboardWindow, 4f, 6f - 2f * i);
                leaderboard.nameTextMeshes[i].gameObject.AddComponent<MeshRenderer>();
                leaderboard.scoreTextMeshes[i].gameObject.AddComponent<MeshRenderer>();
            }
            // Two materials: a default one and one for the player's own score.
            leaderboard.defaultMaterial = Kit.Material("LeaderboardDefault");
            leaderboard.playerScoreMaterial = Kit.Material("LeaderboardPlayer");
            leaderboardWindow.leaderboard = leaderboard;
            leaderboardWindow.loadingLeaderboardFailedWindows = new Window[] { Kit.Notice("LeaderboardFailedWindow", "The leaderboard could not be loaded", "BackButton", menu) };
            // The five paging buttons share the row y = -5 at x = -12, -6, 0, 6 and 12, and all
            // point at the same SimpleLeaderboard. Previous and next are one button type, told
            // apart only by direction.
            SimpleLeaderboardNextPrevButton previous = Kit.Button<SimpleLeaderboardNextPrevButton>("LeaderboardPreviousButton", leaderboardWindow, -12f, -5f);
            previous.leaderboard = leaderboard;
            previous.direction = LoadDirection.previous;
            Kit.Button<ShowFirstEntriesButton>("LeaderboardFirstButton", leaderboardWindow, -6f, -5f).leaderboard = leaderboard;
            Kit.Button<ShowUserEntriesButton>("LeaderboardUserButton", leaderboardWindow, 0f, -5f).leaderboard = leaderboard;
            SimpleLeaderboardNextPrevButton next = Kit.Button<SimpleLeaderboardNextPrevButton>("LeaderboardNextButton", leaderboardWindow, 6f, -5f);
            next.leaderboard = leaderboard;
            next.direction = LoadDirection.next;
            Kit.Button<SimpleLeaderboardRefreshButton>("LeaderboardRefreshButton", leaderboardWindow, 12f, -5f).leaderboard = leaderboard;
            Kit.Switch("LeaderboardBackButton", leaderboardWindow, 0f, -8f, menu);

            ProfileWindow profile = Kit.Window<ProfileWindow>("ProfileWindow");
            // The profile's five texts step down 2 units, from y = 5 to y = -3.
            profile.playerName = Kit.Text("ProfileName", profile, 0f, 5f);
            profile.matchesWon = Kit.Text("ProfileWon", profile, 0f, 3f);
            profile.matcheslost = Kit.Text("ProfileLost", profile, 0f, 1f);
            profile.league = Kit.Text("ProfileLeague", profile, 0f, -1f);
            profile.score = Kit.Text("ProfileScore", profile, 0f, -3f);
            Kit.Switch("ProfileBackButton", profile, 0f, -8f, menu);

            // The social buttons form a column at x = 13 on the main menu, at y = 3, 1.5, 0 and
            // -1.5.
            AchievementsUIButton openAchievements = Kit.Button<AchievementsUIButton>("AchievementsButton", mainMenu, 13f, 3f);
            openAchievements.windows = new Window[] { achievementsWindow };
            openAchievements.userNotAuthenticatedWindows = notSignedIn;
            ShowSimpleLeaderboardButton openLeaderboard = Kit.Button<ShowSimpleLeaderboardButton>("LeaderboardButton", mainMenu, 13f, 1.5f);
            openLeaderboard.windows = new Window[] { leaderboardWindow };
            openLeaderboard.socialNotAvailableWindows = notSignedIn;
            // Unlike the other three, this button gets only the not-signed-in notice as its
            // windows, not a window of its own.
            Kit.Button<LeaderboardUIButton>("LeaderboardUIButton", mainMenu, 13f, 0f).windows = notSignedIn;
            ShowProfileButton openProfile = Kit.Button<ShowProfileButton>("ProfileButton", mainMenu, 13f, -1.5f);
            openProfile.windows = new Window[] { profile };
            openProfile.errorWindows = notSignedIn;
        }
    }
}
