// Stand-in for UniRx (ObservableWWW, WebRequest extensions): real HTTP; results are delivered on the frame thread
// through UnityEngine.Host.Post.
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Rx = System.Reactive.Linq.Observable;
using RxDisposable = System.Reactive.Disposables.Disposable;

namespace UniRx
{
    public static class ObservableWWW
    {
        static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Unlike UniRx's WWWErrorException, a failure reaches OnError as HttpClient's own
        /// exception, such as HttpRequestException for a non-success status. Results arrive only
        /// when a later Host frame runs the post.
        /// </summary>
        public static IObservable<string> Get(string url) =>
            WebObservable.FromTask(ct => client.GetStringAsync(url, ct), null);
    }

    public static class WebRequestExtensions
    {
        public static IObservable<HttpWebResponse> GetResponseAsObservable(this HttpWebRequest request) =>
            WebObservable.FromTask(async _ => (HttpWebResponse)await request.GetResponseAsync(), request.Abort);
    }

    internal static class WebObservable
    {
        // starts the work on subscribe; OnNext+OnCompleted or OnError are posted to the frame thread
        public static IObservable<T> FromTask<T>(Func<CancellationToken, Task<T>> start, Action abort) =>
            Rx.Create<T>(observer =>
            {
                var cts = new CancellationTokenSource();
                var disposed = false;
                Task.Run(() => start(cts.Token)).ContinueWith(t => UnityEngine.Host.Post(() =>
                {
                    if (disposed) return;
                    disposed = true;
                    if (t.IsFaulted) observer.OnError(t.Exception.InnerException ?? t.Exception);
                    else if (t.IsCanceled) observer.OnError(new OperationCanceledException());
                    else { observer.OnNext(t.Result); observer.OnCompleted(); }
                }), TaskScheduler.Default);
                return RxDisposable.Create(() =>
                {
                    if (disposed) return;
                    disposed = true;
                    cts.Cancel();
                    try { abort?.Invoke(); } catch (Exception) { }
                });
            });
    }
}
