using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The game in this process, started once as the host starts it: the tables load once
/// per process, so every rule test shares this start and runs in the "game" collection.</summary>
public static class Game
{
    public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "gamerules-" + Guid.NewGuid().ToString("N"));

    static Game()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataDir);
        Environment.SetEnvironmentVariable("UNITY_URL_MAP", "https://ads-api.example/v1=http://127.0.0.1:9/v1");
        Engine.Init();
        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraControl>();
        new GameObject("Canvas").transform.position = new Vector3(540, 960, 0);
        var control = new GameObject("GameControl");
        control.AddComponent<AudioManager>().uiAudio = control.AddComponent<AudioSource>();
        control.AddComponent<GameControl>();
        Run(0.1f);
    }

    /// <summary>Starts the game if needed and gives it empty progress.</summary>
    public static CacheInfo Fresh()
    {
        Caches.info = new CacheInfo();
        return Caches.info;
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Engine.FrameStep)); i++) Engine.Step();
    }
}

[CollectionDefinition("game", DisableParallelization = true)]
public class GameCollection { }
