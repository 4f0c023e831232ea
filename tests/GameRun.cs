using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Zenject;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One start of the game through the example's host, with its log and the output of its show lines.
public sealed class GameRun
{
    public const string Level = "SceneCanvas/SceneRoot/Level1(Clone)";
    public readonly List<string> Log = new List<string>();
    public readonly StringWriter Output = new StringWriter();
    public readonly string DataPath;
    readonly GameHost host;

    public GameRun(string dataPath = null)
    {
        // A fresh folder per run keeps saves apart; passing an earlier DataPath starts again on
        // that run's saves.
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "sbwyx-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        host = new GameHost(Output);
        host.Start(DataPath, Log.Add);
    }

    public GameRun Lines(params string[] lines)
    {
        foreach (var line in lines) host.Execute(line);
        return this;
    }

    public GameObject Find(string path) => UnityEngine.Host.Find(path);
    public T Get<T>(string path) => Find(path).GetComponent<T>();
    public bool Logged(string line) => Log.Contains(line);
    /// <summary>
    /// The scene's container, set up by its SceneContext once the scene is built.
    /// </summary>
    public DiContainer Container => Get<SceneContext>("SceneContext").Container;

    // Puts a component on a new object under PARENT, injected before its Awake, as a level holds it.
    public T Add<T>(string parent, string name = "node") where T : Component
    {
        var go = new GameObject(name);
        // Unity holds back Awake on an inactive object, so the injection below lands first.
        go.SetActive(false);
        go.transform.SetParent(Find(parent).transform);
        var component = go.AddComponent<T>();
        Container.Inject(go);
        go.SetActive(true);
        return component;
    }

    public GameRun Level1() => Lines("call GameSceneManager GameSceneManager.ShowSelectPanel",
        "call UICanvas/SelectPanel/Levels/Level1 NodeController.CheckCompletion", "wait 0.6");

    /// <summary>
    /// Press, enter the target, release: the drop goes to the object entered.
    /// </summary>
    public GameRun Drag(string slot, string target) => Lines("down " + slot, "enter " + target + " " + slot + "/z", "up " + slot, "wait 0.1");
}
