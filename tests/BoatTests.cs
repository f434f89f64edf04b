/*
 * Tests the boat's departure with hero, dog and captain aboard, the dog's five-second fallback
 * boarding, hazard waves and their cutting, and the boat's sailing motion, smoke and rock damage.
 * SeaTest builds the shared world for each test: it registers empty level scenes so the global
 * demo can be built. MakeBoat and Captain then add the boat and its captain, and Slash turns a
 * world point into a mouse stroke through the main camera. Each test arranges objects in code,
 * drives them with Run or Host.Frame, and asserts on positions, speeds, posted sounds and keeper
 * state.
 */
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// GLOBAL_Demo with empty levels; a boat made at (9,9,9) that starts at its _initPos, the origin.
public abstract class SeaTest : EngineTest
{
    /// <summary>
    /// A fresh keeper per test, passed to BuildGlobal and to every component the tests make.
    /// </summary>
    protected ReferenceKeeper k;
    protected Boat boat;

    protected SeaTest()
    {
        k = ScriptableObject.CreateInstance<ReferenceKeeper>();
        // Each level scene and Menu is registered with an empty setup, so the loads BuildGlobal
        // asks for succeed without content.
        foreach (string s in Demo.LevelScenes.Append("Menu")) SceneManager.Register(s, () => { });
        Demo.BuildGlobal(k);
    }

    protected void MakeBoat(float yaw = 0)
    {
        // MakeBoat may be called twice in one test; the field then points at the newest boat while
        // the earlier one stays in the scene.
        boat = Add<Boat>("Boat", Vector3.one * 9);
        boat.transform.rotation = Quaternion.Euler(0, yaw, 0);
        // The renderer gives rock damage a material to change; the sailing test reads its
        // _NormalIntensity back.
        boat.gameObject.AddComponent<MeshRenderer>();
        // The smoke object is the puff template; the sailing test expects it to stay inactive
        // while clones named Smoke(Clone) appear.
        boat.smokePuff = Make("Smoke", default, boat.transform);
        Set(boat, "refKeeper", k);
        Set(boat, "_initPos", Make("Init").transform);
        // Switched on only after every field is set, so the boat's setup sees its keeper and start
        // point.
        boat.gameObject.SetActive(true);
    }

    // Its Start parents it to the boat and hides it; shown, it becomes the current captain.
    protected CaptainAI Captain(bool show = true)
    {
        CaptainAI ai = Add<CaptainAI>("Captain", default);
        Paper paper = Add<Paper>("Sheet", default, ai.transform);
        foreach (string s in new[] { "Idle", "Talk" }) paper.states.Add(Demo.Blank(s, 2));
        Make("Bubble", default, ai.transform);
        Set(ai, "_refKeeper", k);
        Activate(paper.gameObject, ai.gameObject);
        // The frame must come first, or Start would run afterwards and hide a captain that is
        // meant to be shown.
        Host.Frame();
        ai.gameObject.SetActive(show);
        if (show) ai.SetCurrentCaptain();
        return ai;
    }

    // A mouse stroke from one unit left of p to one unit right, as the main camera (60°) shows them.
    protected static void Slash(Vector3 p) => Demo.Stroke(OnScreen(p + Vector3.left), OnScreen(p + Vector3.right));

    static Vector2 OnScreen(Vector3 p)
    {
        // Camera-space z is scaled by tan 30°, half the 60° view, so x/z and y/z become fractions
        // of the half-height, and 540 pixels is half a 1080-high screen centred on (960, 540).
        // Example: a point 10 ahead and 5.77 up gives y/z = 5.77/5.77 = 1 and lands at y = 1080,
        // the top edge.
        Vector3 v = Vector3.Scale(Camera.main.transform.InverseTransformPoint(p), new Vector3(1, 1, Mathf.Tan(Mathf.PI / 6)));
        return new Vector2(960 + 540 * v.x / v.z, 540 + 540 * v.y / v.z);
    }

    protected static T Add<T>(string name, Vector3 at, Transform parent = null) where T : Component
        => Make(name, at, parent).AddComponent<T>();
}

