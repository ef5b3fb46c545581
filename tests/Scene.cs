using System;
using UnityEngine;
using Vuforia;
using Xunit;

// The engine's state is static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part for the tests: an empty scene, and helpers that build it and run frames.
/// </summary>
public abstract class Scene
{
    protected Scene()
    {
        PlayerLoop.Reset();
        DefaultTrackableEventHandler.isTracking = false;
        MyNetMan2.networkSceneName = string.Empty;
        Application.platform = RuntimePlatform.LinuxPlayer;
        Screen.width = 1920;
        Screen.height = 1080;
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++) PlayerLoop.Frame();
    }

    protected static GameObject Make(string name, string tag = "Untagged", Vector3 position = default(Vector3))
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = position;
        return go;
    }

    /// <summary>What the inspector would hold in a private [SerializeField] field.</summary>
    protected static void Serialized(object target, string field, object value)
    {
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    protected static T Add<T>(string name, string tag = "Untagged") where T : Component
    {
        return Make(name, tag).AddComponent<T>();
    }
}
