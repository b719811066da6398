// Stand-in for the publisher's SDK (ads, billing, analytics, game services), which cannot be had
// here. Analytics events are printed one a line; videos and interstitials are shown at once and
// report watched; ads stay enabled; billing answers unpaid and restores nothing; the game-services
// sign-in state is kept and its events raised.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TabTale;

public enum InterstitialLocation
{
    IN_SCENE,
}

public interface IPublishingService
{
    event Action<bool> OnRewardedVideoAvailabilityChanged;
    event Action OnMuteSound;
    event Action OnUnmuteSound;
    event Action<InAppPurchasableItem, bool> OnPurchaseOrRestoreSucceeded;
    event Action OnGameServicesLoginSucceeded;
    event Action OnGameServicesLoginFailed;
    event Action OnGameServicesLogout;

    void LogEvent(string eventName, Dictionary<string, object> parameters);
    bool AreAdsEnabled();
    bool IsRewardedVideoAvailable();
    void ShowRewardedVideo(Action<bool> onClosed);
    void ShowInterstitial(InterstitialLocation location, Action onClosed);
    void PurchaseItem(string productId);
    void RestorePurchases(string productId);
    bool IsLoggedInGameServices();
    void LoginGameServices();
    void LogoutGameServices();
    void ReportScore(LeaderboardId leaderboardId, int score);
    void ShowLeaderboard();
    void ShowRateUs();
    void ShowAppShelf();
}

public class PublishingService : IPublishingService
{
    public static IPublishingService Instance { get; } = new PublishingService();

    bool loggedIn;

    public event Action<bool> OnRewardedVideoAvailabilityChanged;
    public event Action OnMuteSound;
    public event Action OnUnmuteSound;
    public event Action<InAppPurchasableItem, bool> OnPurchaseOrRestoreSucceeded;
    public event Action OnGameServicesLoginSucceeded;
    public event Action OnGameServicesLoginFailed;
    public event Action OnGameServicesLogout;

    public void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        string line = "[analytics] " + eventName;
        if (parameters != null)
        {
            line += " " + string.Join(" ", parameters.Select(p => p.Key + "=" + Format(p.Value)));
        }
        Console.WriteLine(line);
    }

    static string Format(object value)
    {
        switch (value)
        {
            case null:
                return "null";
            case string s:
                return s;
            case IDictionary<string, object> dictionary:
                return "{" + string.Join(", ", dictionary.Select(p => p.Key + "=" + Format(p.Value))) + "}";
            case IEnumerable items:
                return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
            default:
                return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    public bool AreAdsEnabled()
    {
        return true;
    }

    public bool IsRewardedVideoAvailable()
    {
        return true;
    }

    void ShowAd(string what)
    {
        OnMuteSound?.Invoke();
        Console.WriteLine("[ads] " + what + " shown");
        OnUnmuteSound?.Invoke();
    }

    public void ShowRewardedVideo(Action<bool> onClosed)
    {
        ShowAd("rewarded video");
        onClosed(true);
    }

    public void ShowInterstitial(InterstitialLocation location, Action onClosed)
    {
        ShowAd("interstitial " + location);
        onClosed();
    }

    public void PurchaseItem(string productId)
    {
        Console.WriteLine("[billing] purchase of " + productId + " did not complete");
    }

    public void RestorePurchases(string productId)
    {
        Console.WriteLine("[billing] restore of " + productId + ": nothing to restore");
    }

    public bool IsLoggedInGameServices()
    {
        return loggedIn;
    }

    public void LoginGameServices()
    {
        loggedIn = true;
        Console.WriteLine("[services] signed in");
        OnGameServicesLoginSucceeded?.Invoke();
    }

    public void LogoutGameServices()
    {
        loggedIn = false;
        Console.WriteLine("[services] signed out");
        OnGameServicesLogout?.Invoke();
    }

    public void ReportScore(LeaderboardId leaderboardId, int score)
    {
        Console.WriteLine("[services] score " + score + " reported to leaderboard " + leaderboardId.GetId());
    }

    public void ShowLeaderboard()
    {
        Console.WriteLine("[services] leaderboard shown");
    }

    public void ShowRateUs()
    {
        Console.WriteLine("[services] rate-us dialog shown");
    }

    public void ShowAppShelf()
    {
        Console.WriteLine("[services] app shelf shown");
    }
}