public class BoatTests : SeaTest
{
    DogAI dog;

    // A calm harbour on a quay; the hero boards and the boat departs, as the gangway's trigger makes them.
    Character Harbour(float dogX)
    {
        MakeBoat();
        // Both amplitudes are zeroed so the deck stays still while hero and dog walk on.
        boat.amplitude = boat.floatingAmplitude = 0;
        // A 6 by 12 deck whose top sits at the boat's origin height.
        Make("Deck", Vector3.down * 0.5f, boat.transform).AddComponent<BoxCollider>().size = new Vector3(6, 1, 12);
        var door = Add<Rigidbody>("Door", Vector3.up * 5, boat.transform);
        door.isKinematic = true;
        Set(boat, "_hingeDoor", door);
        Set(boat, "_frontCollider", Make("Front", Vector3.up * 5, boat.transform));
        Set(boat, "_paperGuyCutscenePos", Make("Guy Pos", Vector3.up, boat.transform).transform);
        // The dog's place sits 1.5 units to the side of the hero's.
        Set(boat, "_doggoBoatPos", Make("Dog Pos", new Vector3(1.5f, 1, 0), boat.transform).transform);
        NPC npc = Add<NPC>("Voice", default, Captain().transform);
        npc.refKeeper = k;
        // The captain's children are Sheet then Bubble, so child 1 is the bubble; the voice and
        // hint objects are added after it.
        npc.dialog = k.captain.transform.GetChild(1).gameObject;
        npc.talking = Add<Cutable>("Hint", default, k.captain.transform).gameObject;
        k.captain._captain = npc;
        // A 200-unit quay with its top at y 0, under the starting positions of hero and dog.
        var quay = Add<BoxCollider>("Quay", Vector3.down * 0.5f);
        quay.size = new Vector3(200, 1, 200);
        var path = Add<CinemachinePath>("Path", default);
        // Two waypoints, (-1,0,0) and the origin, give the dolly camera a path.
        path.m_Waypoints = new[] { new CinemachinePath.Waypoint { position = Vector3.left }, new CinemachinePath.Waypoint() };
        var vcam = Add<CinemachineVirtualCamera>("Cam", default);
        vcam.gameObject.AddComponent<CinemachineTrackedDolly>().m_Path = path;
        var hero = Add<Character>("Hero", new Vector3(-3, 1, 0));
        dog = Add<DogAI>("Dog", new Vector3(dogX, 1, 0));
        hero.refKeeper = dog.refKeeper = k;
        hero.speed = 3;
        dog.gameObject.AddComponent<Paper>();
        foreach (GameObject go in new[] { hero.gameObject, dog.gameObject })
        {
            go.AddComponent<Rigidbody>();
            go.AddComponent<CapsuleCollider>();
        }
        // The deck, door, front and position markers are switched on here, since Activate is not
        // given them.
        foreach (Transform t in boat.transform) t.gameObject.SetActive(true);
        Activate(hero.gameObject, dog.gameObject, npc.gameObject, quay.gameObject, path.gameObject, vcam.gameObject);
        k.SwitchCamera(vcam);
        k.ShowTheDoggo();
        // A tenth of a second passes before boarding, so later Run spans count from Departure.
        Run(0.1f);
        k.PaperGuyInBoat(true);
        boat.Departure();
        return hero;
    }

