// Stand-in Java classes for the Android bridge: the Unity player activity, the ad SDK
// com.cocoa.ad.game.GGame in its test mode (ads always available; shown by the game's own test
// panels through UnitySendMessage), and the few java.lang statics a JNI call can reach.
using System;
using System.IO;
using UnityEngine;

namespace AndroidStandIns
{
    [JavaClass("com.unity3d.player.UnityPlayer")]
    public class UnityPlayer
    {
        public static object currentActivity = new object();

        /// <summary>Reaches the named GameObject on the next frame, as on a device.</summary>
        public static void UnitySendMessage(string gameObject, string method, string message) => Engine.PostMessage(gameObject, method, message);
    }

    [JavaClass("com.cocoa.ad.game.GGame")]
    public class GGame
    {
        static readonly GGame instance = new GGame();
        public static GGame getInstance() => instance;

        public void setContext(object activity) => Console.WriteLine("GGame: setContext");
        public bool adAvailable(string site) => true;
        public void displayAd(string site) => UnityPlayer.UnitySendMessage("GSdk", "onShowTestAdsPanel", site);
        public void changeSiteVisibility(string site, int visibility) => UnityPlayer.UnitySendMessage("GSdk", "onChangeVisiblilityTestAdsPanel", site + ":" + visibility);
        public void logEvent(string name, string type) => Console.WriteLine("GGame: logEvent " + name + " " + type);
        public void logPurchase(string pid, string type, float price, string currency) => Console.WriteLine("GGame: logPurchase " + pid + " " + type + " " + price + " " + currency);
        public static void runShake(object activity, int times, int strength) => Console.WriteLine("GGame: runShake");

        /// <summary>An id made once for the install, kept under the persistent-data folder.</summary>
        public string getDeviceGAID()
        {
            var file = Path.Combine(Application.persistentDataPath, "gaid");
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(file, Guid.NewGuid().ToString());
            }
            return File.ReadAllText(file);
        }
    }

    [JavaClass("java.lang.Integer")]
    public static class JavaInteger
    {
        public static int parseInt(string s) => int.Parse(s);
    }

    [JavaClass("java.lang.String")]
    public static class JavaString
    {
        public static string valueOf(int i) => i.ToString();
    }

    [JavaClass("java.lang.Boolean")]
    public static class JavaBoolean
    {
        public static bool parseBoolean(string s) => "true".Equals(s, StringComparison.OrdinalIgnoreCase);
    }

    [JavaClass("java.lang.System")]
    public static class JavaSystem
    {
        public static void gc() => Console.WriteLine("java.lang.System: gc");
    }
}
