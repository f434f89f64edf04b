/*
 * Checks camera handover by trigger switchers, and the CameraSettings focus, profile blending and
 * soutenance camera copy. The constructor loads the global demo for each test, so keeper.cam and
 * its CameraSettings exist. Switcher and Vcam build trigger volumes and dolly cameras. A walker
 * with a rigidbody is then moved between them one frame at a time.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;

public class CameraTests : EngineTest
{
    readonly ReferenceKeeper keeper;

    public CameraTests()
    {
        keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();
        Demo.Register(keeper);
        SceneManager.LoadScene("GLOBAL_Demo");
        Host.Frame();
    }

    /// <summary>
    /// Each switcher is a unit trigger box at x; ChangeCamFocus holds the focus point, and
    /// CameraSwitcher switches to cam with changeFocus set.
    /// </summary>
    GameObject Switcher(float x, CinemachineVirtualCamera cam, GameObject focus, bool alsoExit, bool oneShot)
    {
        GameObject go = Make("Switcher", Vector3.right * x);
        go.AddComponent<BoxCollider>().isTrigger = true;
        ChangeCamFocus change = go.AddComponent<ChangeCamFocus>();
        (change.refKeeper, change.focusPoint) = (keeper, focus);
        CameraSwitcher s = go.AddComponent<CameraSwitcher>();
        (s.refKeeper, s.cam, s.changeFocus, s.alsoExit, s.oneShot) = (keeper, cam, true, alsoExit, oneShot);
        go.SetActive(true);
        return go;
    }

    static CinemachineVirtualCamera Vcam()
    {
        GameObject go = Make("Vcam");
        // The dolly is added and the object switched on before the camera is added; the test later
        // reads this dolly back as the keeper's dollyCam.
        go.AddComponent<CinemachineTrackedDolly>();
        go.SetActive(true);
        return go.AddComponent<CinemachineVirtualCamera>();
    }

    [Fact]
    public void WalkingThroughSwitchersHandsTheGameplayCameraAndFocusOver()
    {
        CinemachineVirtualCamera a = Vcam(), b = Vcam();
        GameObject sign = Make("Sign"), toB = Switcher(5f, b, sign, false, false), toA = Switcher(10f, a, null, true, false), once = Switcher(15f, b, null, false, true), walker = Make("Walker");
        walker.AddComponent<BoxCollider>();
        walker.AddComponent<Rigidbody>().useGravity = false;
        walker.SetActive(true);
        // Moving the walker and stepping one frame lets the trigger boxes register its entry or
        // exit.
        void WalkTo(float x) { walker.transform.position = Vector3.right * x; Host.Frame(); }

        WalkTo(5f);
        Assert.True(keeper.camGameplay == b && keeper.currentFocus == sign);
        // SetPriority is called directly; at 7.5 the walker is inside no switcher, so camera a and
        // the null focus come from this call.
        toA.GetComponent<CameraSwitcher>().SetPriority();
        WalkTo(7.5f);
        Assert.True(keeper.camGameplay == a && keeper.currentFocus == null);
        WalkTo(10f);
        // Called while the walker is inside toA, this makes b 20 and a 0; leaving toA, whose
        // alsoExit is set, flips them back to 20 for a and 0 for b.
        toB.GetComponent<CameraSwitcher>().SetPriority();
        Assert.Equal((0, 20), (a.Priority, b.Priority));
        WalkTo(12.5f);
        Assert.Equal((20, 0), (a.Priority, b.Priority));
        Assert.Null(keeper.currentFocus);
        WalkTo(15f);
        Assert.Same(b.GetComponent<CinemachineTrackedDolly>(), keeper.dollyCam);
        // The one-shot switcher destroys itself after use, so the null check passes.
        Assert.True(once == null);
        NoExceptions();
    }

    [Fact]
    public void SettingsFocusEveryStepBlendProfilesOverTheirTimingAndTheSoutenanceCameraCopiesTheLens()
    {
        CameraSettings settings = keeper.cam.GetComponent<CameraSettings>();
        Assert.True(keeper.camSettings == settings && keeper.cutsceneBars == settings.blackBars);
        keeper.currentFocus = Make("Focus", Vector3.up);
        Run(0.05f);
        // Moving the focus 5 units along z must give a focus distance of 15, checked to 3
        // decimals.
        keeper.currentFocus.transform.position = new Vector3(0f, 1f, 5f);
        Run(0.05f);
        Assert.Equal(15f, keeper.profile.depthOfField.settings.focusDistance, 3);

        void BlendTo(float aperture, float focalLength)
        {
            PostProcessingProfile profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            profile.depthOfField.settings = new DepthOfFieldModel.Settings { aperture = aperture, focalLength = focalLength };
            settings.SetPostProcessingProfile(profile);
        }
        BlendTo(1.6f, 85.6f);
        Run(0.5f);
        // Half a second into the first blend the focal length sits between 64 and 71, short of
        // 85.6.
        Assert.InRange(keeper.profile.depthOfField.settings.focalLength, 64f, 71f);
        // With zero timing the next blend reaches 22 and 35 exactly.
        settings.transitionTiming = 0f;
        BlendTo(22f, 35f);
        Run(1f);
        Assert.Equal((22f, 35f), (keeper.profile.depthOfField.settings.aperture, keeper.profile.depthOfField.settings.focalLength));

        Camera copy = Make("Soutenance Camera").AddComponent<Camera>();
        copy.gameObject.AddComponent<CameraSoutenance>();
        copy.gameObject.SetActive(true);
        keeper.cam.fieldOfView = 35f;
        // The main camera's lens is changed, and within 0.05 s the soutenance camera must carry
        // the same field of view and projection matrix.
        keeper.cam.projectionMatrix = Matrix4x4.Perspective(35f, 1f, 1f, 50f);
        Run(0.05f);
        Assert.Equal(35f, copy.fieldOfView);
        Assert.Equal(keeper.cam.projectionMatrix, copy.projectionMatrix);
        NoExceptions();
    }
}