    [Fact]
    public void TheBoatLeavesWithHeroDogAndCaptainSailsAndLandsThem()
    {
        Character hero = Harbour(-8);
        // Bobbing is turned back on for the sail; the height check at the end shows hero and dog
        // still stand above the boat.
        boat.floatingAmplitude = 0.5f;
        Assert.True(k.inCutscene && AkSoundEngine.States["Village_Music"] == "End");
        Run(2.5f);
        // The hero starts at x -3 and the dog at -8; within 2.5 s both have reached their spots,
        // and the dog is blocked and parented to the boat.
        Assert.True(hero.GotoReached && dog.GotoReachead && dog.blocked && dog.transform.parent == boat.transform);
        Run(8);
        // Child 1 of the captain is the bubble, now shown with the departure line.
        Assert.True(k.captain.transform.GetChild(1).gameObject.activeSelf && k.captain._captain.npcID == "Capitaine_LetsGo");
        Assert.True(Posted("Play_Boat_Start_Main") && Posted("Play_Boat_Music") && PostedCount("Play_Boat_Bell") == 2);
        Assert.Equal("Boat_Music", AkSoundEngine.States["Boat_Music"]);
        Assert.False(k.inCutscene || hero.isBlocked);
        Assert.True(dog.maxSpeed == 6 && boat.moveSpeed == 3);
        float z = boat.transform.position.z;
        // The boat has moved past z 3 and carries hero and dog with it, within 0.3 and 0.1 units.
        Assert.True(z > 3 && Mathf.Abs(hero.transform.position.z - z) < 0.3f && Mathf.Abs(dog.transform.position.z - z) < 0.1f);
        Assert.True(Mathf.Min(hero.transform.position.y, dog.transform.position.y) > boat.transform.position.y);

        // Disembarking must stop the boat, free the door's rigidbody, hide the front collider and
        // unblock the dog within 1.1 s.
        boat.Disembark();
        Run(1.1f);
        Assert.False(boat.moveSpeed != 0 || Get<Rigidbody>(boat, "_hingeDoor").isKinematic || Get<GameObject>(boat, "_frontCollider").activeSelf || dog.blocked);
        Assert.True(Posted("Play_Boat_Off"));
        NoExceptions();
    }

    [Fact]
    public void ADogTooFarToReachItsPlaceIsTakenAboardAfterFiveSeconds()
    {
        // From x -40 the dog cannot make its place: it is still unparented at 4.8 s and snapped to
        // its place by 5.2 s.
        Harbour(-40);
        Run(4.8f);
        Assert.Null(dog.transform.parent);
        Run(0.4f);
        Assert.Equal(Get<Transform>(boat, "_doggoBoatPos").position, dog.transform.position);
        Assert.True(dog.Aboard && dog.blocked && dog.transform.parent == boat.transform);
        NoExceptions();
    }

    [Fact]
    public void HazardWavesPushTheBoatBackUntilTheStormLimitOrASlashCutsThem()
    {
        MakeBoat();
        // The wave sheet sits under a Prefabs object and serves as the hazard's prefab, so each
        // SpawnHazard makes a copy under the hazard.
        GameObject wave = Demo.Sheet("Wave", default, 2f, Make("Prefabs").transform);
        Wave w = wave.AddComponent<Wave>();
        Set(w, "_refKeeper", k);
        Trigger push = Add<Trigger>("Push", Vector3.left, wave.transform);
        // A 90° yaw points the one-sided trigger along +x, and its forward event calls PushBoat.
        push.transform.rotation = Quaternion.Euler(0, 90, 0);
        push.twoSide = false;
        push.triggerForward = new UnityEngine.Events.UnityEvent();
        push.triggerForward.AddListener(w.PushBoat);
        Set(w, "_pushBackTrigger", push);
        var tracker = Add<BoatTracker>("Tracker", default);
        tracker.refKeeper = k;
        SeaHazard hazard = Add<SeaHazard>("Hazard", default, tracker.transform);
        Set(hazard, "_prefab", wave);
        // Waves spawn 6 units to the right of the hazard, and the storm limit waits at x -6 with a
        // kinematic body so its trigger registers contacts.
        Set(hazard, "_spawnTransform", Make("Spawn", Vector3.right * 6, hazard.transform).transform);
        Set(hazard, "_boatTrigger", Make("Boat Trigger", default, boat.transform));
        var limit = Add<BoxCollider>("Storm Limit", new Vector3(-6, 1, 0), tracker.transform);
        limit.isTrigger = true;
        limit.size = new Vector3(1, 10, 10);
        limit.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        limit.gameObject.AddComponent<StormLimit>();
        // A wide Killer collider lies 4 units below the sea level used here.
        var killer = Add<Killer>("Killer", Vector3.down * 4);
        killer.gameObject.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
        Activate(push.gameObject, wave, hazard.gameObject, limit.gameObject, tracker.gameObject, killer.gameObject);
        Run(0.1f);

        hazard.SpawnHazard();
        Wave first = hazard.GetComponentInChildren<Wave>();
        // Within 2.8 s the first wave hits: the boat runs backward at -3 and has gone below z 0.
        Run(2.8f);
        Assert.True(boat.moveSpeed == -3 && boat.transform.position.z < 0 && Posted("Play_Wave_Impact"));
        // One more second brings the wave cut sound and disables its push trigger; 7 s later the
        // wave is gone and the boat is back at 3.
        Run(1);
        Assert.True(Posted("Play_Wave_Cut") && !first.GetComponentInChildren<Trigger>().enabled);
        Run(7);
        Assert.True(first == null && boat.moveSpeed == 3);

        hazard.SpawnHazard();
        Run(2.5f);
        Wave second = hazard.GetComponentInChildren<Wave>();
        // The second wave is cut by a slash 1.5 units above it; the keeper's right piece must be
        // gone along with the wave 8 s later.
        Slash(second.transform.position + Vector3.up * 1.5f);
        GameObject piece = k.rightObject;
        Run(8);
        Assert.True(second == null && piece == null && boat.moveSpeed == 3);
        NoExceptions();
    }

