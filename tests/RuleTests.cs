/*
 * Checks the single rules the jobs rest on, mostly by calling game methods directly rather than
 * playing input: flow guards, rage thresholds and clamping, mask timing, clue pacing, tutorial
 * order, HUD stages, music crossfades and the attack cone. Frames run at 60 a second.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests : Play
{
    static GameFlowManager Flow => GameFlowManager.Instance;

    [Fact]
    public void GameFlow_StartsOnlyFromTheMenu_AndEndsOnlyWhilePlaying()
    {
        // In the menu time is frozen and Win and Lose are ignored.
        Assert.Equal(0f, Time.timeScale);
        Flow.Win();
        Flow.Lose();
        Assert.Equal(GameFlowManager.State.Menu, State);

        Start();
        // A second StartGame while playing fires no OnGameStart and plays no second click.
        int started = 0;
        Flow.OnGameStart += () => started++;
        Flow.StartGame();
        Assert.Equal(0, started);
        Assert.Single(Heard(), h => h == "uiStartClick");

        Flow.Lose();
        Assert.Equal(GameFlowManager.State.Lose, State);
        Assert.Equal(0f, Time.timeScale);
        // Once lost, Win and StartGame are ignored and the music stops within 20 frames.
        Flow.Win();
        Flow.StartGame();
        Assert.Equal(GameFlowManager.State.Lose, State);
        Scene.Play(20);
        Assert.Null(Music());
    }

    [Fact]
    public void Director_ThresholdsAndClamping()
    {
        var modes = new List<ShadowMode>();
        Director.OnModeChanged += modes.Add;
        (int change, ShadowMode mode)[] steps = { (19, ShadowMode.Wander), (1, ShadowMode.Agitated), (29, ShadowMode.Agitated),
            (1, ShadowMode.Chase), (29, ShadowMode.Chase), (1, ShadowMode.Berserk) };
        // Rage accumulates across steps: 19 Wander, 20 Agitated, 49 Agitated, 50 Chase, 79 Chase,
        // 80 Berserk.
        foreach (var (change, mode) in steps)
        {
            Director.AddRage(change);
            Assert.Equal(mode, Director.Mode);
        }
        // Rage clamps at 100 and at 0; OnModeChanged fires only on a change, so each of the four
        // modes is recorded once.
        Director.AddRage(500);
        Assert.Equal(100, Director.Rage);
        Director.AddRage(-5);
        Director.ReduceRage(-5);
        Assert.Equal(100, Director.Rage);
        Director.ReduceRage(500);
        Assert.Equal(0, Director.Rage);
        Assert.Equal(new[] { ShadowMode.Agitated, ShadowMode.Chase, ShadowMode.Berserk, ShadowMode.Wander }, modes);
    }

    [Fact]
    public void Mask_IgnoredInTheMenu_ThenRevealAndCooldown()
    {
        // Space in the menu neither lifts the mask nor adds rage.
        Scene.Play(1, "space");
        Assert.False(Mask.IsRealityVisible);
        Assert.Equal(0, Director.Rage);

        Start();
        Scene.Play(1, "space");
        // Reality still shows 170 frames after the lift and is gone by 185; the mask cannot lift
        // again at 470 but can by 485.
        Scene.Play(170);
        Assert.True(Mask.IsRealityVisible);
        Scene.Play(15);
        Assert.False(Mask.IsRealityVisible);
        Assert.False(Mask.CanReveal);
        Scene.Play(285);
        Assert.False(Mask.CanReveal);
        Scene.Play(15);
        Assert.True(Mask.CanReveal);
    }

    [Fact]
    public void Clues_OnePerFrame_AndNoMoreThanFour()
    {
        Start();
        var clues = ClueManager.Instance;
        // A second call in the same frame fails, so only one clue is given per frame.
        Assert.True(clues.TryGiveNextClue(out var text, out var final));
        Assert.StartsWith("Clue 1/4: ", text);
        Assert.False(final);
        Assert.False(clues.TryGiveNextClue(out _, out _));
        // Each later frame gives the next clue; the fourth is final and ends with the true exit's
        // name, and no fifth is given.
        for (int i = 2; i <= 4; i++)
        {
            Scene.Play(1);
            Assert.True(clues.TryGiveNextClue(out text, out final));
            Assert.Equal(i == 4, final);
        }
        Assert.EndsWith(ExitManager.Instance.TrueExit + ".", text);
        Scene.Play(1);
        Assert.False(clues.TryGiveNextClue(out _, out _));
        Assert.Equal(4, clues.CurrentStep);

        CollectClues(1);
        Assert.Equal("Clue (4/4). Get Free", Text("ClueText"));
    }

    [Fact]
    public void Tutorial_ZonesCompleteOnlyInOrder()
    {
        var manager = TutorialManager.Instance;
        var zones = new[] { "Zone_Move", "Zone_Mask", "Zone_Weapon" }.Select(z => GameObject.Find(z).GetComponent<TutorialZone>()).ToArray();
        // Out-of-order completions and a repeat of the first zone are ignored, and after all three
        // no zone is active.
        manager.CompleteZone(zones[1]);
        manager.CompleteZone(zones[2]);
        Assert.Equal(0, manager.CurrentIndex);
        manager.CompleteZone(zones[0]);
        manager.CompleteZone(zones[0]);
        manager.CompleteZone(zones[2]);
        Assert.Equal(1, manager.CurrentIndex);
        Assert.True(manager.IsActiveZone(zones[1]));
        manager.CompleteZone(zones[1]);
        manager.CompleteZone(zones[2]);
        Assert.Equal(3, manager.CurrentIndex);
        Assert.DoesNotContain(zones, manager.IsActiveZone);
    }

    [Fact]
    public void Hud_StageSwitchesAtEachThreshold_AndBerserkPulses()
    {
        Start();
        // AddRage(target − Rage) sets rage exactly, and each pair 19/20, 49/50, 79/80 flips the
        // HUD to exactly one shown stage.
        int[] stageAt = { 19, 20, 49, 50, 79, 80 };
        int[] expected = { 0, 1, 1, 2, 2, 3 };
        for (int i = 0; i < stageAt.Length; i++)
        {
            Director.AddRage(stageAt[i] - Director.Rage);
            Scene.Play(1);
            Assert.Equal(RageFills.Select((f, s) => s == expected[i]), RageFillsShown());
        }
        // In Berserk the top fill's alpha over 8 frames dips below 0.9 but never under 0.55.
        var alphas = Enumerable.Range(0, 8).Select(_ => { Scene.Play(1); return Img("RageFill_80").color.a; }).ToArray();
        Assert.True(alphas.Min() < 0.9f && alphas.All(a => a >= 0.55f));
    }

    [Fact]
    public void Audio_CrossfadesOverItsTime_AndTheClipPlayingIsNotRestarted()
    {
        Start();
        Scene.Play(60);
        var sources = Object.FindObjectsOfType<AudioSource>();
        var mask = sources.Single(s => s.isPlaying);
        AudioManager.Instance.PlayRealBGM();
        var real = sources.Single(s => s.isPlaying && s != mask);
        // 18 frames in, both volumes are near 0.4, half of 0.8; by 38 frames the mask source has
        // stopped.
        Scene.Play(18);
        Near(0.4f, mask.volume, 0.03f);
        Near(0.4f, real.volume, 0.03f);
        Scene.Play(20);
        Assert.False(mask.isPlaying);
        Assert.Equal(0.8f, real.volume);

        AudioManager.Instance.PlayRealBGM();
        Scene.Play(1);
        Assert.False(mask.isPlaying);
        Assert.Equal(0.8f, real.volume);
    }

    [Fact]
    public void Attack_HitsOnlyInsideTheCone_AndTheTargetMostAhead()
    {
        Start();
        Scene.Play(1, "space");
        Place(GameObject.Find("Weapon").transform.position);
        var a = Scene.Shadow;
        var b = Object.Instantiate(a);
        Scene.Play(1);

        bool Hit(GameObject shadow) => shadow.GetComponentInChildren<Renderer>().material.GetColor("_BaseColor").Equals(Color.red);
        // Each swing first stands far off for 40 frames, then stops both agents and sets the
        // shadows at offsets from the player.
        void Swing(Vector3 offsetA, Vector3 offsetB)
        {
            Place(new Vector3(0f, 0f, -10f));
            Scene.Play(40);
            foreach (var (shadow, offset) in new[] { (a, offsetA), (b, offsetB) })
            {
                shadow.GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = true;
                shadow.transform.position = Player.transform.position + offset;
            }
            Scene.Play(1, "click");
        }

        // One shadow directly behind and one at (1.3, 0, 0.6), about 65° off +z: neither is hit.
        Swing(new Vector3(0f, 0f, -1.4f), new Vector3(1.3f, 0f, 0.6f));
        Assert.False(Hit(a) || Hit(b));
        // a is nearer, about 1.35 units, but 42° off +z; b at 1.4 straight along +z is the one
        // hit.
        Swing(new Vector3(0.9f, 0f, 1f), new Vector3(0f, 0f, 1.4f));
        Assert.False(Hit(a));
        Assert.True(Hit(b));
    }
}
