/*
 * Drives the demo menu scene end to end by registering a fresh ReferenceKeeper, loading
 * GLOBAL_Demo, advancing time with Run and feeding mouse strokes through Demo.Stroke. Results are
 * read back from the keeper's shared fields and from the scene objects. The title test then builds
 * a paper-fly cutscene by hand and follows it until its camera and bars reset. The flag test adds
 * a sign whose text must follow the keeper's language each time a flag is cut.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : EngineTest
{
    /// <summary>
    /// A new instance per test object, so no menu state carries from one test into the next.
    /// </summary>
    readonly ReferenceKeeper keeper;

    public MenuTests() => keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();

    /// <summary>
    /// Register runs before LoadScene; every assertion afterwards reads state through this same
    /// keeper instance.
    /// </summary>
    void Launch()
    {
        Demo.Register(keeper);
        SceneManager.LoadScene("GLOBAL_Demo");
    }

    [Fact]
    public void TitleSwaysItsHintComesAfterTheDelayACutStartsTheGameAndTheFallenPieceBlowsAway()
    {
        Launch();
        Run(0.5f);
        GameObject title = Object.FindObjectOfType<TitleMenu>().gameObject;
        Assert.True(keeper.currentFocus == title && keeper.cutToPlay.activeSelf);
        float z = title.transform.eulerAngles.z;
        // Between 0.5 s and 1.9 s the title must turn by 0.5 to 5 degrees, and DeltaAngle keeps a
        // turn across the 0/360 wrap from reading as a huge angle.
        Run(1.4f);
        Assert.InRange(Mathf.DeltaAngle(z, title.transform.eulerAngles.z), 0.5f, 5f);
        // The hint is still off at 1.9 s and on by 2.1 s, which brackets its delay.
        Assert.False(keeper.tuto.GetBool("Mouse"));
        Run(0.2f);
        Assert.True(keeper.tuto.GetBool("Mouse"));

        // Down across the title, right of its centre.
        Demo.Stroke(new Vector2(1007f, 680f), new Vector2(1007f, 400f));
        // 1.1 s after the cut the menu must be fully closed: menu flag, hint, prompt and the title
        // component all off at once.
        Run(1.1f);
        Assert.False(keeper.inMenu || keeper.tuto.GetBool("Mouse") || keeper.cutToPlay.activeSelf || title.GetComponent<TitleMenu>().enabled);
        GameObject fallen = keeper.fallenMenu;
        // The title keeps its larger side, so the new piece is the one that falls.
        Assert.True(fallen != title && fallen.GetComponent<FeatherFall>());

        GameObject fly = Make("Paper Fly");
        PaperFlyCutscene cutscene = fly.AddComponent<PaperFlyCutscene>();
        CinemachineVirtualCamera cam = Make("Fly Cam").AddComponent<CinemachineVirtualCamera>();
        // Private fields are filled by name before Activate, so they are already in place when the
        // components first run.
        Set(cutscene, "refKeeper", keeper);
        Set(cutscene, "_windForce", Vector3.right);
        Set(cutscene, "cutsceneCam", cam);
        Activate(fly, cam.gameObject);
        cutscene.TriggerCutscene();
        // Triggering takes effect at once: bars shown, camera priority raised to 100 and the
        // fallen piece moved to layer 10.
        Assert.Equal((true, 100, 10), (keeper.cutsceneBars.GetBool("Show"), cam.Priority, fallen.layer));
        // With the wind along +x, after 3.1 s the piece has drifted past x = 1 and been switched
        // off.
        Run(3.1f);
        Assert.True(fallen.transform.position.x > 1f && !fallen.activeSelf);
        Run(1f);
        // One more second ends the cutscene, with bars hidden, the fly object off and the priority
        // back to 0.
        Assert.Equal((false, false, 0), (keeper.cutsceneBars.GetBool("Show"), fly.activeSelf, cam.Priority));
        NoExceptions();
    }

    [Fact]
    public void FlagsSlideInAndCuttingTheFrontFlagSwapsTheLanguageBothWays()
    {
        Launch();
        Run(0.5f);
        LangSelector flags = Object.FindObjectOfType<LangSelector>();
        // At 0.5 s the front flag is still above its rest spot and cannot be cut yet; by 1.2 s it
        // sits at zero and the prompt text is black.
        Assert.True(flags.EN.transform.localPosition.y > 0.1f && !flags.EN.GetComponent<Cutable>().canBeCut);
        Run(0.7f);
        Assert.True(keeper.cutToChange.GetComponent<UnityEngine.UI.Text>().color == Color.black && flags.EN.transform.localPosition == Vector3.zero);
        GameObject go = Make("Sign");
        TextMesh sign = go.AddComponent<TextMesh>();
        WritingLangSelector writing = go.AddComponent<WritingLangSelector>();
        Set(writing, "_refKeeper", keeper);
        Set(writing, "_english", "Bakery");
        Set(writing, "_french", "Boulangerie");
        Activate(go);
        Assert.Equal("Bakery", sign.text);

        // Pass 0 cuts EN to switch to French, and pass 1 cuts the FR flag to switch back, so front
        // and back trade roles each pass.
        for (int i = 0; i < 2; i++)
        {
            GameObject front = i == 0 ? flags.EN : flags.FR, back = i == 0 ? flags.FR : flags.EN;
            Assert.True(front.GetComponent<Cutable>().canBeCut && !back.GetComponent<Cutable>().canBeCut);
            // Down across the front flag.
            Demo.Stroke(new Vector2(1339f, 334f), new Vector2(1339f, 231f));
            Assert.Equal((i == 0 ? Language.FR : Language.EN, i == 0 ? "Boulangerie" : "Bakery"), (keeper.lang, sign.text));
            // The cut leaves a new object in the field of the flag just cut, shown but not
            // cuttable, and tinted 0.8 grey.
            GameObject fresh = i == 0 ? flags.EN : flags.FR;
            Assert.True(fresh != front && fresh.activeSelf && !fresh.GetComponent<Cutable>().canBeCut);
            Assert.Equal(new Color(0.8f, 0.8f, 0.8f), fresh.GetComponent<MeshRenderer>().material.GetColor("_Diffusecolor"));
            // After 2.1 s the cut flag is destroyed, so it compares equal to null, and the back
            // flag has slid to rest and become cuttable.
            Run(2.1f);
            Assert.True(front == null && back.GetComponent<Cutable>().canBeCut && back.transform.localPosition == Vector3.zero);
        }
        NoExceptions();
    }
}