    [Fact]
    public void TheBoatSailsFromRestPitchingBobbingAndSmokingUntilARockStopsAndDamagesIt()
    {
        MakeBoat();
        Captain();
        Rock rock = Add<Rock>("Rock", default);
        rock.gameObject.AddComponent<Paper>();
        Set(rock, "_refKeeper", k);
        Activate(rock.gameObject);
        Run(1);
        // The boat made at (9,9,9) has been placed at the origin and holds still until given a
        // speed.
        Assert.True(boat.moveSpeed == 0 && boat.transform.position.z == 0);

        boat.SetSpeed(3, 0);
        float low = 0, high = 0, pitch = 0;
        // 300 frames are stepped one by one, tracking the lowest and highest y and the largest
        // tilt from upright.
        for (int i = 0; i < 300; i++, Host.Frame())
        {
            low = Mathf.Min(low, boat.transform.position.y);
            high = Mathf.Max(high, boat.transform.position.y);
            pitch = Mathf.Max(pitch, Quaternion.Angle(Quaternion.identity, boat.transform.rotation));
        }
        // Bobbing must reach about ±0.5 and the tilt about 10 degrees, never more.
        Assert.True(low < -0.49f && high > 0.49f && pitch > 9.9f && pitch <= 10.01f);
        Vector3 end = boat.transform.position;
        int puffs = Object.FindObjectsOfType<Transform>().Count(t => t.name == "Smoke(Clone)");
        Assert.True(end.x == 0 && end.z > 14 && !boat.smokePuff.activeSelf);
        // About two puffs per unit sailed: at z = 15.2 the bounds are 29 and 30.
        Assert.InRange(puffs, (int)(end.z * 2) - 1, (int)(end.z * 2));

        rock.RockHit();
        // The second hit runs with no captain set, and the closing NoExceptions requires it to
        // pass.
        k.captain = null;
        rock.RockHit();
        Run(1);
        // A hit stops the boat and sets the material's _NormalIntensity to 1.
        Assert.True(boat.moveSpeed == 0 && boat.GetComponent<MeshRenderer>().material.GetFloat("_NormalIntensity") == 1);
        rock.EndRock();
        // About 2 s after EndRock the boat is back at speed 3.
        Run(2.1f);
        Assert.Equal(3f, boat.moveSpeed);
        // A second boat yawed 90° must move along +x, so sailing follows the boat's heading.
        MakeBoat(90);
        boat.SetSpeed(3, 0);
        Run(1);
        Assert.True(boat.transform.position.x > 2);
        NoExceptions();
    }
}
