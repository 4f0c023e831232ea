/*
 * When Zenject initializes it, loads every SceneInfo under Resources/Data/Levels into a dictionary
 * keyed by Level, then shows levels by number through GameSceneManager. NextLevel does nothing
 * once nowlevel reaches 30.
 */
using Zenject;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class LevelManager : IInitializable
{
    [Inject] private GameSceneManager gsm;
    public int nowlevel;
    private int maxLevelCount = 30;
    Dictionary<int, SceneInfo> Levels;
    public void LoadLevel(int i)
    {
        nowlevel = i;
        gsm.ShowScene(Levels[i]);
        gsm.ShowGamePanel();
        Debug.Log(nowlevel);
    }

    public void NextLevel()
    {
        if (nowlevel < maxLevelCount)
        {
            LoadLevel(nowlevel + 1);
        }

    }

    public void Initialize()
    {
        Levels = Resources.LoadAll<SceneInfo>("Data/Levels").ToDictionary(n => n.Level, n => n);

    }
}
