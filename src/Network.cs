using UnityEngine;

public static class Network
{
    public static bool IsInternet()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
