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
        SceneManager.LoadScene("GLOBAL_Demo");
        Run(1f);
        Assert.Contains("Menu", SceneManager.loadedScenes);
        Assert.Contains("Island_Credits", SceneManager.loadedScenes);
        Assert.True(keeper.inMenu);

        Demo.Stroke(new Vector2(Screen.width * 0.45f, Screen.height * 0.8f), new Vector2(Screen.width * 0.55f, Screen.height * 0.2f));

        Assert.False(keeper.inMenu);
        Assert.NotNull(keeper.fallenMenu);
        Assert.True(Posted("Play_End_Cut"));
        NoExceptions();
    }
}
