/*
 * On first use, copies Id and HasNoAds from the first "platform" row whose app equals
 * Application.identifier; otherwise the defaults stay.
 */
using UnityEngine;

public static class App
{
    public static int Id { get; set; } = 0;

    public static bool HasNoAds { get; set; } = true;
    static App()
    {
        foreach (var item in new ConfigReader("platform"))
        {
            if((string)item["app"] == Application.identifier)
            {
                Id = item["id"];
                HasNoAds = item["noads"];
                break;
            }
        }
    }
}
