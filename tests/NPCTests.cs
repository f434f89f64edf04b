/*
 * Builds NPC scenes by hand around a hero sheet and checks how talk hints, dialog bubbles, camera
 * priorities and posted sound events respond to the hero's position and to horizontal cuts. The
 * constructor builds the global objects and the hero once per test. Walk teleports the hero and
 * runs a short step so triggers and distance checks can react, and CutAt turns a world height into
 * a screen stroke. Npc, Cond and Captain assemble NPC variants whose fields are filled before
 * activation, and the sound engine's posted records serve as the log of what played.
 */
using Cinemachine;
using UnityEngine;
using Xunit;

public class NPCTests : EngineTest
{
    readonly ReferenceKeeper keeper;
    /// <summary>
    /// Gravity is off on its rigidbody so the hero stays at the height Walk sets.
    /// </summary>
    readonly Character hero;

    public NPCTests()
    {
        keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();
        Demo.BuildGlobal(keeper);
        GameObject h = Demo.Sheet("Hero", new Vector3(20f, -1f, 0f), 1.5f);
        h.AddComponent<Rigidbody>().useGravity = false;
        hero = h.AddComponent<Character>();
        hero.refKeeper = keeper;
        h.SetActive(true);
    }

    /// <summary>
    /// Only x changes; the 0.1 s run gives the scene one step to notice the new position.
    /// </summary>
    void Walk(float x) { hero.transform.position = new Vector3(x, -1f, 0f); Run(0.1f); }

    // A horizontal stroke across x = 0 at world height y; the sheets stand at z = 0.
    static void CutAt(float y)
    {
        // Maps world height to a pixel row: y = 1 gives half the screen height, and y = 1.75 gives
        // 0.5 + 0.75 / 11.547, about 0.565 of it.
        float py = Screen.height * (0.5f + (y - 1f) / 11.547f);
        Demo.Stroke(new Vector2(800f, py), new Vector2(1120f, py));
    }

    // An inactive NPC; its hint spans y 1.5..2, its bubble 2.5..3.5.
    NPC Npc(string id)
    {
        GameObject body = Demo.Sheet("NPC", new Vector3(0f, -1f, 0f), 2f);
        // A two-frame Talk state is added after the default one, so a talking NPC reports state 1
        // and an idle one state 0.
        body.GetComponent<Paper>().states.Add(Demo.Blank("Talk", 2));
        NPC npc = body.AddComponent<NPC>();
        npc.refKeeper = keeper;
        npc.npcID = id;
        // Hint and bubble are children of the body, so their spans follow the body's position.
        npc.talking = Demo.Sheet("Hint", new Vector3(0f, 1.5f, 0f), 0.5f, body.transform);
        npc.dialog = Demo.Sheet("Bubble", new Vector3(0f, 2.5f, 0f), 1f, body.transform);
        npc.cam = Make("Cam").AddComponent<CinemachineVirtualCamera>();
        return npc;
    }

    static Texture Shows(GameObject sheet) => sheet.GetComponent<MeshRenderer>().material.mainTexture;

    static GameObject Box()
    {
        GameObject go = Make("Trigger", new Vector3(3f, 0f, 0f));
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(2f, 4f, 2f);
        return go;
    }

    [Fact]
    public void TheHeroTalksToAnNPCByCuttingItsHintThenItsBubble()
    {
        NPC npc = Npc("Baker");
        // The EN and FR sprites are distinct, so the bubble's texture shows which language entry
        // was picked for the matching id.
        Sprite en = Demo.Blank("EN", 1).frames[0], fr = Demo.Blank("FR", 1).frames[0];
        npc.dialogs = new[] { new DialogTranslate { id = "Baker", EN = en, FR = fr } };
        Activate(npc.gameObject);
        Paper paper = npc.GetComponent<Paper>();
        // At x = 20 the hero is too far away for the hint to show; at x = 2 it is close enough.
        Walk(20f);
        GameObject hint = npc.talking;
        Assert.False(hint.activeSelf);
        Walk(2f);
        Assert.True(hint.activeSelf);

        // A cut at 1.75 passes through the hint, opening a tilted bubble, switching the NPC to
        // Talk, raising its camera to 100 and posting one voice event.
        CutAt(1.75f);
        GameObject bubble = npc.dialog;
        Assert.True(bubble.activeSelf && bubble.transform.localEulerAngles.z != 0f);
        Assert.True(npc.cam.Priority == 100 && paper.GetStateId() == 1);
        Assert.Equal(1, PostedCount("Play_Baker"));
        // One more frame returns the paper to state 0 and shows the English frame on the bubble.
        Host.Frame();
        Assert.True(paper.GetStateId() == 0 && Shows(bubble) == en.texture);

        // A cut at 3 passes through the bubble, closing the dialog, dropping the camera to 0 and
        // posting the stop event.
        CutAt(3f);
        Assert.True(npc.cam.Priority == 0 && Posted("Stop_PNJ"));
        GameObject fresh = npc.talking;
        // The cut hint is replaced by a new object that shows again within 2 s.
        Run(2f);
        Assert.True(fresh != hint && fresh.activeSelf);
        keeper.ToFrench();
        // After switching to French, a cut at 1.9, still inside the hint, opens a new bubble with
        // the French frame and posts the voice event a second time.
        CutAt(1.9f);
        Assert.True(npc.dialog != bubble && Shows(npc.dialog) == fr.texture);
        Assert.Equal(2, PostedCount("Play_Baker"));
        NoExceptions();
    }

