using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game as the engine would: loads GLOBAL_Demo, runs frames, and cuts the title with a
/// mouse stroke from top to bottom across the middle of the screen.
/// </summary>
public static class Program
{
    public static int Main()
    {
        ReferenceKeeper keeper = ScriptableObject.CreateInstance<ReferenceKeeper>();
        Demo.Register(keeper);
        SceneManager.LoadScene("GLOBAL_Demo");
        Host.Frames(60);
        Console.WriteLine("Scenes loaded: " + string.Join(", ", SceneManager.loadedScenes));
        Console.WriteLine($"In menu: {keeper.inMenu}, language: {keeper.lang}");

        Demo.Stroke(new Vector2(Screen.width * 0.45f, Screen.height * 0.8f), new Vector2(Screen.width * 0.55f, Screen.height * 0.2f));
        Host.Frames(30);
        Console.WriteLine($"Title cut: {(keeper.fallenMenu ? "yes, fallen piece " + keeper.fallenMenu.name : "no")}");
        Console.WriteLine($"Game started: {!keeper.inMenu}");
        return keeper.inMenu || Host.Exceptions.Count > 0 ? 1 : 0;
    }
}
