using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in keeps one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays a fresh scene of example/, loaded and past its first frame.
/// </summary>
public abstract class Play
{
    protected readonly GameScene Scene = new GameScene();

    protected Play()
    {
        Scene.Play(1);
    }

    protected GameObject Player => Scene.Player;
    protected static ShadowDirector Director => Object.FindObjectOfType<ShadowDirector>();
    protected static MaskOverlaySystem Mask => MaskOverlaySystem.Instance;
    protected static GameFlowManager.State State => GameFlowManager.Instance.CurrentState;
    protected static PlayerInventory Inventory => Object.FindObjectOfType<PlayerInventory>();

    protected void Start()
    {
        GameFlowManager.Instance.StartGame();
        Scene.Play(1);
    }

    /// <summary>
    /// Lifts the mask and plays through the reveal and the cooldown after it, the player standing
    /// out of the wandering shadow's reach.
    /// </summary>
    protected void Reveal(int times = 1)
    {
        Player.transform.position = new Vector3(0f, 50f, 0f);
        for (int i = 0; i < times; i++)
        {
            Scene.Play(1, "space");
            Scene.Play(485);
        }
    }

    /// <summary>
    /// Puts the player somewhere, as a test's own call, and lets the triggers see it.
    /// </summary>
    protected void Place(Vector3 position)
    {
        Player.transform.position = position;
        Scene.Play(1);
    }

    /// <summary>
    /// The text of the newest shown object of that name, or null.
    /// </summary>
    protected static string Text(string name) => Object.FindObjectsOfType<TMP_Text>().LastOrDefault(t => t.name == name)?.text;

    protected static readonly string[] RageFills = { "RageFill_0", "RageFill_20", "RageFill_50", "RageFill_80" };

    protected static bool[] RageFillsShown() => RageFills.Select(f => Img(f).gameObject.activeSelf).ToArray();
    protected static Image Img(string name) =>
        Object.FindObjectsOfType<Canvas>().SelectMany(c => c.GetComponentsInChildren<Image>(true)).First(i => i.name == name);

    protected static string Sprite(GameObject owner) => GameScene.Sprite(owner);

    /// <summary>
    /// Collects clues from the rings standing, one a frame, under the mask.
    /// </summary>
    protected void CollectClues(int count)
    {
        for (int i = 0; i < count; i++)
        {
            while (Object.FindObjectsOfType<ClueRing>().Length == 0) Scene.Play(1);
            Place(Object.FindObjectsOfType<ClueRing>()[0].transform.position);
        }
    }

    /// <summary>
    /// The loudest music playing, or null.
    /// </summary>
    protected static string Music() => Object.FindObjectsOfType<AudioSource>().Where(s => s.loop && s.isPlaying)
        .OrderByDescending(s => s.volume).Select(s => s.clip.name).FirstOrDefault();

    protected static string[] Heard() => AudioSource.Heard.Select(h => h.clip.name).ToArray();

    protected static void Near(float expected, float actual, float tolerance = 0.01f) =>
        Assert.InRange(actual, expected - tolerance, expected + tolerance);
}
