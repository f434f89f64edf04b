/*
 * Tests of DogAI following and reacting around the hero in a small built level. Level lays down
 * ground, a dolly camera on a one-unit path along +x, the hero Character at x 0 and the dog at x
 * -2, switches to that camera and runs 0.1 s. Every test except the snarl test needs that setup
 * first. Body gives each actor a Paper with named blank states, physics and its component, wired
 * to the shared keeper by field name. Anim reads the name of the current state, so the assertions
 * compare state names.
 */
using Cinemachine;
using UnityEngine;
using Xunit;

public class DogTests : EngineTest
{
    /// <summary>
    /// xUnit builds a new test class for each test, so every test gets its own keeper.
    /// </summary>
    ReferenceKeeper keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();
    CinemachineVirtualCamera cam;
    Character guy;
    DogAI dog;

    void Level()
    {
        Demo.BuildGlobal(keeper);
        GameObject ground = Make("Ground", new Vector3(0f, -0.5f, 0f));
        ground.AddComponent<BoxCollider>().size = new Vector3(200f, 1f, 20f);
        cam = Make("Cam").AddComponent<CinemachineVirtualCamera>();
        CinemachinePath path = Make("Path").AddComponent<CinemachinePath>();
        // Two waypoints one unit apart along +x give the dolly a path running along the x axis.
        path.m_Waypoints = new[] { new CinemachinePath.Waypoint(), new CinemachinePath.Waypoint { position = Vector3.right } };
        cam.gameObject.AddComponent<CinemachineTrackedDolly>().m_Path = path;
        guy = Body<Character>("Paper Guy", 0f, "Idle", "Run");
        guy.speed = 3f;
        dog = Body<DogAI>("Doggo", -2f, "Idle_Standing", "Idle_Sit", "Walk");
        Activate(ground, cam.gameObject, path.gameObject, guy.gameObject, dog.gameObject);
        keeper.SwitchCamera(cam);
        Run(0.1f);
    }

    /// <summary>
    /// States are added in the order given, and GetStateId indexes this list, which Anim depends
    /// on.
    /// </summary>
    T Body<T>(string name, float x, params string[] states) where T : MonoBehaviour
    {
        GameObject go = Make(name, new Vector3(x, 1f, 0f));
        Paper paper = go.AddComponent<Paper>();
        foreach (string s in states) paper.states.Add(Demo.Blank(s, 4));
        go.AddComponent<Rigidbody>();
        go.AddComponent<CapsuleCollider>();
        T t = go.AddComponent<T>();
        Set(t, "refKeeper", keeper);
        return t;
    }

    static string Anim(Component c) => c.GetComponent<Paper>().states[c.GetComponent<Paper>().GetStateId()].name;

    static float X(Component c) => c.transform.position.x;

    /// <summary>
    /// A trigger box one unit up at x, for zones the actors walk into.
    /// </summary>
    T Trigger<T>(string name, float x) where T : MonoBehaviour
    {
        GameObject go = Make(name, new Vector3(x, 1f, 0f));
        go.AddComponent<BoxCollider>().isTrigger = true;
        return go.AddComponent<T>();
    }

    [Fact]
    public void PuzzleEndBringsTheDogBackAndItFollowsTheHero()
    {
        Level();
        // The dog starts hidden and the puzzle camera is live, which is what EndDogPuzzle undoes.
        dog.Deactivate();
        CinemachineVirtualCamera puzzleCam = Make("Puzzle Cam").AddComponent<CinemachineVirtualCamera>();
        keeper.SwitchCamera(puzzleCam);
        guy.ChangeBehavior(Character.BehaviorType.SCARED);
        GameObject gentle = Make("Doggo Gentil"), end = Make("End Dog Puzzle");
        EndDogPuzzle puzzle = end.AddComponent<EndDogPuzzle>();
        Set(puzzle, "refKeeper", keeper);
        Set(puzzle, "cam", cam);
        Set(puzzle, "_doggoGentil", gentle);
        Activate(puzzleCam.gameObject, gentle, end);
        Run(0.5f);
        // Within half a second the dog follows and is visible again, and both puzzle objects are
        // destroyed, so they compare equal to null.
        Assert.True(keeper.DogFollowing && dog.GetComponent<MeshRenderer>().enabled && gentle == null && end == null);
        Assert.True(keeper.camGameplay == cam && PostedCount("Play_Dog_Panting") == 1);

        // The hero is held to the right for 1.5 s. The dog walks facing +z and stops panting while
        // it moves.
        Input.SetAxis("Horizontal", 1f);
        Run(1.5f);
        Input.SetAxis("Horizontal", 0f);
        Assert.True(Anim(guy) == "Run" && Anim(dog) == "Walk" && Posted("Stop_Dog_Panting"));
        Assert.True(dog.transform.forward == Vector3.forward);
        Run(1f);
        // One second after the hero stops, the dog has settled 2.5 to 3 units behind him, idle and
        // panting again. Two seconds later it sits.
        Assert.InRange(X(guy) - X(dog), 2.5f, 3f);
        Assert.True(Anim(dog) == "Idle_Standing" && PostedCount("Play_Dog_Panting") == 2);
        Run(2f);
        Assert.Equal("Idle_Sit", Anim(dog));
        NoExceptions();
    }