    [Fact]
    public void ARequiredDialogOpensOnEnterEndsOnExitAndDesactivateBlocksCuts()
    {
        NPC npc = Npc("No");
        // With isOptionnal false the dialog opens on entry without any cut, and the hint stays
        // hidden.
        npc.isOptionnal = false;
        GameObject trigger = Box();
        trigger.AddComponent<TriggerNPC>().npc = npc;
        // Two TriggerNPC components share the box: the default one acts on entry, and the one with
        // isInTrigger false acts on exit.
        TriggerNPC onExit = trigger.AddComponent<TriggerNPC>();
        onExit.npc = npc;
        onExit.isInTrigger = false;
        Activate(npc.gameObject, trigger);

        Walk(3f);
        GameObject bubble = npc.dialog;
        Assert.True(bubble.activeSelf && !npc.talking.activeSelf && npc.cam.Priority == 100);
        // The bubble shows its own first frame rather than a translated one, and no voice event
        // posts.
        Assert.Equal(bubble.GetComponent<Paper>().states[0].frames[0].texture, Shows(bubble));
        Assert.False(Posted("Play_No"));
        // Leaving the box destroys the bubble, makes the NPC optional and drops the camera; coming
        // back then shows only the hint.
        Walk(10f);
        Assert.True(bubble == null && npc.isOptionnal && npc.cam.Priority == 0);
        Walk(3f);
        Assert.True(npc.dialog == null && npc.talking.activeSelf);

        // With desactivate set, a cut through the hint opens no dialog.
        npc.desactivate = true;
        CutAt(1.75f);
        Assert.True(npc.dialog == null);
        NoExceptions();
    }

