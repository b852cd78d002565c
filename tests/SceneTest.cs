using System;
using System.IO;
using UnityEngine;
using Xunit;

// One live scene at a time: the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds the example's scene afresh for each test, with the game's GUI state cleared, runs its
/// first frame (every Start) and captures what the game logs.
/// </summary>
public abstract class SceneTest : IDisposable
{
    private readonly TextWriter console = Console.Out;
    private readonly StringWriter log = new StringWriter();

    protected SceneTest()
    {
        PosGuiLayers.ResetBusySequenceCounter();
        PosGuiLayers.ResetGUIOffCounter();
        PosGuiLayers.NoWalking = PosGuiLayers.NoTeleporting = PosGuiLayers.Paused = false;
        ExampleScene.Build();
        Console.SetOut(log);
        Engine.Run(0);
    }

    protected string Log { get { return log.ToString(); } }

    protected static GameObject Find(string name) { return GameObject.Find(name); }

    protected static T Part<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }

    protected static void Run(float seconds) { Engine.Run(seconds); }

    protected static void AssertNear(Vector3 expected, Vector3 actual, float within = 0.05f)
    {
        Assert.True(Vector3.Distance(expected, actual) <= within, "expected " + expected + ", was " + actual);
    }

    public void Dispose() { Console.SetOut(console); }
}
