using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game afresh at Intro and plays it through the start's command reader.</summary>
public abstract class Play
{
    protected Play()
    {
        Engine.Reset();
        Scenes.Begin();
    }

    protected static void Run(string lines) => Commands.Run(new StringReader(lines));

    protected static GameObject Find(string path) => Commands.Find(path);

    protected static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
}
