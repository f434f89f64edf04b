/*
 * Tests of screen-stroke cutting around CameraCut, run in the engine test harness. The constructor
 * builds a camera that carries CameraCut, its line and cursor images, and a shared
 * ReferenceKeeper, so every test starts from that rig. The static helpers place unit sheets at
 * depth 5 and convert world units to screen pixels for strokes. They also find the pieces that
 * share a sheet's name, so a count of one means the sheet is whole and two means one cut. The
 * tests cover stroke feedback and cut events, what may or may not be cut, Wiimote pointing,
 * trigger zones and the helper components that act on cut pieces.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WiimoteApi;
using Xunit;
using Object = UnityEngine.Object;

public class CuttingTests : EngineTest
{
    /// <summary>
    /// Handed to CameraCut and to the AddForce and TriggerPercent helpers, so tests can read what
    /// they record, such as keeper.cutObject and keeper.rightObject.
    /// </summary>
    readonly ReferenceKeeper keeper;
    readonly CameraCut cut;

    public CuttingTests()
    {
        // Every reference CameraCut needs is assigned before Activate(cam), so they are already in
        // place when the camera comes alive.
        keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();
        GameObject cam = Make("Camera");
        cam.AddComponent<Camera>();
        cut = cam.AddComponent<CameraCut>();
        cut.refKeeper = keeper;
        cut.cutImg = Make("Cut").AddComponent<Image>();
        cut.mouse = Make("Mouse").AddComponent<Image>();
        Activate(cam);
    }

    // A 1x1 sheet from (x-0.5, y) to (x+0.5, y+1); at depth 5 the camera shows 187 px a unit.
    static GameObject Sheet(string name, float x, float y, float z = 5f) => Demo.Sheet(name, new Vector3(x, y, z), 1f);

    /// <summary>
    /// Pixel offsets are taken from the point (960, 540) at 187.06 px per unit, so At(0.2, 1.2)
    /// gives (997.41, 764.47).
    /// </summary>
    static Vector2 At(float x, float y) => new Vector2(960f + x * 187.06f, 540f + y * 187.06f);

    /// <summary>
    /// The default span runs from y 1.2 down to -1.2, crossing both a sheet at y 0 (covering 0 to
    /// 1) and one at y -1 (covering -1 to 0).
    /// </summary>
    static void Cut(float x, float from = 1.2f, float to = -1.2f) => Demo.Stroke(At(x, from), At(x, to));

    /// <summary>
    /// A sheet's pieces keep its name, which is why counting Cutables by name tracks how many times
    /// it was split.
    /// </summary>
    static Cutable[] Pieces(string name) => Array.FindAll(Object.FindObjectsOfType<Cutable>(), c => c.name == name);

    static int Count(string name) => Pieces(name).Length;

    /// <summary>
    /// The piece carrying FeatherFall is the one that comes loose. If no piece has it, Array.Find
    /// returns null and .transform throws, so call this only after a cut.
    /// </summary>
    static Transform Loose(string name) => Array.Find(Pieces(name), c => c.GetComponent<FeatherFall>()).transform;

    /// <summary>
    /// Each CutEvent gets a fresh UnityEvent with the counter attached. It is returned so the
    /// caller can change oneShot or timeBeforeEvent.
    /// </summary>
    static CutEvent Counting(GameObject sheet, UnityAction count)
    {
        CutEvent cutEvent = sheet.AddComponent<CutEvent>();
        (cutEvent.OnCut = new UnityEvent()).AddListener(count);
        return cutEvent;
    }

    [Fact]
    public void AStrokeDrawsALineWithSoundStepsAndItsReleaseCutsEachStruckSheetOnce()
    {
        // A stacks above B in one column, so a single vertical stroke at x 0.2 crosses both.
        GameObject a = Sheet("A", 0f, 0f), b = Sheet("B", 0f, -1f);
        int handled = 0, fired = 0, once = 0;
        // A gets three listeners of different kinds: the Cutable C# event, a repeating CutEvent
        // and a CutEventOneShot. B's delayed one-shot adds 10, so its firing can be told apart in
        // the same counter.
        a.GetComponent<Cutable>().OnCut += () => handled++;
        Counting(a, () => fired++).oneShot = false;
        (a.AddComponent<CutEventOneShot>().OnCut = new UnityEvent()).AddListener(() => once++);
        var late = b.AddComponent<CutEventOneShot>();
        (late.OnCut = new UnityEvent()).AddListener(() => once += 10);
        late.timeBeforeEvent = 0.3f;
        Activate(a, b);

        // These are pixel drops below the stroke's start, one per frame. Each slot is overwritten
        // with the Cut_Distance RTPC read after that frame, so one Assert checks every reading.
        float[] steps = { 0f, 320f, 320f, 100f, 420f };
        Input.SetMouseButton(0, true);
        for (int i = 0; i < steps.Length; i++)
        {
            Input.mousePosition = At(0.2f, 1.2f) - new Vector2(0f, steps[i]);
            Host.Frame();
            steps[i] = AkSoundEngine.RTPCs["Cut_Distance"];
        }
        Assert.Equal(new[] { 0f, 10f, 20f, 10f, 20f }, steps);
        // The five held frames gave five Play_Start_Cut posts. The line image is 420 px long, the
        // full drag, and turned 180 degrees.
        Assert.Equal((5, 420f, 180f), (PostedCount("Play_Start_Cut"), cut.cutImg.rectTransform.sizeDelta.y, Mathf.Round(cut.cutImg.rectTransform.eulerAngles.z)));
        Input.SetMouseButton(0, false);
        // The cut happens on the frame the button is released.
        Host.Frame();

        // Each sheet split once, and each of A's three listeners ran once. B's delayed one-shot
        // has not fired yet, so once is still 1.
        Assert.Equal((true, 2, 2, 1, 1, 1), (Posted("Play_End_Cut"), Count("A"), Count("B"), handled, fired, once));
        // The one-shot component is gone from A after firing, and keeper.cutObject ends on B.
        Assert.True(!a.GetComponent<CutEventOneShot>() && keeper.cutObject == b);
        Transform loose = Loose("A");
        float y = loose.position.y;
        // After 0.3 s the loose piece of A is higher than it was at the cut.
        Run(0.3f);
        Assert.True(loose.position.y > y);
        Run(2f);
        // A second stroke after 2 s: the Cutable event and the repeating CutEvent each count
        // again. once is 11, meaning B's delayed one-shot added its 10 and then removed itself.
        Cut(-0.2f);
        Assert.Equal((2, 2, 11, false), (handled, fired, once, late));
        NoExceptions();
    }

    [Fact]
    public void OnlyLongStrokesCutAndATitleGoesFirstPastSkippedLayersAndUncuttables()
    {
        // Title, Other and Locked fill one column from y 1 down to y -2. Title gets a disabled
        // TitleMenu, and Locked is marked uncuttable.
        GameObject title = Sheet("Title", 0f, 0f), other = Sheet("Other", 0f, -1f), locked = Sheet("Locked", 0f, -2f);
        title.AddComponent<TitleMenu>().enabled = false;
        locked.GetComponent<Cutable>().canBeCut = false;
        int fired = 0, skipped = 0;
        Counting(locked, () => skipped++);
        Counting(other, () => fired++).timeBeforeEvent = 0.5f;
        Activate(title, other, locked);
        // Veil sits at depth 3, in front of Title, on layer 11.
        GameObject veil = Sheet("Veil", 0f, 0f, 3f);
        veil.layer = 11;
        Activate(veil);
        Host.Frame();
        // While cutting is switched off, a stroke posts no sound and shows neither the line nor
        // the cursor.
        cut.SetCanCut(false);
        Cut(0.2f);
        Assert.False(Posted("Play_Start_Cut") || cut.cutImg.gameObject.activeSelf || cut.mouse.gameObject.activeSelf);
        cut.SetCanCut(true);
        // A drag of 0.1 units (about 19 px) starts the cut sound but ends without a cut, so Title
        // stays whole.
        Demo.Stroke(At(0.2f, 0.6f), At(0.2f, 0.5f));
        Assert.Equal((true, false, 1), (Posted("Play_Start_Cut"), Posted("Play_End_Cut"), Count("Title")));

        // An upward stroke through all three sheets splits only Title. Other, which the stroke
        // also crosses, stays whole.
        Cut(0.2f, -2.2f, 1.2f);
        Assert.Equal((2, 1), (Count("Title"), Count("Other")));
        Run(2f);
        // Once Title is already cut, the next stroke splits Title and Other but never the nearer
        // Veil. fired is still 0 because Other's event waits 0.5 s.
        Cut(0.1f, 1.2f, -2.2f);
        Assert.Equal((3, 2, 1, 0), (Count("Title"), Count("Other"), Count("Veil"), fired));
        Run(2f);
        // After two cuts of Other and a wait, fired has reached exactly 1. The locked sheet's
        // event never ran.
        Cut(-0.1f, 0.2f);
        Run(1f);
        Assert.Equal((3, 1, 0), (Count("Other"), fired, skipped));
        NoExceptions();
    }

    [Fact]
    public void ARemotePointsAndCutsWithBAndItsNunchuckHasADeadZone()
    {
        // Both Wiimote paths must be switched on before the remote is added.
        cut.wiimoteControl = cut.nunchukControl = true;
        Wiimote remote = new Wiimote { current_ext = ExtensionController.NUNCHUCK };
        WiimoteManager.Wiimotes.Add(remote);
        // A stick reading of 140 across, just off centre at 128, gives no nunchuck input.
        remote.Nunchuck.stick = new[] { 140, 128 };
        Host.Frame();
        // The pointer is lost (-1) and the cursor stays where it starts, mid-screen.
        Assert.True(cut.nunchuck == Vector2.zero && cut.mouse.rectTransform.position == new Vector3(960f, 540f));
        // Full deflection to 255 gives exactly Vector2.right.
        remote.Nunchuck.stick = new[] { 255, 128 };
        Host.Frame();
        Assert.Equal(Vector2.right, cut.nunchuck);

        Activate(Sheet("Sheet", 0f, 0f));
        remote.Button.b = true;
        // With B held, the IR point walks down through the sheet in 0.3-unit steps, given as
        // fractions of the screen size.
        for (float y = 1.2f; y > -0.3f; y -= 0.3f)
        {
            remote.Ir.pointing = new[] { At(0.2f, y).x / Screen.width, At(0.2f, y).y / Screen.height };
            Host.Frame();
        }
        // Releasing B ends the stroke and cuts, the way releasing the mouse button does.
        remote.Button.b = false;
        Host.Frame();
        Assert.Equal(2, Count("Sheet"));
        NoExceptions();
    }

    [Fact]
    public void ZonesAndCutHelpersActOnSheetsAndTheirPieces()
    {
        // The zone sits at depth 20, away from the walker's start at the origin.
        GameObject zone = Make("Zone", new Vector3(0f, 0f, 20f)), walker = Make("Walker");
        zone.AddComponent<BoxCollider>().isTrigger = true;
        CutableActivation activation = zone.AddComponent<CutableActivation>();
        Cutable gateCut = Make("Gate").AddComponent<Cutable>();
        // _cutableObjects is private, so it is set by name through Set.
        Set(activation, "_cutableObjects", new[] { gateCut });
        walker.AddComponent<BoxCollider>();
        // The walker gets a kinematic Rigidbody so that physics reports its overlaps with the
        // trigger.
        walker.AddComponent<Rigidbody>().isKinematic = true;
        Activate(zone, walker);
        Assert.False(gateCut.canBeCut);
        walker.transform.position = zone.transform.position;
        Run(0.05f);
        Assert.True(gateCut.canBeCut);
        walker.transform.position = Vector3.zero;
        Run(0.05f);
        Assert.False(gateCut.canBeCut);

        // Pushed hangs at x 3 and Shrink at x -3. Wind's 4×6×4 trigger box is centred on Shrink.
        GameObject pushed = Sheet("Pushed", 3f, -1f), shrink = Sheet("Shrink", -3f, -1f), wind = Make("Wind", new Vector3(-3f, -1f, 5f));
        AddForce push = pushed.AddComponent<AddForce>();
        push.refKeeper = keeper;
        push.force = new Vector3(0f, 0f, 4f);
        // Turned so its y·z area, which TriggerPercent measures, shrinks with each cut.
        shrink.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
        TriggerPercent percent = shrink.AddComponent<TriggerPercent>();
        percent.refKeeper = keeper;
        // The listener fires only once the measured area has dropped to the 30 % threshold.
        percent.percent = 30f;
        GameObject left = null;
        (percent.events = new TriggerEvent()).AddListener(piece => left = piece);
        wind.layer = 2;
        BoxCollider air = wind.AddComponent<BoxCollider>();
        air.size = new Vector3(4f, 6f, 4f);
        air.isTrigger = true;
        wind.AddComponent<Wind>().direction = Vector3.right * 5f;
        Activate(pushed, shrink, wind);

        // Cut(x, 0.2) strokes from y 0.2 down to -1.2, through a sheet spanning -1 to 0.
        Cut(3.2f, 0.2f);
        Host.Frame();
        // Both of Pushed's pieces carry a ConstantForce equal to push.force, and neither has
        // FeatherFall.
        Assert.Equal(2, Array.FindAll(Pieces("Pushed"), p => p.GetComponent<ConstantForce>().force == push.force && !p.GetComponent<FeatherFall>()).Length);
        Cut(-2.95f, 0.2f);
        // A first cut leaves Shrink above the threshold, so nothing is reported yet.
        Assert.Null(left);
        Transform loose = Loose("Shrink");
        float x = loose.position.x;
        Run(0.3f);
        // Inside the wind, the loose piece moves more than one unit toward +x within 0.3 s.
        Assert.True(loose.position.x > x + 1f);
        Run(2f);
        Cut(-3.08f, 0.2f);
        // The second cut brings the area under 30 %, and the event passes keeper.rightObject.
        Assert.Same(keeper.rightObject, left);
        NoExceptions();
    }
}
