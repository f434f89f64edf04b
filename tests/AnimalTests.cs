/*
 * Drives animals along waypoint routes, the toggle and rabbit puzzle that start and end their
 * walks, the bird that hands the view to its own camera, and the fish mini game. Each test checks
 * positions, facing, camera priorities and posted sound events after set spans of Run. Every scene
 * is built in code: Make creates objects, Set writes the components' fields by name, and Activate
 * switches them on. Each test closes with NoExceptions.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

public class AnimalTests : EngineTest
{
    /// <summary>
    /// One keeper per test instance, shared by the animals, the puzzle, the bird and the fish game,
    /// so their flags and cameras can be read back from it.
    /// </summary>
    ReferenceKeeper keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();

    AnimalController Animal(bool auto, bool reverse, params float[] delays)
    {
        // The rabbit starts at (0,0,5), off its route; the first test expects it on the first stop
        // at (10,0,0) once running.
        GameObject route = Make("Route", new Vector3(10f, 0f, 0f)), go = Make("Rabbit", new Vector3(0f, 0f, 5f));
        // Stop i sits at x = 10 + 4i, so three delays give stops at 10, 14 and 18, each 4 units or
        // one second apart at the speed of 4 set below.
        for (int i = 0; i < delays.Length; i++)
            Make("Stop", new Vector3(10f + 4f * i, 0f, 0f), route.transform).AddComponent<NPCWaypoint>().delay = delays[i];
        go.AddComponent<Paper>().states.AddRange(new[] { Demo.Blank("Idle", 1), Demo.Blank("Walk", 4) });
        AnimalController animal = go.AddComponent<AnimalController>();
        Set(animal, "_refKeeper", keeper);
        Set(animal, "_animalWaypoints", route.transform);
        Set(animal, "_speed", 4f);
        Set(animal, "_fullAuto", auto);
        Set(animal, "_canReverse", reverse);
        // Only route and rabbit are passed to Activate, so each stop is switched on here.
        foreach (Transform stop in route.transform) stop.gameObject.SetActive(true);
        Activate(route, go);
        return animal;
    }

    /// <summary>
    /// Reads the stop back through the controller's own route field, so a test flags the very
    /// waypoint the animal walks.
    /// </summary>
    static NPCWaypoint Stop(AnimalController a, int i) => Get<Transform>(a, "_animalWaypoints").GetChild(i).GetComponent<NPCWaypoint>();

    static float X(Component c) => c.transform.position.x;

    [Fact]
    public void AnimalWalksItsRouteBackAndForth()
    {
        // Timeline at speed 4: held at 10 until 1 s, at 14 by 2 s, leaves at 2.5 s, at 18 by 3.5
        // s, leaves at 4 s heading back. So x is about 12 at 1.5 s, 18 at 3.9 s and 16 at 4.5 s,
        // each within the ranges asserted below.
        AnimalController rabbit = Animal(true, true, 1f, 0.5f, 0.5f);
        // A second animal with a single stop and no delay runs alongside; only the closing
        // NoExceptions checks it.
        Animal(true, true, 0f);
        Run(0.9f);
        Assert.True(rabbit.transform.position == new Vector3(10f, 0f, 0f));
        Run(0.6f);
        Assert.InRange(X(rabbit), 10.5f, 13f);
        // Going out the rabbit must face Vector3.forward; once it turns back it must face
        // Vector3.back.
        Assert.True(rabbit.transform.forward == Vector3.forward && Posted("Play_Animals_Footsteps"));
        Run(2.4f);
        Assert.InRange(X(rabbit), 17.9f, 18f);
        Run(0.6f);
        Assert.InRange(X(rabbit), 14f, 17.5f);
        Assert.True(rabbit.transform.forward == Vector3.back);
        NoExceptions();
    }

    [Fact]
    public void ToggleStartsTheWalkABlockHoldsItGoToGoesOnAndTheEndIsFinal()
    {
        // No auto walk and no reversing; all three stops have zero delay, so any hold comes from
        // the block on stop 1.
        AnimalController cat = Animal(false, false, 0f, 0f, 0f);
        Stop(cat, 1).blockObject = true;
        AnimalsToggle toggle = Make("Toggle").AddComponent<AnimalsToggle>();
        Set(toggle, "_animals", new[] { cat });
        Set(toggle, "_oneShot", true);
        Activate(toggle.gameObject);
        Run(1f);
        // Without auto mode the cat stays on the first stop until the toggle fires.
        Assert.Equal(10f, X(cat));
        toggle.ToggleAnimals(true);
        Run(2f);
        // By now the cat has reached the blocking stop at 14; after this call it must still be
        // there, not back at 10, and the one-shot toggle must be gone.
        cat.AnimalGoTo(0);
        Run(1f);
        Assert.True(toggle == null && X(cat) > 13.9f && X(cat) <= 14f);
        // From the block it must reach the last stop at 18 and stay there through the remaining
        // time.
        cat.AnimalGoToAndDeactivate(1);
        Run(4f);
        Assert.InRange(X(cat), 17.9f, 18f);
        NoExceptions();
    }

    [Fact]
    public void RabbitPuzzleRewardsExactlyAtTheCount()
    {
        AnimalController rabbit = Animal(false, true, 0f, 0f);
        // Two stops, at 10 and 14, the second flagged destroyObject.
        Stop(rabbit, 1).destroyObject = true;
        GameObject heart = Make("Heart Bubble");
        RabbitPuzzle puzzle = Make("Rabbit Puzzle").AddComponent<RabbitPuzzle>();
        Set(puzzle, "_refKeeper", keeper);
        Set(puzzle, "_controller", rabbit);
        Set(puzzle, "_heartBubble", heart);
        Activate(heart, puzzle.gameObject);
        // Two increments must leave the flag unset, the heart hidden and the rabbit on its first
        // stop; the third one pays out.
        puzzle.IncrementRabbitCount();
        puzzle.IncrementRabbitCount();
        Run(1.5f);
        Assert.False(keeper.RabbitsHelped || heart.activeSelf || X(rabbit) != 10f);
        puzzle.IncrementRabbitCount();
        Run(2f);
        // The four units to the flagged stop take one second at speed 4, so 2 s is enough for the
        // rabbit to be switched off.
        Assert.True(keeper.RabbitsHelped && heart.activeSelf && !rabbit.gameObject.activeSelf);
        Assert.True(heart.transform.localRotation == Quaternion.identity);
        NoExceptions();
    }

    [Fact]
    public void BirdPecksTillTheHeroScaresItOnceAndItsCamTakesOver()
    {
        CinemachineVirtualCamera gameplay = Make("Cam").AddComponent<CinemachineVirtualCamera>();
        CinemachineVirtualCamera birdCam = Make("Bird Cam").AddComponent<CinemachineVirtualCamera>();
        birdCam.gameObject.AddComponent<CinemachineTrackedDolly>();
        // The gameplay camera is made current first, so the takeover can be seen dropping it to
        // priority 0.
        keeper.SwitchCamera(gameplay);
        GameObject bird = Make("Birdy", new Vector3(3f, 0f, 0f)), guy = Make("Paper Guy", new Vector3(-3f, 1f, 0f));
        bird.AddComponent<Paper>().states.Add(Demo.Blank("NamNam", 8));
        bird.AddComponent<BoxCollider>().isTrigger = true;
        bird.AddComponent<PlayableDirector>();
        BirdyIntroAnim intro = bird.AddComponent<BirdyIntroAnim>();
        intro.refKeeper = keeper;
        Set(intro, "_birdCam", birdCam);
        Set(bird.AddComponent<BirdSound>(), "_refKeeper", keeper);
        guy.tag = "Player";
        guy.AddComponent<Rigidbody>().useGravity = false;
        guy.AddComponent<CapsuleCollider>();
        Activate(gameplay.gameObject, birdCam.gameObject, bird, guy);
        // In 0.7 s the pecking bird posts two pecks and faces Vector3.back.
        Run(0.7f);
        Assert.True(PostedCount("Play_Bird_Peck") == 2 && bird.transform.forward == Vector3.back);

        // Moving the hero into the bird's trigger scares it: it turns to Vector3.forward, and its
        // camera takes priority 20 and becomes the keeper's dolly.
        guy.transform.position = bird.transform.position;
        Run(0.5f);
        Assert.True(bird.transform.forward == Vector3.forward && birdCam.Priority == 20 && gameplay.Priority == 0);
        Assert.True(keeper.dollyCam == birdCam.GetComponent<CinemachineTrackedDolly>());
        // Handing control back, then leaving and re-entering the trigger, must not start the
        // takeover again, so the gameplay camera stays current.
        keeper.SwitchCamera(gameplay);
        guy.transform.position = Vector3.zero;
        Run(0.2f);
        guy.transform.position = bird.transform.position;
        Run(0.2f);
        Assert.Same(gameplay, keeper.camGameplay);
        NoExceptions();
    }

    [Fact]
    public void HelpedFishJumpsAfterTheDelayAndBobsBack()
    {
        Transform fish = Make("Fish", Vector3.down).transform;
        FishMiniGame mini = Make("Fish Mini Game").AddComponent<FishMiniGame>();
        Set(mini, "_refKeeper", keeper);
        Set(mini, "_fish", fish.gameObject.AddComponent<Fish>());
        // Equal bounds make the delay exactly 4 s.
        Set(mini, "_minDelay", 4f);
        Set(mini, "_maxDelay", 4f);
        Activate(fish.gameObject, mini.gameObject);
        // This call comes before FishHelped is set and the next two after it; the assertions check
        // only their joint effect.
        mini.FishSpawn(3f);
        keeper.FishHelped = true;
        mini.FishSpawn(1f);
        mini.FishSpawn(0f);
        Run(1.1f);
        Assert.InRange(fish.localRotation.eulerAngles.z, 1f, 30f);
        // At 3.9 s the fish is still at its start height; at 4.1 s, past the 4 s delay, it has
        // risen.
        Run(2.8f);
        Assert.Equal(-1f, fish.position.y);
        Run(0.2f);
        Assert.True(fish.position.y > -1f);
        // A spawn stopped straight away must leave the fish back at y = -1 with no rotation after
        // 3.5 s.
        mini.FishSpawn(3f);
        mini.StopFishSpawn();
        Run(3.5f);
        Assert.True(fish.position.y == -1f && fish.localRotation == Quaternion.identity);
        NoExceptions();
    }
}
