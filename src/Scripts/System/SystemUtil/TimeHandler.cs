/*
 * Gets a network time at startup into GameStartTime, queued first on the CommandHandler. The main
 * path sends an HTTP GET and parses the response's Date header. If that errors or takes over 10
 * seconds, a second request is read as milliseconds since 1970. If the second request also fails,
 * a two-choice message offers to quit or to rerun Initialize.
 */
using System;
using System.Net;
using UnityEngine;
using UniRx;
using Zenject;
using UniRx.Triggers;

public class TimeHandler : IInitializable
{
    [Inject]
    private CommandHandler _ch;

    DateTime GameStartTime;
    public void Initialize()
    {
        HttpWebRequest request = WebRequest.Create("http://www.microsoft.com") as HttpWebRequest;
        request.Method = "GET";
        request.Accept = "text/html, application/xhtml+xml, */*";
        request.UserAgent = "Mozilla/5.0 (compatible; MSIE 10.0; Windows NT 6.1; Trident/6.0)";
        request.ContentType = "application/x-www-form-urlencoded";
        // No cache, so the Date header comes from a live response.
        request.CachePolicy = new System.Net.Cache.RequestCachePolicy(System.Net.Cache.RequestCacheLevel.NoCacheNoStore);
        _ch.ExecuteCommand(
        request
        .GetResponseAsObservable()
        .ObserveOnMainThread()
        .Do(a =>
        {
            // AssumeUniversal reads the header as UTC, and ParseExact then returns it in local
            // time.
            GameStartTime = DateTime.ParseExact(a.Headers["date"], "ddd, dd MMM yyyy HH:mm:ss 'GMT'", System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat,System.Globalization.DateTimeStyles.AssumeUniversal);
            Debug.Log(GameStartTime.ToLongTimeString());
            a.Close();
        })
        .Timeout(System.TimeSpan.FromSeconds(10))
        .DoOnSubscribe(() => Debug.Log("GettingTime"))
        .DoOnError(e =>
        {
            Debug.Log(e);
            BackupGetTimeMethod();
        })
        .AsUnitObservable(),
        CommandHandler.ExecuteType.AddToQueueAsFirst);
    }

    void BackupGetTimeMethod()
    {
        _ch.ExecuteCommand(
        ObservableWWW.Get("http://www.hko.gov.hk/cgi-bin/gts/time5a.pr?a=1")
        .Timeout(System.TimeSpan.FromSeconds(10))
        .Do(a => {
            // Drops the first two characters of the body and adds the rest, as milliseconds, to
            // the 1970 epoch in local time.
            GameStartTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)).AddMilliseconds(Convert.ToDouble(a.Substring(2)));
            Debug.Log(GameStartTime.ToLongTimeString());
        })
        .DoOnSubscribe(() => Debug.Log("Use Backup Method To Get Time"))
        .DoOnError(e =>
        {
            // The first choice quits the application. The second calls Initialize again between
            // Suspend and Resume on the CommandHandler.
            MessageBroker.Default.Publish(new MessageManager.TwoChoiceMessage()
            { Message = "网络连接失败……", ChoiceATitle = "退出", ChoiceAAction = () => Application.Quit(), ChoiceBTitle = "重试", ChoiceBAction = () => {
                _ch.Suspend();
                Initialize();
                _ch.Resume(); 
            }, ExecuteType = CommandHandler.ExecuteType.AddToQueueAsFirst});
        })
        .AsUnitObservable(),
        CommandHandler.ExecuteType.AddToQueueAsFirst);
    }
}
