/*
 * Boots the demo through the global scene and checks the menu, the start stroke, the Scene
 * component's reset and scene choice, and the R and K+M keys. Demo.Register hands the keeper to
 * the loader. Tests then load scenes, step frames and press keys with Input.SetKey. They read back
 * the loaded scenes, keeper flags and posted sounds.
 */
using System.Linq;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : EngineTest
{
    [Fact]
    public void LaunchLoadsTheFullGameAndAStrokeAcrossTheTitleStartsIt()
    {
        ReferenceKeeper keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();
        Demo.Register(keeper);
        // Within 1 s the menu and credits scenes must be loaded and the keeper in menu mode.
        SceneManager.LoadScene("GLOBAL_Demo");
        Run(1f);
        Assert.Contains("Menu", SceneManager.loadedScenes);
        Assert.Contains("Island_Credits", SceneManager.loadedScenes);
        Assert.True(keeper.inMenu);

        // A stroke from 80% to 20% of the screen height, across the centre columns; its effects
        // are checked at once, with no Run in between.
        Demo.Stroke(new Vector2(Screen.width * 0.45f, Screen.height * 0.8f), new Vector2(Screen.width * 0.55f, Screen.height * 0.2f));

        Assert.False(keeper.inMenu);
        Assert.NotNull(keeper.fallenMenu);
        Assert.True(Posted("Play_End_Cut"));
        NoExceptions();
    }

    [Fact]
    public void SceneResetsTheRunAndItsFlagsChooseTheScenes()
    {
        ReferenceKeeper keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();
        Demo.Register(keeper);
        // Each case first loads Blank, so loadedScenes starts with it and Skip(1) leaves only what
        // the Scene picked.
        SceneManager.Register("Blank", () => { });
        // The soutenance flag wins over the boat flag, and with neither flag the trailer loads.
        var cases = new (bool soutenance, bool boat, string[] scenes)[]
        {
            (true, true, new[] { "_Soutenance" }),
            (false, true, new[] { "Boat", "Sea_Storm", "Village_Sea" }),
            (false, false, new[] { "Trailer" }),
        };
        foreach (var c in cases)
        {
            SceneManager.LoadScene("Blank");
            Host.Frame();
            // These values are set before the Scene starts, so the test can see it put back FR and
            // clear CatHelped.
            keeper.lang = Language.EN;
            keeper.CatHelped = true;
            Scene scene = Make("Scene").AddComponent<Scene>();
            scene.refKeeper = keeper;
            scene.startLang = Language.FR;
            scene.isLogos = true;
            scene.isSoutenance = c.soutenance;
            scene.isBoatCutscene = c.boat;
            Activate(scene.gameObject);
            Host.Frame();
            Assert.Equal(c.scenes, SceneManager.loadedScenes.Skip(1));
            Assert.Equal((Language.FR, false), (keeper.lang, keeper.CatHelped));
        }
        // Stop_All is posted once per case, three times in all.
        Assert.Equal((3, "Boat_Music"), (PostedCount("Stop_All"), AkSoundEngine.States["Boat_Music"]));
        NoExceptions();
    }

    [Fact]
    public void RReloadsTheDemoAndKMPutsHeroAndDogAshore()
    {
        ReferenceKeeper keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();
        Demo.Register(keeper);
        SceneManager.LoadScene("GLOBAL_Demo");
        Run(0.5f);
        CameraCut oldCut = keeper.cut;
        // R is held for exactly one frame.
        Input.SetKey(KeyCode.R, true);
        Host.Frame();
        Input.SetKey(KeyCode.R, false);
        Run(0.5f);
        // The reload replaces the camera cut; !oldCut holds because the old one was destroyed, and
        // exactly one Menu scene is loaded afterwards.
        Assert.True(!oldCut && keeper.cut && keeper.inMenu);
        Assert.Equal((3, 1), (PostedCount("Stop_All"), SceneManager.loadedScenes.Count(n => n == "Menu")));

        GameObject boat = Make("Boat", new Vector3(0f, 0f, 20f)), puff = Make("Puff", default, boat.transform);
        Boat b = boat.AddComponent<Boat>();
        Set(b, "refKeeper", keeper);
        // With _initToPosition off, the boat stays at z 20 instead of moving to a start point.
        Set(b, "_initToPosition", false);
        b.smokePuff = puff;
        GameObject hero = Demo.Sheet("Hero", new Vector3(0f, 1f, 20f), 1f, boat.transform);
        hero.AddComponent<Character>().refKeeper = keeper;
        GameObject dog = Make("Dog", new Vector3(1f, 1f, 20f), boat.transform);
        DogAI doggo = dog.AddComponent<DogAI>();
        doggo.refKeeper = keeper;
        // The dog starts aboard and blocked, so the test can see K+M clear both.
        doggo.Aboard = doggo.blocked = true;
        GameObject kraken = Make("Kraken");
        KrakenManager manager = kraken.AddComponent<KrakenManager>();
        Set(manager, "_refKeeper", keeper);
        manager._cam = Make("Kraken Cam").AddComponent<CinemachineVirtualCamera>();
        Activate(boat, hero, dog, kraken);
        // The Scene from the reloaded demo supplies fixPaperGuy and fixDoggo.
        Scene scene = Object.FindObjectOfType<Scene>();
        Run(0.2f);

        doggo.IsFollowing = true;
        // K and M are held together; within 1.1 s hero and dog leave the boat for the fix
        // positions, the boat stops and the kraken camera drops to 0.
        Input.SetKey(KeyCode.K, true);
        Input.SetKey(KeyCode.M, true);
        Run(1.1f);
        Assert.True(hero.transform.parent == null && hero.transform.position == scene.fixPaperGuy.position);
        Assert.True(dog.transform.parent == null && !doggo.Aboard && !doggo.blocked && dog.transform.position == scene.fixDoggo.position);
        Assert.Equal((0f, 0), (b.moveSpeed, manager._cam.Priority));
        NoExceptions();
    }
}