    [Fact]
    public void DogReachesTargetsAndWaypoints()
    {
        Level();
        // The target is 6 units from the dog's start, and the dog reaches it within 1.5 s.
        keeper.DoggoGoto(Make("Target", new Vector3(4f, 1f, 0f)).transform);
        Run(1.5f);
        Assert.True(dog.GotoReachead);
        Transform route = Make("Route").transform;
        // The waypoints are children of Route and are visited in order, leftward to x -3, so
        // mid-route the dog faces back.
        Make("W1", new Vector3(-1f, 1f, 0f), route);
        Make("W2", new Vector3(-3f, 1f, 0f), route);
        dog.GotoWaypoints(route);
        Run(1f);
        Assert.True(!dog.GotoReachead && dog.transform.forward == Vector3.back);
        Run(0.5f);
        Assert.True(dog.GotoReachead);
        // The dog ends within 0.05 of the last waypoint's x.
        Assert.Equal(-3f, X(dog), 1);
        NoExceptions();
    }

    [Fact]
    public void DogInTheGardenBefriendsTheCatAndGarciaBlockerHoldsItUntilReleased()
    {
        Level();
        keeper.ShowTheDoggo();
        GameObject go = Make("Cat");
        go.AddComponent<Paper>().states.AddRange(new[] { Demo.Blank("Idle", 1), Demo.Blank("Friends", 4) });
        CatFriend cat = go.AddComponent<CatFriend>();
        Set(cat, "_refKeeper", keeper);
        // The garden trigger is at x 1 and the blocker at x 4, flagged as the Garcia blocker
        // through its field.
        DogGardenCheck garden = Trigger<DogGardenCheck>("Garden", 1f);
        Set(garden, "cat", cat);
        DogBlocker blocker = Trigger<DogBlocker>("Blocker", 4f);
        Set(blocker, "IsGarciaBlocker", true);
        Activate(go, garden.gameObject, blocker.gameObject);
        Input.SetAxis("Horizontal", 1f);
        Run(5f);
        Assert.True(keeper.CatHelped && Posted("Play_Cat_Pourring") && Anim(cat) == "Friends");
        // The blocker holds the dog short of x 4 and stops it following, though the cat has
        // already been befriended.
        Assert.True(dog.blocked && !keeper.DogFollowing && X(dog) > 2.5f && X(dog) < 4f);
        blocker.ReleaseDog(true);
        // Once released, the dog follows the running hero past x 15, the blocker is destroyed, and
        // the cat stops pouring and returns to Idle.
        Run(7f);
        Assert.True(keeper.DogFollowing && X(dog) > 15f && blocker == null);
        Assert.True(Posted("Stop_Cat_Pourring") && Anim(cat) == "Idle");
        NoExceptions();
    }

    [Fact]
    public void SnarlRepeatsUntilStopped()
    {
        DogSnarlManager snarl = Make("Snarl").AddComponent<DogSnarlManager>();
        Set(snarl, "refKeeper", keeper);
        Activate(snarl.gameObject);
        // Two PlaySnarl calls across 13 s yield three Play_Dog_Snarling posts, and StopSnarl posts
        // the stop event.
        snarl.PlaySnarl();
        Run(4f);
        snarl.PlaySnarl();
        Run(3f);
        snarl.StopSnarl();
        Run(6f);
        Assert.True(PostedCount("Play_Dog_Snarling") == 3 && Posted("Stop_Dog_Snarling"));
        NoExceptions();
    }
}
