/*
 * Exercises the presentation flow: a trailer screen that lowers, plays a video and goes full
 * screen, a Soutenance object that sends the hero between three go-to points, and a GifMagic swap.
 * Build wires keeper, hero, Soutenance, trailer camera and screen, lets them start for 0.1 s, then
 * clears the sound records so each test sees only its own events. Press holds a key for a single
 * frame and then runs 0.5 s, and Goes checks where the hero has been sent.
 */
using UnityEngine;
using UnityEngine.Video;
using WiimoteApi;
using Xunit;

public class PresentationTests : EngineTest
{
    readonly ReferenceKeeper keeper;
    Character guy;
    TrailerManager trailer;
    VideoPlayer player;
    Camera trailerCam;

    public PresentationTests() => keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();

    void Build()
    {
        Demo.BuildGlobal(keeper);
        GameObject hero = Demo.Sheet("Guy", default, 1f), screen = Make("Screen", Vector3.up), curtain = Make("Curtain");
        guy = hero.AddComponent<Character>();
        guy.refKeeper = keeper;
        Soutenance show = Make("Soutenance").AddComponent<Soutenance>();
        Set(show, "_refKeeper", keeper);
        Set(show, "_goTos", new[] { Make("1", Vector3.right * 2f).transform, Make("2", Vector3.right * 4f).transform, Make("3", Vector3.right * 6f).transform });
        // The trailer camera is a child of the keeper's camera.
        trailerCam = Make("Trailer Cam", default, keeper.cam.transform).AddComponent<Camera>();
        // Tilted, so moving forward lowers it.
        screen.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        player = screen.AddComponent<VideoPlayer>();
        // A 90-frame clip at 30 fps lasts 3 s, which sets when the trailer ends.
        player.clip = new VideoClip { frameRate = 30, frameCount = 90 };
        trailer = screen.AddComponent<TrailerManager>();
        Set(trailer, "_refKeeper", keeper);
        Set(trailer, "_soutenance", show);
        Set(trailer, "_speed", 1f);
        Set(trailer, "_blackCurtain", curtain);
        Activate(hero, show.gameObject, trailerCam.gameObject, screen, curtain);
        Run(0.1f);
        AkSoundEngine.ClearRecords();
    }

    void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Host.Frame();
        Input.SetKey(key, false);
        // Releasing after one frame makes each call a single press; the 0.5 s run lets the
        // response happen.
        Run(0.5f);
    }

    void Goes(float x) => Assert.Equal(x, guy.targetGoto.position.x);

    [Fact]
    public void TrailerLowersPlaysGoesFullScreenThenMovesThePresentationOnAndHides()
    {
        Build();
        // Space sends the hero to the first point, and the trailer's end moves it on to x = 4.
        Press(KeyCode.Space);
        trailer.GoDown = true;
        Run(1f);
        // One second after the screen starts lowering, the trailer sound has posted, the video
        // plays and cutting is off.
        Assert.True(Posted("Play_PPG_TrailerPres") && player.isPlaying && !keeper.cut.canCut);
        Run(1f);
        Assert.False(Get<GameObject>(trailer, "_blackCurtain").activeSelf);
        Assert.Equal(VideoRenderMode.MaterialOverride, player.renderMode);
        // Mid-playback the video moves to the camera near plane and back again once the clip is
        // over, when the screen hides and cutting returns.
        Run(0.5f);
        Assert.Equal(VideoRenderMode.CameraNearPlane, player.renderMode);
        Run(2f);
        Assert.Equal(VideoRenderMode.MaterialOverride, player.renderMode);
        Assert.True(!trailer.gameObject.activeSelf && keeper.cut.canCut);
        Goes(4f);
        NoExceptions();
    }

    [Fact]
    public void ToggleTrailerCamShowsTheTrailerCameraAndStopsThePlayback()
    {
        Build();
        trailer.ToggleTrailerCam(true);
        Assert.True(trailerCam.enabled);
        trailer.GoDown = true;
        Run(2f);
        // Turning the camera off during playback stops video and sound and clears the hero's
        // target, while the screen stays active.
        trailer.ToggleTrailerCam(false);
        Run(3f);
        Assert.False(trailerCam.enabled || player.isPlaying || guy.targetGoto);
        Assert.True(Posted("Stop_All") && keeper.cut.canCut && trailer.gameObject.activeSelf);
        NoExceptions();
    }

    [Fact]
    public void SoutenanceStepsWithSpaceBackspaceAndTheWiimotePadOnceAPressAndPTogglesTheCursor()
    {
        Build();
        // Space then Backspace leaves the hero at the first point.
        Press(KeyCode.Space);
        Press(KeyCode.Backspace);
        Goes(2f);

        var remote = new Wiimote();
        WiimoteManager.Wiimotes.Add(remote);
        // With remote control on, each hold of the pad's right or left moves exactly one point,
        // even though it lasts 0.5 s of frames.
        keeper.cut.wiimoteControl = true;
        Host.Frame();
        void Hold(bool right, float x)
        {
            remote.Button.d_right = right;
            remote.Button.d_left = !right;
            Run(0.5f);
            remote.Button.d_right = remote.Button.d_left = false;
            Host.Frame();
            Goes(x);
        }
        Hold(true, 4f);
        Hold(true, 6f);
        // Space at the last point keeps the hero at x = 6.
        Press(KeyCode.Space);
        Goes(6f);
        Hold(false, 4f);
        Press(KeyCode.Backspace);
        Goes(2f);
        // P turns cutting off, and the remote's up button turns it back on.
        Press(KeyCode.P);
        Assert.False(keeper.cut.canCut);
        remote.Button.d_up = true;
        Run(0.1f);
        Assert.True(keeper.cut.canCut);
        NoExceptions();
    }

    [Fact]
    public void GifMagicSwapsTheShopAndTheBarberWithAPuff()
    {
        GameObject magic = Make("Magic");
        GifMagic gif = magic.AddComponent<GifMagic>();
        string[] f = { "_oldShop", "_newShop", "_shopPuff", "_oldBarber", "_newBarber", "_barberPuff" };
        var o = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            o[i] = Make(f[i], default, magic.transform);
            // The fields come in triples of old, new and puff: i % 3 gives the role, so old
            // objects start active, new ones inactive, and puffs get a particle system.
            o[i].SetActive(i % 3 != 1);
            Set(gif, f[i], i % 3 == 2 ? o[i].AddComponent<ParticleSystem>() : o[i]);
        }
        Activate(magic);
        bool[] State() => System.Array.ConvertAll(o, x => x.GetComponent<ParticleSystem>() ? x.GetComponent<ParticleSystem>().isPlaying : x.activeSelf);

        // After Space and B, both old objects are hidden, both new ones are shown and both puffs
        // are playing.
        Press(KeyCode.Space);
        Press(KeyCode.B);
        Assert.Equal(new[] { false, true, true, false, true, true }, State());
        NoExceptions();
    }
}
