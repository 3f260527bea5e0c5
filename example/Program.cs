// The host: does what the Unity player and the main scene would do. It builds "Main Camera",
// "Canvas" and "GameControl", lets the engine start them, and runs frames while it reads commands:
// screen | click PATH | drag DX DY [SECONDS] | wait SECONDS | quit.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

static class Program
{
    static Transform canvas;

    static void Main(string[] args)
    {
        Engine.Init();
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--screen")
            {
                var wh = args[i + 1].Split('x');
                Screen.width = int.Parse(wh[0]);
                Screen.height = int.Parse(wh[1]);
            }
            if (args[i] == "--bundle") Application.identifier = args[i + 1];
        }

        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraControl>();
        canvas = new GameObject("Canvas").transform;
        canvas.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        var control = new GameObject("GameControl");
        control.AddComponent<AudioManager>().uiAudio = control.AddComponent<AudioSource>();
        control.AddComponent<GameControl>();
        Run(2);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0].StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            try
            {
                switch (words[0])
                {
                    case "screen": PrintScreen(); break;
                    case "click": Click(words[1]); break;
                    case "drag": Drag(float.Parse(words[1]), float.Parse(words[2]), words.Length > 3 ? float.Parse(words[3]) : 0.5f); break;
                    case "wait": Run((int)Math.Round(float.Parse(words[1]) / Engine.FrameStep)); break;
                    case "quit": return;
                    default: Console.WriteLine("commands: screen | click PATH | drag DX DY [SECONDS] | wait SECONDS | quit"); break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e));
            }
        }
    }

    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) Engine.Step();
    }

    /// <summary>PATH below Canvas: names split by '/', "#N" for the Nth child.</summary>
    static void Click(string path)
    {
        var t = canvas;
        foreach (var part in path.Split('/'))
        {
            t = part.StartsWith("#") ? t.Cast<Transform>().ElementAtOrDefault(int.Parse(part.Substring(1)))
                : t.Cast<Transform>().FirstOrDefault(c => c.name == part || c.name == part + "(Clone)");
            if (t == null) break;
        }
        var button = t?.GetComponent<Button>();
        if (button == null || !button.isActiveAndEnabled) Console.WriteLine("not clickable: " + path);
        else button.onClick.Invoke();
        Run(1);
    }

    /// <summary>A finger from the screen centre, moved evenly over the given time.</summary>
    static void Drag(float dx, float dy, float seconds)
    {
        var start = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        var frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameStep));
        for (int i = 0; i <= frames; i++)
        {
            Input.Feed(start + new Vector3(dx, dy, 0) * ((float)i / frames), true);
            Run(1);
        }
        Input.Feed(start + new Vector3(dx, dy, 0), false);
        Run(1);
    }

    static void PrintScreen()
    {
        foreach (Transform panel in canvas)
        {
            if (!panel.gameObject.activeSelf) continue;
            var running = panel.GetComponent<PanelBase>()?.IsRunning == true;
            Console.WriteLine("== " + panel.name.Replace("(Clone)", "") + (running ? "" : " (paused)"));
            Print(panel, "");
        }
        var game = GameControl.Instance;
        if (game?.fbx?.ball != null && game.theLevel != null)
        {
            var boxes = string.Join(" ", game.fbx.ball.Cube.transform.Cast<Transform>().Select(b => b.position + string.Concat(b.Cast<Transform>().Select(c => "+" + c.name))));
            Console.WriteLine("level " + game.theLevel.Id + " " + game.GameState + ": ball " + game.fbx.ball.transform.position
                + ", boxes left " + game.fbx.ball.CubeRemains + (boxes.Length > 0 ? ": " + boxes : "") + ", marks " + game.fbx.ball.Lines.Count);
        }
    }

    static void Print(Transform parent, string prefix)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            var t = parent.GetChild(i);
            if (!t.gameObject.activeSelf) continue;
            var same = parent.Cast<Transform>().Count(c => c.name == t.name) > 1;
            var path = prefix + (same ? "#" + i : t.name);
            var what = new StringBuilder();
            if (t.GetComponent<Text>() is Text text) what.Append(" \"" + text.text + "\"");
            if (t.GetComponent<Image>() is Image image) what.Append(" [" + image.overrideSprite?.name + "]");
            if (t.GetComponent<VideoPlayer>() is VideoPlayer video && video.isPlaying) what.Append(" (video " + video.url + ")");
            if (t.GetComponent<Button>() is Button button) what.Append(button.enabled ? " (button)" : " (button, off)");
            foreach (var script in t.GetComponents<MonoBehaviour>().Where(c => c.GetType().Assembly == typeof(GameControl).Assembly && !(c is Graphic))) what.Append(" <" + script.GetType().Name + ">");
            var angle = t.localEulerAngles.z > 180 ? t.localEulerAngles.z - 360 : t.localEulerAngles.z;
            if (what.Length > 0 && Math.Abs(angle) >= 0.01) what.AppendFormat(" rot {0:0.##}", angle);
            if (what.Length > 0 && t.localScale.x != 1) what.AppendFormat(" scale {0:0.###}", t.localScale.x);
            if (what.Length > 0) Console.WriteLine("  " + path + ":" + what);
            Print(t, path + "/");
        }
    }
}
