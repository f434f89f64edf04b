/*
 * Tests of the ending cutscene, the credits logos and the village intro, each starting from the
 * GLOBAL_Demo scene loaded in the constructor. Fill writes private fields by name. Animal builds
 * an AnimalController on a two-waypoint route whose last point blocks. The long test plays
 * EndCustcene and records the first time each milestone holds, then checks the gap between each
 * milestone and the one before. The other test checks which logo survives for an Exhibition build
 * and what the village intro switches on.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using Xunit;

public class EndingTests : EngineTest
{
    readonly ReferenceKeeper keeper;

    public EndingTests()
    {
        keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();
        // The keeper is registered before the scene load, and one frame runs so the loaded scene
        // has started before any test body.
        Demo.Register(keeper);
        SceneManager.LoadScene("GLOBAL_Demo");
        Host.Frame();
    }

    /// <summary>
    /// Pairs are written in order through Set, so a later pair for the same field wins.
    /// </summary>
    static void Fill(object target, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields) Set(target, field, value);
    }

    AnimalController Animal(float from, float to)
    {
        GameObject route = Make("Route"), go = Demo.Sheet("Animal", Vector3.right * from, 0.5f);
        Make("Start", Vector3.right * from, route.transform).AddComponent<NPCWaypoint>();
        // Only the end waypoint blocks. Each point is activated by hand before the route itself is
        // activated.
        Make("End", Vector3.right * to, route.transform).AddComponent<NPCWaypoint>().blockObject = true;
        go.GetComponent<Paper>().states.AddRange(new[] { Demo.Blank("Walk", 2), Demo.Blank("Friends", 2) });
        AnimalController animal = go.AddComponent<AnimalController>();
        // At speed 3, the cat's route from x 11 to 13 takes about 0.67 s.
        Fill(animal, ("_refKeeper", keeper), ("_animalWaypoints", route.transform), ("_speed", 3f));
        foreach (Transform point in route.transform) point.gameObject.SetActive(true);
        Activate(route, go);
        return animal;
    }

    [Fact]
    public void HelpedAnimalsGatherTheCatBefriendsTheDogTheHeroWavesAndTheGameStartsOver()
    {
        GameObject ground = Make("Ground", Vector3.down * 0.5f), vcam = Make("Gameplay Cam"), end = Make("End"), pond = Make("Pond"), menuCam = Make("Menu Cam");
        // The hero starts at x 10 and the dog at x 9. The hero's target is x 12, and the dog's
        // target is x 13.
        GameObject guy = Demo.Sheet("Guy", Vector3.right * 10f, 1.5f), dog = Demo.Sheet("Dog", Vector3.right * 9f, 1f), guyTarget = Make("Guy Target", Vector3.right * 12f);
        ground.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
        vcam.AddComponent<CinemachineTrackedDolly>().m_Path = vcam.AddComponent<CinemachinePath>();
        guy.GetComponent<Paper>().states.Add(Demo.Blank("Wave_Transition", 2, false));
        guy.AddComponent<Rigidbody>();
        Character hero = guy.AddComponent<Character>();
        (hero.refKeeper, hero.speed) = (keeper, 4f);
        dog.GetComponent<Paper>().states.AddRange(new[] { Demo.Blank("Walk", 2), Demo.Blank("Idle_Standing", 2) });
        dog.AddComponent<CapsuleCollider>().center = Vector3.up;
        dog.AddComponent<Rigidbody>();
        dog.AddComponent<DogAI>().refKeeper = keeper;
        PlayableDirector director = menuCam.AddComponent<PlayableDirector>();
        // An empty TimelineAsset is enough to let the test watch the director's play state.
        director.playableAsset = ScriptableObject.CreateInstance<TimelineAsset>();
        CinemachineVirtualCamera toMenu = menuCam.AddComponent<CinemachineVirtualCamera>();
        Fish fish = Make("Fish", default, pond.transform).AddComponent<Fish>();
        AnimalController[] rabbits = { Animal(15f, 20f), Animal(15.5f, 20f) }, squirrels = { Animal(16f, 22f) };
        AnimalController cat = Animal(11f, 13f);
        EndCustcene ending = end.AddComponent<EndCustcene>();
        Fill(ending, ("_refKeeper", keeper), ("_guyTargetPos", guyTarget.transform), ("_doggoTargetPos", Make("Doggo Target", Vector3.right * 13f).transform),
            ("_cat", cat), ("_rabbits", rabbits), ("_squirrels", squirrels), ("_fish", fish), ("_toMenuCam", toMenu), ("_debugFish", true));
        Activate(ground, vcam, guy, dog, fish.gameObject, pond, menuCam, end);
        keeper.SwitchCamera(vcam.AddComponent<CinemachineVirtualCamera>());
        keeper.ShowTheDoggo();
        // Rabbits and cat are marked helped, squirrels are not. After one frame the animals, the
        // cat and the pond are all hidden.
        keeper.RabbitsHelped = keeper.CatHelped = true;
        Host.Frame();
        Assert.False(rabbits[0].gameObject.activeSelf || cat.gameObject.activeSelf || pond.activeSelf);

        ending.PlayCutscene();
        // Playing the cutscene shows only the helped animals and the pond; the squirrel stays
        // hidden.
        Assert.True(rabbits[1].gameObject.activeSelf && cat.gameObject.activeSelf && pond.activeSelf && !squirrels[0].gameObject.activeSelf);
        Paper catPaper = cat.GetComponent<Paper>();
        var first = new Dictionary<string, float> { ["start"] = Time.time };
        // TryAdd keeps only the first time each condition held, even if it keeps holding on later
        // frames.
        void Mark(string what, bool now) { if (now) first.TryAdd(what, Time.time); }
        // The loop ends when the hero is destroyed, or after 20 s of game time.
        while (hero && Time.time < 20f)
        {
            Host.Frame();
            Mark("music", Posted("Play_Music_End"));
            Mark("rabbit 1", rabbits[0].transform.position.x > 15f && keeper.currentFocus == guyTarget);
            Mark("rabbit 2", rabbits[1].transform.position.x > 15.5f);
            Mark("fish", fish.transform.position.y > 0f);
            Mark("friends", Posted("Play_Cat_Pourring") && catPaper.GetStateId() == catPaper.GetId("Friends") && !keeper.DogFollowing);
            Mark("wave", hero.paper.GetStateId() == hero.paper.GetId("Wave_Transition") && toMenu.Priority == 25);
            Mark("timeline", director.state == PlayState.Playing);
            Mark("bars off", !keeper.cutsceneBars.GetBool("Show") && Posted("Stop_Cat_Pourring"));
        }
        // This is read after the loop, once the scene has been reloaded and the hero is gone.
        Mark("reload", SceneManager.loadedScenes[0] == "GLOBAL_Demo");

        // Each step comes this long after the one before (the cat walks 2 units at 3 a second).
        float[] gaps = { 1f, 0f, 0.2f, 0.2f, 0.6f, 0.5f, 2f, 10f, 1f };
        string[] order = { "start", "music", "rabbit 1", "rabbit 2", "fish", "friends", "wave", "timeline", "bars off", "reload" };
        // Each milestone must fall between gap - 0.02 and gap + 0.1 after the previous one. For
        // example, friends must come 0.58 to 0.7 s after fish. A failure message names the step
        // and the measured gap.
        for (int i = 0; i < gaps.Length; i++)
        {
            float gap = first[order[i + 1]] - first[order[i]];
            Assert.True(gap > gaps[i] - 0.02f && gap < gaps[i] + 0.1f, order[i + 1] + " after " + gap);
        }
        NoExceptions();
    }

    [Fact]
    public void CreditsShowOnlyTheBuildsLogoAndVillageIntroArmsItsDialogs()
    {
        keeper.buildVersion = BuildVersion.Exhibition;
        GameObject[] two = { Make("Logo"), Make("Exhibition Logo") }, one = { Make("Only Logo") };
        foreach (GameObject[] logos in new[] { two, one })
        {
            // Both logo sets are activated up front. Each manager is activated only after its
            // fields are filled.
            Activate(logos);
            CreditsLogoManager manager = Make("Credits").AddComponent<CreditsLogoManager>();
            Fill(manager, ("_refKeeper", keeper), ("_logos", logos));
            manager.gameObject.SetActive(true);
        }
        // For the Exhibition build, only the second of the two logos stays on, and the single logo
        // is hidden.
        Assert.Equal((false, true, false), (two[0].activeSelf, two[1].activeSelf, one[0].activeSelf));

        keeper.ToggleCutsceneBars(true);
        VillageIntroCutscene village = Make("Village Intro").AddComponent<VillageIntroCutscene>();
        BoxCollider warning = Make("Warning").AddComponent<BoxCollider>(), welcome = Make("Welcome").AddComponent<BoxCollider>();
        warning.enabled = welcome.enabled = false;
        Fill(village, ("_refKeeper", keeper), ("_dogSignFocus", Make("Dog Sign", new Vector3(0f, 1f, 5f))), ("_dialogTriggerWarning", warning), ("_dialogTriggerWelcome", welcome));
        village.gameObject.SetActive(true);
        // Within 0.05 s the intro has hidden the bars, enabled both dialog triggers and set the
        // depth of field focus to 15.
        Run(0.05f);
        Assert.True(!keeper.cutsceneBars.GetBool("Show") && warning.enabled && welcome.enabled);
        Assert.Equal(15f, keeper.profile.depthOfField.settings.focusDistance, 3);
        NoExceptions();
    }
}
