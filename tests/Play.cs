using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game afresh at Intro and plays it through the start's command reader.</summary>
public abstract class Play
{
    protected Play() => Begin();

    protected static void Begin()
    {
        Engine.Reset();
        Scenes.Begin();
    }

    /// <summary>Seeds that give the host, client 0, the dungeon master's or the hero's role.</summary>
    protected const int HostIsDungeonMaster = 1, HostIsHero = 2;

    protected static void Run(string lines) => Commands.Run(new StringReader(lines));

    protected static void ToMainMenu() => Run("key Space\nkey Space\nkey Space\nframes 1");

    /// <summary>Hosts from the menu, which opens the lobby.</summary>
    protected static void Host()
    {
        ToMainMenu();
        Run("call Scene Manager SceneManage.MultiPlayer\nframes 1\ncall Scene Manager SceneManage.Host\nframes 1");
    }

    /// <summary>Hosts; a second player joins and the game starts.</summary>
    protected static void StartGame(int seed)
    {
        Host();
        Run($"seed {seed}\nconnect\nframes 2");
    }

    protected static GameObject Find(string path) => Commands.Find(path);

    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
}