    ConditionalNPC Cond(ConditionalNPCs which, GameObject conditional = null, bool autoCheck = false)
    {
        GameObject initial = Make("Initial");
        // The initial NPC gets an active child sheet so the tests can check which object receives
        // the stop event.
        Activate(Make("Sheet", default, initial.transform), initial);
        GameObject go = Make(which.ToString());
        ConditionalNPC c = go.AddComponent<ConditionalNPC>();
        Set(c, "_refKeeper", keeper);
        Set(c, "_watchedNPC", which);
        Set(c, "_initialNPC", initial);
        // A missing conditional object falls back to a fresh one through the Unity object's bool
        // test.
        Set(c, "_conditionalNPC", conditional ? conditional : Make("Conditional"));
        Set(c, "_autoCheck", autoCheck);
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// True when only the requested side is active: the conditional object when conditional is
    /// true, the initial one otherwise.
    /// </summary>
    static bool Shows(ConditionalNPC c, bool conditional)
        => Get<GameObject>(c, "_initialNPC").activeSelf != conditional && Get<GameObject>(c, "_conditionalNPC").activeSelf == conditional;

    [Fact]
    public void ConditionalNPCsSwapByDogAndHelpCuts()
    {
        GameObject dog = Make("Dog");
        dog.AddComponent<DogAI>().refKeeper = keeper;
        dog.SetActive(true);
        ConditionalNPC garcia = Cond(ConditionalNPCs.Garcia, autoCheck: true), jeanne = Cond(ConditionalNPCs.Jeanne, autoCheck: true);
        Run(0.1f);
        Assert.True(Shows(garcia, false) && Shows(jeanne, true));
        // Making the dog follow swaps both auto-checking watchers in opposite directions, with two
        // stop events posted in all.
        keeper.doggo.IsFollowing = true;
        Run(0.1f);
        Assert.True(Shows(garcia, true) && Shows(jeanne, false));
        Assert.Equal(2, PostedCount("Stop_PNJ"));

        ConditionalNPC c = Cond(ConditionalNPCs.Barber);
        GameObject child = Get<GameObject>(c, "_initialNPC").transform.GetChild(0).gameObject;
        // Two increments leave the swap undone and five in all perform it, posting the stop event
        // exactly once on the initial NPC's child sheet.
        for (int i = 0; i < 2; i++) c.IncrementBarberCount();
        Assert.True(Shows(c, false));
        for (int i = 0; i < 3; i++) c.IncrementBarberCount();
        Assert.True(Shows(c, true));
        Assert.Single(AkSoundEngine.Posted.FindAll(p => p.name == "Stop_PNJ" && p.obj == child));

        c = Cond(ConditionalNPCs.CaptainSpeech);
        // Calling UpdateCondition with the watched value swaps at once, without any auto check.
        c.UpdateCondition((int)ConditionalNPCs.CaptainSpeech);
        Assert.True(Shows(c, true));
        NoExceptions();
    }

    [Fact]
    public void TheFishermanFallsSwingsOnceThenTalks()
    {
        NPC npc = Npc("Fisher");
        npc.isOptionnal = false;
        Paper paper = npc.GetComponent<Paper>();
        // A twelve-frame Falling state is inserted at index 1, ahead of Talk.
        paper.states.Insert(1, Demo.Blank("Falling", 12, false));
        BoxCollider box = npc.gameObject.AddComponent<BoxCollider>();
        // The collider starts disabled; once the fall ends the test expects it enabled.
        box.enabled = false;
        Cond(ConditionalNPCs.Fisherman, npc.gameObject).UpdateCondition((int)ConditionalNPCs.Fisherman);

        // At 0.5 s the NPC is still falling and blocked from talking; 0.6 s later the swing sound
        // has posted once and the dialog has opened.
        Run(0.5f);
        Assert.True(paper.GetStateId() == 1 && npc.desactivate);
        Run(0.6f);
        Assert.Equal(1, PostedCount("Play_PPG_Fall_Swing"));
        Assert.True(npc.dialog.activeSelf && Posted("Play_Fisher") && !npc.desactivate && box.enabled);
        NoExceptions();
    }

    CaptainAI Captain(GameObject blocker)
    {
        NPC npc = Npc("Capitaine");
        npc.isOptionnal = false;
        CaptainAI ai = npc.gameObject.AddComponent<CaptainAI>();
        Set(ai, "_refKeeper", keeper);
        Set(ai, "_accessBlocker", blocker);
        // _captain points back at the NPC on the same object, which the test later reads for its
        // dialog and camera.
        ai._captain = npc;
        Activate(npc.gameObject);
        return ai;
    }

    [Fact]
    public void CaptainsRideTheBoatFollowTheRingAndWarnOfWaves()
    {
        GameObject boat = Make("Boat"), blocker = Make("Blocker"), deck = Make("Deck");
        Boat b = boat.AddComponent<Boat>();
        Set(b, "refKeeper", keeper);
        Set(b, "_initToPosition", false);
        b.smokePuff = Make("Puff", default, boat.transform);
        boat.SetActive(true);
        // Both captains share one blocker: one holds the way closed, and the other lets the hero
        // through once the ring is held.
        CaptainAI blocking = Captain(blocker), passing = Captain(blocker);
        GameObject trigger = Box();
        BlockerCheckRing check = trigger.AddComponent<BlockerCheckRing>();
        Set(check, "_refKeeper", keeper);
        Set(check, "accesBlocker", blocker);
        Set(check, "_captainBlocking", blocking.gameObject);
        Set(check, "_captainPassing", passing.gameObject);
        Set(check, "_captainOnDeck", deck);
        Activate(trigger, deck);
        Walk(3f);
        // Entering the ring box parents the blocking captain to the boat and makes it the keeper's
        // captain, while both captains stay hidden as long as the deck object is active.
        Assert.True(blocking.transform.parent == boat.transform && keeper.captain == blocking);
        Assert.True(blocker.activeSelf && !passing.gameObject.activeSelf && !blocking.gameObject.activeSelf);
        // Hiding the deck brings the blocking captain back; giving the hero the ring then shows
        // the passing captain, hides the blocker and hands the keeper's captain over.
        deck.SetActive(false);
        Run(0.1f);
        Assert.True(blocking.gameObject.activeSelf);
        hero.HasRing = true;
        Run(0.1f);
        Assert.True(passing.gameObject.activeSelf && !blocker.activeSelf && keeper.captain == passing);

        NPC npc = passing._captain;
        // The wave warning opens a dialog with its camera raised, and 3.1 s later both are gone.
        passing.AnnounceWave();
        Assert.True(npc.dialog.activeSelf && Posted("Play_Capitaine") && npc.cam.Priority == 100);
        Run(3.1f);
        Assert.True(npc.dialog == null && npc.cam.Priority == 0);
        NoExceptions();
    }
}
