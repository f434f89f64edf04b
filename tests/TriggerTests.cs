/*
 * Checks crossing planes and the menu unloader. Plane builds a Trigger with fresh forward and
 * backward events that append "name forward" or "name backward" to the shared fired list. Walk
 * teleports an object through x/z pairs with one frame per step, so the triggers see every
 * position in turn.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Xunit;

public class TriggerTests : EngineTest
{
    readonly ReferenceKeeper keeper;
    readonly List<string> fired = new List<string>();

    public TriggerTests() => keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();

    GameObject Plane(string name, GameObject target, bool twoSide = true, bool oneShot = false)
    {
        GameObject go = Make(name);
        // The events are new objects, so each plane's listeners log only that plane's crossings.
        Trigger t = go.AddComponent<Trigger>();
        (t.refKeeper, t.target, t.twoSide, t.oneShot, t.triggerForward, t.triggerBackward) = (keeper, target, twoSide, oneShot, new UnityEvent(), new UnityEvent());
        t.triggerForward.AddListener(() => fired.Add(name + " forward"));
        t.triggerBackward.AddListener(() => fired.Add(name + " backward"));
        go.SetActive(true);
        return go;
    }

    static void Walk(GameObject walker, params float[] xz)
    {
        for (int i = 0; i < xz.Length; i += 2)
        {
            walker.transform.position = new Vector3(xz[i], 0f, xz[i + 1]);
            Host.Frame();
        }
    }

    [Fact]
    public void CrossingsFireForwardAndBackwardInTurnOneSidedRepeatsOneShotEndsFarOnesAreIgnored()
    {
        GameObject guy = Demo.Sheet("Guy", Vector3.back * 3f, 1.5f), ball = Make("Ball", Vector3.forward * 2f);
        guy.AddComponent<Character>().refKeeper = keeper;
        Activate(guy, ball);
        Plane("Gate", null);
        // The walk crosses z = 0 back and forth, and the log must alternate forward, backward,
        // forward.
        Walk(guy, 0, 0, 0, 1, 0, 0, 0, 1, 0, -1, 0, 0, 0, -1, 0, 1);
        Assert.Equal(new[] { "Gate forward", "Gate backward", "Gate forward" }, fired);

        fired.Clear();
        // Single fires only forward, and Once fires a single time and then removes its Trigger;
        // the final moves at x = 20 are too far off and fire nothing.
        Plane("Single", ball, twoSide: false);
        GameObject once = Plane("Once", ball, oneShot: true);
        Walk(ball, 0, 2, 0, -2, 0, 2, 0, -2, 0, 2, 20, -2, 20, 2);
        Assert.Equal(new[] { "Once backward", "Single forward", "Single forward" }, fired);
        Assert.Null(once.GetComponent<Trigger>());
        NoExceptions();
    }

    [Fact]
    public void EnteringTheTriggerUnloadsTheMenuOnce()
    {
        Demo.Register(keeper);
        SceneManager.LoadScene("GLOBAL_Demo");
        Host.Frame();
        GameObject zone = Make("Unload Menu", Vector3.right * 20f), walker = Make("Walker", Vector3.right * 15f);
        zone.AddComponent<BoxCollider>().isTrigger = true;
        zone.AddComponent<UnloadMenu>();
        walker.AddComponent<BoxCollider>();
        // Gravity is off so the walker keeps the positions Walk sets.
        walker.AddComponent<Rigidbody>().useGravity = false;
        Activate(zone, walker);
        // Entering the zone unloads Menu and destroys the zone itself, so a reloaded Menu stays
        // when the walker enters the same spot again.
        Walk(walker, 15, 0, 20, 0);
        Assert.DoesNotContain("Menu", SceneManager.loadedScenes);
        Assert.True(zone == null && Object.FindObjectOfType<TitleMenu>() == null);
        SceneManager.LoadScene("Menu", LoadSceneMode.Additive);
        Walk(walker, 15, 0, 20, 0);
        Assert.Contains("Menu", SceneManager.loadedScenes);
        NoExceptions();
    }
}
