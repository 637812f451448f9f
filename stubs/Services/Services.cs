// Stand-in for the ad/store/Game Center services: AdMob, the in-app store, Game Center and the iOS
// dialog. Each logs what it is asked; the store answers unpaid (nothing is bought or restored).
using UnityEngine;

public class AdMobManager
{
    static AdMobManager mInstance;
    public static AdMobManager instance
    {
        get { return mInstance ?? (mInstance = new AdMobManager()); }
    }

    public void show()
    {
        Debug.Log("AdMob: show");
    }

    public void hide()
    {
        Debug.Log("AdMob: hide");
    }
}

public class GameCenterIOS
{
    static GameCenterIOS mInstance;
    public static GameCenterIOS instance
    {
        get { return mInstance ?? (mInstance = new GameCenterIOS()); }
    }

    public void ShowLeaderboard()
    {
        Debug.Log("GameCenter: ShowLeaderboard");
    }
}

public static class InAppManagerIOS
{
    public static void buyItem(string productId)
    {
        Debug.Log("Store: buyItem " + productId + " -> not purchased");
    }
}

public class InAppPurchaseManager
{
    static InAppPurchaseManager mInstance;
    public static InAppPurchaseManager instance
    {
        get { return mInstance ?? (mInstance = new InAppPurchaseManager()); }
    }

    public void restorePurchases()
    {
        Debug.Log("Store: restorePurchases -> nothing to restore");
    }
}

public class CEvent
{
    public object dispatcher;
    public object data;
}

public class IOSDialog
{
    public void removeEventListener(string eventName, System.Action<CEvent> handler)
    {
        Debug.Log("IOSDialog: removeEventListener " + eventName);
    }
}
