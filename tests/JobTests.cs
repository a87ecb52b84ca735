/*
 * Plays each job of the game end to end on a fresh scene from the Play base, which starts in the
 * menu one frame in. Tests act only through Scene.Play with a frame count and held keys, and
 * through Start, Place and Reveal. They then read back flow state, on-screen text, sprite names,
 * music and one-shot sounds. Frames run at 60 a second, as the walking check's 10 * 5 / 60 shows,
 * and each mask lift adds 10 rage.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>
/// One test a job of ../shared/JOBS.md, played as a player would.
/// </summary>
public class JobTests : Play
{
    [Fact]
    public void Job01_StartFromTheMenu()
    {
        // Forty frames with w held in the menu must neither move the player nor leave the menu
        // music.
        Scene.Play(40, "w");
        Assert.Equal(GameFlowManager.State.Menu, State);
        Assert.Equal(Vector3.zero, Player.transform.position);
        Assert.Equal("menuBGM", Music());

        Start();
        Assert.Equal(GameFlowManager.State.Playing, State);
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("uiStartClick", Heard());
        Assert.True(Img("StartFlash").color.a > 0.5f);
        // The start zoom is brief, so the lowest field of view over 60 frames is tracked; it must
        // dip below 51 and then be back at 60 with the flash faded.
        float lowest = Camera.main.fieldOfView;
        for (int i = 0; i < 60; i++)
        {
            Scene.Play(1);
            lowest = Mathf.Min(lowest, Camera.main.fieldOfView);
        }
        Assert.True(lowest < 51f);
        Assert.Equal("maskBGM", Music());
        Assert.Equal(0f, Img("StartFlash").color.a);
        Assert.Equal(60f, Camera.main.fieldOfView);
    }

    [Fact]
    public void Job02_Walk()
    {
        Start();
        var rig = GameObject.Find("CameraRig").transform;
        var rigStart = rig.position;
        Scene.Play(10, "w");
        // At 5 units a second, 10 frames of w give z = 10 * 5 / 60 ≈ 0.83, within 0.01.
        Near(10 * 5f / 60f, Player.transform.position.z);
        // The camera rig stays put after that short walk but is more than one unit ahead after 30
        // frames more.
        Assert.Equal(rigStart, rig.position);
        Scene.Play(30, "w");
        Assert.True(rig.position.z > rigStart.z + 1f);

        var anim = Player.GetComponentInChildren<QuadFrameAnimator_Player>();
        Scene.Play(20, "d");
        Assert.True(Player.transform.position.x > 1f);
        Assert.Equal(QuadFrameAnimator_Player.Face.Right, anim.CurrentFace);
        // The sprite name is kept so that 7 more frames of d can show the walk moved to another
        // frame.
        string frame = Sprite(Player);
        Scene.Play(7, "d");
        Assert.StartsWith("unarmedMoveR", Sprite(Player));
        Assert.NotEqual(frame, Sprite(Player));
        // Holding s with a still faces left and shows the left walk.
        Scene.Play(10, "s", "a");
        Assert.Equal(QuadFrameAnimator_Player.Face.Left, anim.CurrentFace);
        Assert.StartsWith("unarmedMoveL", Sprite(Player));

        var before = Player.transform.position;
        // Opposite keys cancel: no movement, and the sprite falls back to idle front.
        Scene.Play(10, "a", "d");
        Assert.Equal(before, Player.transform.position);
        Assert.Equal("idleFront", Sprite(Player));
    }

    [Fact]
    public void Job03_LiftTheMask()
    {
        Start();
        var shadowRenderer = Scene.Shadow.GetComponentInChildren<Renderer>();
        Assert.False(shadowRenderer.enabled);
        // One frame of space lifts the mask: rage goes 0 to 10, the reality objects, shadow,
        // canvas and noise appear, the camera shakes and a three-second countdown shows.
        Scene.Play(1, "space");
        Assert.True(Mask.IsRealityVisible);
        Assert.Equal(10, Director.Rage);
        Assert.False(GameObject.Find("MaskWorld"));
        Assert.True(GameObject.Find("RealityWorld"));
        Assert.True(shadowRenderer.enabled);
        Assert.True(GameObject.Find("RealityCanvas").GetComponent<Canvas>().enabled);
        Assert.True(Img("Noise").enabled);
        Assert.NotEqual(Vector3.zero, Camera.main.transform.localPosition);
        Assert.Contains("worldSwitch", Heard());
        Assert.Equal("Reality: 3.0s", Text("RevealText"));
        Scene.Play(4);
        Assert.True(Camera.main.fieldOfView < 59f);
        Scene.Play(40);
        Assert.Equal("realBGM", Music());

        // 189 frames after the lift, past the 180-frame reveal, the mask is back and the cooldown
        // shows.
        Scene.Play(145);
        Assert.False(Mask.IsRealityVisible);
        Assert.False(shadowRenderer.enabled);
        Assert.StartsWith("CD: ", Text("CdText"));
        // Space during cooldown is ignored, so rage stays 10.
        Scene.Play(1, "space");
        Assert.False(Mask.IsRealityVisible);
        Assert.Equal(10, Director.Rage);

        // The cooldown is over 490 frames after the lift and the mask music returns.
        Scene.Play(300);
        Assert.Equal("Mask Ready", Text("CdText"));
        Assert.Equal("maskBGM", Music());
    }

    [Fact]
    public void Job04_PickUpItemsInReality()
    {
        Start();
        var weapon = GameObject.Find("Weapon");
        var hypno = GameObject.Find("Hypno");
        // Standing on the weapon while the mask lifts does not take it; stepping off and back on
        // in reality does.
        Place(weapon.transform.position);
        Scene.Play(1, "space");
        Assert.True(weapon);
        Assert.False(Inventory.hasWeapon);

        Place(Vector3.zero);
        Place(weapon.transform.position);
        Assert.False(weapon);
        Assert.True(Inventory.hasWeapon);
        Place(hypno.transform.position);
        Assert.False(hypno);
        Assert.Equal("Hypno: 1 (Q)", Text("HypnoText"));
    }

    [Fact]
    public void Job05_UseHypno()
    {
        Start();
        // Three reveals and one more lift bring rage to 4 × 10 = 40.
        Reveal(3);
        Scene.Play(1, "space");
        Place(GameObject.Find("Hypno").transform.position);
        Assert.Equal(40, Director.Rage);
        // The hypno takes rage from 40 to 5 and is spent; a second q with none left changes
        // nothing.
        Scene.Play(1, "q");
        Assert.Equal(5, Director.Rage);
        Assert.Equal(0, Inventory.hypnoCount);
        Scene.Play(1, "q");
        Assert.Equal(5, Director.Rage);
    }

    [Fact]
    public void Job06_AttackTheShadow()
    {
        Start();
        var shadow = Scene.Shadow;
        // Reading material makes the stub renderer copy the shared material and use that copy as
        // sharedMaterial too, so colour set later through either lands on this object.
        var shadowColor = shadow.GetComponentInChildren<Renderer>().material;
        Scene.Play(1, "space");
        // An unarmed click 1.5 units from the shadow plays no attack sound and draws no arc.
        Place(shadow.transform.position - new Vector3(0f, 0f, 1.5f));
        Scene.Play(1, "click");
        Assert.DoesNotContain("playerAttack", Heard());
        Assert.False(GameObject.Find("AttackArc (Clone)"));

        Place(GameObject.Find("Weapon").transform.position);
        // The player is placed again each time because the shadow moves; every armed click adds
        // one attack sound, a 29-point arc and red colour, and the arc is gone 30 frames on.
        for (int hit = 1; hit <= 3; hit++)
        {
            Place(shadow.transform.position - new Vector3(0f, 0f, 1.5f));
            Scene.Play(1, "click");
            Assert.Equal(hit, Heard().Count(h => h == "playerAttack"));
            Assert.Equal(29, GameObject.Find("AttackArc (Clone)").GetComponent<LineRenderer>().positionCount);
            Assert.Equal(Color.red, shadowColor.GetColor("_BaseColor"));
            Scene.Play(30);
            Assert.False(GameObject.Find("AttackArc (Clone)"));
        }
        // After the third hit the shadow's collider is off and it is fading, alpha strictly
        // between 0.01 and 0.99, then destroyed 30 frames later.
        Assert.Contains("monsterDeath", Heard());
        Assert.False(shadow.GetComponent<Collider>().enabled);
        var block = new MaterialPropertyBlock();
        shadow.GetComponentInChildren<Renderer>().GetPropertyBlock(block);
        Assert.True(shadow);
        Assert.InRange(block.GetColor("_BaseColor").a, 0.01f, 0.99f);
        Scene.Play(30);
        Assert.False(shadow);
    }

    [Fact]
    public void Job07_TheShadowWandersThenChasesAndHurts()
    {
        Start();
        var shadow = Scene.Shadow.transform;
        var agent = shadow.GetComponent<NavMeshAgent>();
        Assert.Equal(ShadowMode.Wander, Director.Mode);
        // Speed rises by one per mode: 1.6 in Wander, 2.6 in Agitated, 3.6 in Chase.
        Assert.Equal(1.6f, agent.speed);
        var start = shadow.position;
        Scene.Play(60);
        Assert.NotEqual(start, shadow.position);
        string frame = Sprite(shadow.gameObject);
        Scene.Play(6);
        Assert.NotEqual(frame, Sprite(shadow.gameObject));

        // Two reveals give rage 20, the Agitated threshold; two more and a lift give 50, the Chase
        // threshold.
        Reveal(2);
        Assert.Equal(ShadowMode.Agitated, Director.Mode);
        Assert.Equal(2.6f, agent.speed);
        Reveal(2);
        Scene.Play(1, "space");
        Assert.Equal(ShadowMode.Chase, Director.Mode);
        Assert.Equal(3.6f, agent.speed);
        // Eight units apart, 30 frames at 3.6 a second cover 0.5 × 3.6 = 1.8, leaving 6.2, inside
        // 6 to 7.
        shadow.position = new Vector3(0f, 0f, 10f);
        Place(new Vector3(8f, 0f, 10f));
        Scene.Play(30);
        Near(3.6f, agent.velocity.magnitude);
        Assert.InRange(Vector3.Distance(shadow.position, Player.transform.position), 6f, 7f);

        var health = Player.GetComponent<PlayerHealth>();
        // A touch costs one HP at once, 5 to 4, and starts the attack animation; the next hit
        // comes after 30 frames but within 50.
        Place(shadow.position);
        Assert.Equal(4, health.HP);
        Assert.True(shadow.GetComponentInChildren<QuadFrameAnimator_Shadow>().IsAttacking);
        Scene.Play(30);
        Assert.Equal(4, health.HP);
        Scene.Play(20);
        Assert.Equal(3, health.HP);
        Assert.Equal("HP: 3/5", Text("HpText"));
    }

    [Fact]
    public void Job08_Die()
    {
        Start();
        var health = Player.GetComponent<PlayerHealth>();
        // Each Touch is one frame with the shadow at (0,0,10) and the player on it, wherever the
        // shadow had wandered.
        void Touch()
        {
            Scene.Shadow.transform.position = new Vector3(0f, 0f, 10f);
            Place(Scene.Shadow.transform.position);
        }
        for (int i = 0; i < 300 && health.HP > 0; i++)
            Touch();
        Assert.Equal(0, health.HP);
        Assert.True(Player.GetComponentInChildren<QuadFrameAnimator_Player>().IsDead);
        Assert.StartsWith("die", Sprite(Player));

        // After 120 more touches HP is still 0 and the death sound single; the lose state comes
        // only in the next 60 frames, and music stops within 20 more.
        for (int i = 0; i < 120; i++)
            Touch();
        Assert.Equal(GameFlowManager.State.Playing, State);
        Scene.Play(60);
        Assert.Equal(GameFlowManager.State.Lose, State);
        Assert.Equal(0, health.HP);
        Assert.Single(Heard(), h => h == "playerDeath");
        Scene.Play(20);
        Assert.Null(Music());
    }

    [Fact]
    public void Job09_Clues()
    {
        Start();
        // Both rings stand on CluePoints children; after 485 frames both are destroyed, yet two
        // new rings exist.
        var points = GameObject.Find("CluePoints").transform;
        var rings = Object.FindObjectsOfType<ClueRing>();
        Assert.Equal(2, rings.Length);
        Assert.All(rings, r => Assert.Contains(r.transform.position, Enumerable.Range(0, points.childCount).Select(i => points.GetChild(i).position)));
        Scene.Play(485);
        Assert.All(rings, r => Assert.False(r));
        Assert.Equal(2, Object.FindObjectsOfType<ClueRing>().Length);

        CollectClues(1);
        Assert.Equal("Clue: 1/4", Text("ClueProgressText"));
        Assert.StartsWith("Clue 1/4: ", Text("ClueText"));
        Assert.Contains("clueGet", Heard());

        // A ring entered while reality shows stays and gives no clue.
        Scene.Play(1, "space");
        var ring = Object.FindObjectsOfType<ClueRing>()[0];
        Place(ring.transform.position);
        Assert.True(ring);
        Assert.Equal("Clue: 1/4", Text("ClueProgressText"));

        // 200 frames end the reveal; three more clues reach 4/4 with a white flash, and the clue
        // text is gone 200 frames later.
        Scene.Play(200);
        Place(Vector3.zero);
        CollectClues(3);
        Assert.Equal("Clue: 4/4", Text("ClueProgressText"));
        Assert.StartsWith("Clue 4/4: ", Text("ClueText"));
        Assert.True(Img("WhiteFlash").color.a > 0.5f);
        Scene.Play(200);
        Assert.Null(GameObject.Find("ClueText"));
    }

    [Fact]
    public void Job10_ExitArrow()
    {
        Start();
        // The arrow pivot exists only from the frame after the fourth clue.
        CollectClues(3);
        Scene.Play(1);
        Assert.Null(GameObject.Find("ArrowPivot"));
        CollectClues(1);
        Scene.Play(1);
        var pivot = GameObject.Find("ArrowPivot").transform;
        // It stands 2 units from the player toward the true exit on the flat, y zeroed, raised
        // 0.15, and faces along that flat direction, dot product 1.
        var toExit = ExitManager.Instance.TrueExitTransform.position - Player.transform.position;
        toExit.y = 0f;
        toExit.Normalize();
        var expected = Player.transform.position + toExit * 2f + Vector3.up * 0.15f;
        Near(0f, Vector3.Distance(expected, pivot.position));
        Near(1f, Vector3.Dot(toExit, pivot.forward));
    }

    [Fact]
    public void Job11_Escape()
    {
        Start();
        // A wrong exit leaves the game playing; the true one wins and freezes time at scale 0, yet
        // the music still stops within 20 frames.
        var wrong = Object.FindObjectsOfType<ExitTrigger>().First(e => e.Dir != ExitManager.Instance.TrueExit);
        Place(wrong.transform.position);
        Assert.Equal(GameFlowManager.State.Playing, State);
        Place(ExitManager.Instance.TrueExitTransform.position);
        Assert.Equal(GameFlowManager.State.Win, State);
        Assert.Contains("winSfx", Heard());
        Assert.Equal(0f, Time.timeScale);
        Scene.Play(20);
        Assert.Null(Music());
    }

    [Fact]
    public void Job12_HudRageBar()
    {
        Start();
        // At rage 0 only the stage-0 fill shows; tick x positions 40, 100 and 160 are 0.2, 0.5 and
        // 0.8 of 200.
        Assert.Equal(new[] { true, false, false, false }, RageFillsShown());
        Assert.Equal(new[] { 40f, 100f, 160f }, new[] { "Tick20", "Tick50", "Tick80" }.Select(t => Img(t).rectTransform.anchoredPosition.x));

        // Rage 20 shows the stage-1 fill at 0.2, scaled above one four frames in and back to one
        // 20 frames later.
        Reveal(1);
        Scene.Play(1, "space");
        Scene.Play(4);
        Assert.Equal(new[] { false, true, false, false }, RageFillsShown());
        Assert.True(Img("RageFill_20").rectTransform.localScale.x > 1f);
        Near(0.2f, Img("RageFill_20").fillAmount);
        Scene.Play(20);
        Assert.Equal(Vector3.one, Img("RageFill_20").rectTransform.localScale);

        // The hypno's 35 drop from 20 clamps at 0, returning stage 0 and Wander.
        Place(GameObject.Find("Hypno").transform.position);
        Scene.Play(1, "q");
        Scene.Play(1);
        Assert.Equal(new[] { true, false, false, false }, RageFillsShown());
        Assert.Equal("Rage: 0  Mode: Wander", Text("RageText"));
    }

    [Fact]
    public void Job13_Tutorial()
    {
        Start();
        GameObject Panel(string zone) => GameObject.Find(zone).transform.GetChild(0).gameObject;
        var mask = GameObject.Find("Zone_Mask").transform.position;
        // The mask zone is ignored while the move zone is the current step.
        Place(mask);
        Assert.False(Panel("Zone_Mask").activeSelf);

        Place(GameObject.Find("Zone_Move").transform.position);
        Assert.True(Panel("Zone_Move").activeSelf);
        Assert.StartsWith("Tutorial 1/3", Text("Panel"));
        Scene.Play(26, "d");
        Scene.Play(20);
        Assert.False(Panel("Zone_Move").activeSelf);
        Assert.Equal(1, TutorialManager.Instance.CurrentIndex);

        // Entering the mask zone now shows step 2, and lifting the mask completes it.
        Place(mask);
        Assert.StartsWith("Tutorial 2/3", Text("Panel"));
        Scene.Play(1, "space");
        Assert.Equal(2, TutorialManager.Instance.CurrentIndex);

        // With both items held, the weapon zone counts one attack, then one item use, which ends
        // the last step at index 3.
        Place(GameObject.Find("Weapon").transform.position);
        Place(GameObject.Find("Hypno").transform.position);
        Place(GameObject.Find("Zone_Weapon").transform.position);
        Assert.EndsWith("Attack: 0/1\nItem: 0/1", Text("Panel"));
        Scene.Play(1, "click");
        Scene.Play(1);
        Assert.EndsWith("Attack: 1/1\nItem: 0/1", Text("Panel"));
        Scene.Play(1, "q");
        Scene.Play(1);
        Assert.Equal(3, TutorialManager.Instance.CurrentIndex);
    }

    [Fact]
    public void Job14_MusicAndSounds()
    {
        Scene.Play(40);
        Assert.Equal("menuBGM", Music());
        Start();
        Scene.Play(40);
        Assert.Equal("maskBGM", Music());
        Scene.Play(1, "space");
        Scene.Play(40);
        Assert.Equal("realBGM", Music());

        // A repeat PlayRealBGM keeps the same source playing at 0.8 and adds no sound.
        var real = Object.FindObjectsOfType<AudioSource>().Single(s => s.isPlaying && s.loop);
        AudioManager.Instance.PlayRealBGM();
        Scene.Play(1);
        Assert.True(real.isPlaying);
        Assert.Equal(0.8f, real.volume);
        Assert.Equal(new[] { "uiStartClick", "worldSwitch" }, Heard());
        // 221 frames after the lift, the mask music is back and the second world-switch sound is
        // heard.
        Scene.Play(180);
        Assert.Equal("maskBGM", Music());
        Assert.Equal(new[] { "uiStartClick", "worldSwitch", "worldSwitch" }, Heard());
    }
}
