using UnityEngine;

/// <summary>
/// Reports the page's events to analytics.
/// </summary>
public class PageAnalyticsController : MonoBehaviour
{
    [SerializeField]
    private GoogleAnalyticsV4 googleAnalytics;

    public void UserRegistered()
    {
        googleAnalytics.LogEvent("Registration", "User Registered", Application.loadedLevelName, 1);
    }
}
