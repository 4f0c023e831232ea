/*
 * Loads the scene at the injected index asynchronously with activation held back, and reports its
 * progress through an observable coroutine that is handed to the injected command handler. When
 * the load reaches 0.9, the observable completes and StartGame lets the loaded scene activate.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;
using Zenject;
using static ConstantData;
using UnityEngine.UI;

public class StartSceneManager : MonoBehaviour
{
    [Inject] private Settings _settings;
    [Inject] private CommandHandler _ch;
    public Text InfoText;

    AsyncOperation Progress;
    public GameObject loadPanel;
    public GameObject menuPanel;

    private void Awake()
    {
    }
    //加入到可执行队列
    public void Start()
    {
        _ch.ExecuteCommand(
            Observable.FromCoroutine<float>(f => LoadStartScene(f)).DoOnCompleted(()=> StartGame()).AsUnitObservable()
            );
    }

    public void StartGame()
    {
        // Requires LoadStartScene to have run first, because that coroutine assigns Progress.
        Progress.allowSceneActivation = true;
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    private IEnumerator LoadStartScene(IObserver<float> observer)
    {
        Progress = SceneManager.LoadSceneAsync(_settings.TargetSceneIndex);
        //异步加载大厅场景
        Progress.allowSceneActivation = false;
        //不允许预加载结束关闭加载好的界面。因为只需要主线程来切换
        while (Progress.progress < 0.9f)
        {
            observer.OnNext(Progress.progress);
            yield return null;
        }
        observer.OnNext(Progress.progress);
        observer.OnCompleted();
    }

    [System.Serializable]
    public class Settings
    {
        public int TargetSceneIndex;
        public Settings(int targetSceneIndex)
        {
            TargetSceneIndex = targetSceneIndex;
        }
    }
}
