/*
 * Tests of the hero Character: moving along the dolly path, each behaviour, and the intro swing.
 * Launch registers a builder for the Intro scene that places the path, the gameplay and fall
 * cameras, the hero and optionally the swing, then loads GLOBAL_Demo and runs 0.5 s. Walk holds
 * the horizontal axis and returns how far the hero moved, and Expect turns one second of that into
 * checks on distance, animation and facing. Hint reads the tutorial text only while its animator
 * shows it. Nunchuck and CutTheTitle drive the other inputs.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using WiimoteApi;
using Xunit;

public class HeroTests : EngineTest
{
    readonly ReferenceKeeper keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();
    CinemachineVirtualCamera gameplay, fallCam;
    Character guy;
    PaperGuySwing swing;
    AnimalController animal;

    /// <summary>
    /// Paper states are added in this order, one blank of 10 frames each.
    /// </summary>
    static readonly string[] States = { "Idle", "Run", "Dance", "Walk_Fear_Forward", "Walk_Wind_Backward", "Walk_Inside", "Walk_Ring" };

    // Intro: a gameplay camera on a dolly path along +x, the hero, maybe the swing.
    void Launch(bool withSwing = false)
    {
        Demo.Register(keeper);
        // The callback runs when Intro loads and fills the test's fields, so they stay empty until
        // Launch has run.
        SceneManager.Register("Intro", () =>
        {
            GameObject path = Make("Path");
            path.AddComponent<CinemachinePath>().m_Waypoints = new[] { new CinemachinePath.Waypoint(), new CinemachinePath.Waypoint { position = Vector3.right } };
            GameObject cam = Make("CM Gameplay");
            gameplay = cam.AddComponent<CinemachineVirtualCamera>();
            cam.AddComponent<CinemachineTrackedDolly>().m_Path = path.GetComponent<CinemachinePath>();
            fallCam = Make("CM Fall").AddComponent<CinemachineVirtualCamera>();
            GameObject hero = Make("Paper Guy", new Vector3(20f, 0f, 5f));
            hero.AddComponent<Rigidbody>().useGravity = false;
            guy = hero.AddComponent<Character>();
            guy.refKeeper = keeper;
            // Walk and wind speeds are set to 0.5, which Expect multiplies by the time held.
            guy.walkSpeed = guy.windSpeedRight = 0.5f;
            foreach (string s in States) hero.GetComponent<Paper>().states.Add(Demo.Blank(s, 10));
            Activate(path, cam, fallCam.gameObject, hero);
            if (withSwing) Swing();
        });
        SceneManager.LoadScene("GLOBAL_Demo");
        Run(0.5f);
    }

    // The swing hangs from a rope, a body turning about world x.
    void Swing()
    {
        Rigidbody rope = Make("Rope", new Vector3(30f, 6f, 5f)).AddComponent<Rigidbody>();
        // The rope has no gravity and a mass of 12. The swing hangs as its child 3 units lower,
        // facing -z.
        rope.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        rope.useGravity = false;
        rope.mass = 12f;
        GameObject go = Make("Paper Guy Swing", new Vector3(30f, 3f, 5f), rope.transform);
        go.transform.rotation = Quaternion.LookRotation(Vector3.back);
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        // WakeUp is the only long state, at 18 frames.
        go.AddComponent<Paper>().states.AddRange(new[] { Demo.Blank("Idle", 1), Demo.Blank("SwingAvant", 1), Demo.Blank("SwingArriere", 1), Demo.Blank("WakeUp", 18, false), Demo.Blank("Empty", 1) });
        animal = Make("Squirrel").AddComponent<AnimalController>();
        Set(go.AddComponent<AnimalsToggle>(), "_animals", new[] { animal });
        swing = go.AddComponent<PaperGuySwing>();
        swing.refKeeper = keeper;
        swing.camFall = fallCam;
        swing.camGameplay = gameplay;
        Activate(rope.gameObject, go);
    }

    Vector3 Walk(float x, float seconds = 1f)
    {
        Vector3 from = guy.transform.position;
        Input.SetAxis("Horizontal", x);
        Run(seconds);
        Input.SetAxis("Horizontal", 0f);
        return guy.transform.position - from;
    }

    static string State(Paper p) => p.states[p.GetStateId()].name;

    string Hint => keeper.tuto.GetBool("Text") ? keeper.tutoText.text : null;

    Wiimote Nunchuck()
    {
        // Both control flags go on keeper.cut before the remote is added. The stick stays at its
        // default until a test sets it.
        keeper.cut.wiimoteControl = keeper.cut.nunchukControl = true;
        var w = new Wiimote { current_ext = ExtensionController.NUNCHUCK };
        WiimoteManager.Wiimotes.Add(w);
        return w;
    }

    /// <summary>
    /// A diagonal stroke through the middle of the screen, from 80 % of its height down to 20 %.
    /// </summary>
    static void CutTheTitle() => Demo.Stroke(new Vector2(Screen.width * 0.45f, Screen.height * 0.8f), new Vector2(Screen.width * 0.55f, Screen.height * 0.2f));

    // A second with x held: the move along the path, the animation, the facing.
    void Expect(float x, string state, float speed, bool forward)
    {
        // For example, Expect(-1, "Walk_Inside", -0.5, true) needs +0.5 in x after one second.
        Assert.Equal(x * speed, Walk(x).x, 2);
        Assert.Equal(state, State(guy.paper));
        Assert.Equal(forward, guy.transform.forward.z < 0f);
    }

    [Fact]
    public void HeroWalksTheDollyPathWithKeysAndNunchuckAndAWallHoldsHimWhileItSwings()
    {
        Launch();
        GuyTracker tracker = Make("Tracker").AddComponent<GuyTracker>();
        tracker.refKeeper = keeper;
        HouseOpening wall = Make("Wall").AddComponent<HouseOpening>();
        Set(wall, "_refKeeper", keeper);
        Activate(tracker.gameObject, wall.gameObject);
        Assert.Equal(0f, Walk(1f).magnitude, 3);  // no dolly camera yet

        keeper.SwitchCamera(gameplay);
        Expect(1f, "Run", guy.speed, true);
        // The tracker has kept up with the hero to within 0.01.
        Assert.Equal(2, PostedCount("Play_Footsteps_PaperGuy"));  // once on each of Run's frames 4 and 9
        Assert.True(Vector3.Distance(guy.transform.position, tracker.transform.position) < 0.01f);
        Wiimote w = Nunchuck();
        // Stick 0 is full left, so one second moves the hero minus his speed.
        w.Nunchuck.stick = new[] { 0, 128 };
        Assert.Equal(-guy.speed, Walk(0f).x, 2);

        wall.OpenWall(true);
        Assert.True(Posted("Play_EnterHouse"));
        w.Nunchuck.stick = new[] { 255, 128 };
        // Once the wall opens, full right gives no movement for 0.9 s, then the hero moves again
        // within the next second.
        Assert.Equal(0f, Walk(0f, 0.9f).magnitude, 3);
        Assert.True(Walk(0f).x > 0f);
        w.Nunchuck.stick = new[] { 128, 128 };
        // After 5.1 s with no input he dances.
        Run(5.1f);
        Assert.Equal("Dance", State(guy.paper));
        NoExceptions();
    }

    [Fact]
    public void EachBehaviourSetsItsAnimationSpeedAndFacing()
    {
        Launch();
        keeper.SwitchCamera(gameplay);
        guy.ChangeBehavior(Character.BehaviorType.SCARED);
        // Scared and wind walking both flip the facing compared with running.
        Expect(1f, "Walk_Fear_Forward", guy.scaredSpeed, false);
        guy.windRight = true;
        guy.ChangeBehavior(Character.BehaviorType.WIND);
        Expect(1f, "Walk_Wind_Backward", guy.windSpeedRight, false);

        guy.ChangeBehavior(Character.BehaviorType.INSIDE);
        // The target is one unit to his right. Inside, he heads for it whatever the keys say.
        keeper.PaperGuyGoto(Make("Target", guy.transform.position + Vector3.right).transform);
        Expect(-1f, "Walk_Inside", -guy.walkSpeed, true);  // ignores the keys
        Run(0.5f);
        Assert.True(guy.GotoReached);  // back to walking inside
        // Once the target is reached, the keys steer him again.
        Expect(-1f, "Walk_Inside", guy.walkSpeed, false);

        // The ring template sits under a "Prefabs" parent and is given to the hero before
        // AttachSwingRing.
        GameObject prefab = Make("Ring", default, Make("Prefabs").transform);
        guy.swingRingPrefab = prefab.AddComponent<SwingRing>();
        Activate(prefab);
        guy.AttachSwingRing();
        guy.ChangeBehavior(Character.BehaviorType.NORMAL);
        Expect(1f, "Walk_Ring", guy.walkSpeed, true);
        NoExceptions();
    }

    [Fact]
    public void AlternatePushesSwingTheRopeTillHeFallsWakesAndTakesOver()
    {
        Launch(true);
        // The hero stays hidden while the swing scene plays.
        Assert.False(guy.GetComponent<MeshRenderer>().enabled);

        CutTheTitle();
        Assert.Equal("WASD keys to move!", Hint);
        for (int i = 0; i < 8; i++)
            Walk(i / 2 % 2 == 0 ? 1f : -1f, 0.25f);  // twice each way: only a change of side pushes
        // Eight quarter-second pushes in pairs give four Play_Swing posts, and the move hint is
        // gone.
        Assert.Equal(4, PostedCount("Play_Swing"));
        Assert.Equal("SwingArriere", State(swing.GetComponent<Paper>()));
        Assert.Null(Hint);
        Walk(1f, 0.5f);
        Assert.Null(swing.transform.parent);  // tipped past the angle: falling

        Run(3f);
        // Three seconds after the fall, the hero is visible, the squirrel plays by itself, he
        // walks right, and the swing is destroyed.
        Assert.True(guy.GetComponent<MeshRenderer>().enabled);
        Assert.True(animal.PlayAuto);
        Assert.True(Walk(1f, 0.5f).x > 0f);
        Assert.False(swing);
        NoExceptions();
    }

    [Fact]
    public void SwingWaitsOutCutscenesAndHintsByDeviceAndLanguage()
    {
        Launch(true);
        keeper.ToggleCutsceneBars(true);
        CutTheTitle();
        Walk(1f, 0.5f);
        // With cutscene bars on, walking does not push the swing.
        Assert.False(Posted("Play_Swing"));  // in a cutscene

        Nunchuck();
        keeper.ToFrench();
        keeper.ToggleCutsceneBars(false);
        Run(0.1f);
        // The hint follows the device and the language: joystick wording in French.
        Assert.Equal("Joystick pour se déplacer!", Hint);
        Run(15f);
        // After 15 s on the swing the hint turns to cutting with the Wiimote.
        Assert.Equal("Appuie sur A et trace une ligne avec ta WiiMote pour couper!", Hint);
        swing.TriggerFall();  // as the rope knot's cut event does
        Run(7f);
        Assert.Equal("Joystick pour se déplacer!", Hint);  // after 4 s standing still
        NoExceptions();
    }
}
