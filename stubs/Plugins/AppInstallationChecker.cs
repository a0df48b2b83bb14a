// Stand-in for the AppInstallationChecker plugin (device query). No app is installed unless the
// environment variable GAME_INSTALLED_APPS (comma-separated package names) names it; SMS is not
// available here.
using System;

public static class AppInstallationChecker
{
    public static bool IsInstalled(string packageName)
    {
        string apps = Environment.GetEnvironmentVariable("GAME_INSTALLED_APPS");
        if (string.IsNullOrEmpty(apps) || string.IsNullOrEmpty(packageName)) return false;
        foreach (string app in apps.Split(','))
        {
            if (app.Trim() == packageName) return true;
        }
        return false;
    }

    public static bool IsSMSAvailable()
    {
        return false;
    }
}
