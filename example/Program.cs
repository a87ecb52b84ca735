using System;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// The start: loads the scene, then plays the typed commands read from standard input and prints,
/// after each, what a player would see.
/// </summary>
public static class Program
{
    static readonly string[] Keys = { "w", "a", "s", "d", "space", "q", "click" };

    public static void Main()
    {
        var scene = new GameScene();
        Console.WriteLine("Commands: start | KEYS [N] (keys: w a s d space q click) | wait N | quit");
        Console.WriteLine("Exits: " + string.Join(", ", new[] { "Exit_N", "Exit_E", "Exit_S", "Exit_W" }.Select(Where)));
        var points = GameObject.Find("CluePoints").transform;
        Console.WriteLine("Clue points: " + string.Join(", ", Enumerable.Range(0, points.childCount).Select(i => points.GetChild(i).position.ToString())));
        Console.WriteLine("Pickups: " + Where("Weapon") + ", " + Where("Hypno"));
        Console.WriteLine("Tutorial zones: " + string.Join(", ", new[] { "Zone_Move", "Zone_Mask", "Zone_Weapon" }.Select(Where)));
        Console.WriteLine("Shadow: " + scene.Shadow.transform.position);
        scene.Play(1);
        Show(scene);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            if (!Run(scene, words))
            {
                Console.WriteLine($"Unknown command: {line.Trim()}");
                continue;
            }
            Show(scene);
        }
    }

    static string Where(string name) => name + " " + GameObject.Find(name).transform.position;

    static bool Run(GameScene scene, string[] words)
    {
        if (words.Length == 1 && words[0] == "start")
        {
            GameFlowManager.Instance.StartGame();
            scene.Play(1);
            return true;
        }
        bool counted = int.TryParse(words[words.Length - 1], out int frames);
        if (!counted) frames = 1;
        var keys = counted ? words.Take(words.Length - 1).ToArray() : words;
        if (frames < 1) return false;
        if (keys.Length == 1 && keys[0] == "wait" && counted)
        {
            scene.Play(frames);
            return true;
        }
        if (keys.Length == 0 || !keys.All(Keys.Contains)) return false;
        scene.Play(frames, keys);
        return true;
    }

    static void Show(GameScene scene)
    {
        Console.WriteLine($"frame {Time.frameCount} | {GameFlowManager.Instance.CurrentState} | player at {scene.Player.transform.position}, showing {GameScene.Sprite(scene.Player)}");
        foreach (var text in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)))
            Console.WriteLine($"  {text.name}: {text.text.Replace("\n\n", " / ").Replace("\n", " / ")}");

        var arrow = GameObject.Find("ArrowPivot");
        Console.WriteLine(arrow ? $"  arrow: at {arrow.transform.position} pointing {arrow.transform.forward}" : "  arrow: hidden");
        var rings = UnityEngine.Object.FindObjectsOfType<ClueRing>().Select(r => r.transform.position.ToString());
        Console.WriteLine("  clue rings: " + (rings.Any() ? string.Join(", ", rings) : "none"));
        var director = UnityEngine.Object.FindObjectOfType<ShadowDirector>();
        Console.WriteLine(scene.Shadow ? $"  shadow: at {scene.Shadow.transform.position}, {director.Mode}, showing {GameScene.Sprite(scene.Shadow)}" : "  shadow: gone");

        var music = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.loop && s.isPlaying).Select(s => $"{s.clip.name} {s.volume:0.00}");
        Console.WriteLine("  music: " + (music.Any() ? string.Join(", ", music) : "none"));
        Console.WriteLine("  sounds: " + (AudioSource.Heard.Any() ? string.Join(", ", AudioSource.Heard.Select(h => h.clip.name)) : "none"));
        AudioSource.Heard.Clear();
    }
}
