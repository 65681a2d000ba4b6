using System;
using System.Reactive;
using ReactiveUI;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace RalmeRia.Common.Extensions
{
    public static class IObservableExtensions
    {
        /// <summary>
        /// Wait n squared seconds: 1 s before the second attempt and 4 s before the third.
        /// </summary>
        public static readonly Func<int, TimeSpan> ExponentialBackoff = n => TimeSpan.FromSeconds(Math.Pow(n, 2));

        /// <summary>
        /// Retry the source observable.
        /// a maximum of <see cref="retryCount"/> time
        /// Using the <see cref="strategy"/> execute method with the retryCount as a parameter
        /// on the <see cref="scheduler"/>
        /// </summary>
        public static IObservable<T> RetryWithBackoffStrategy<T>(
            this IObservable<T> source,
            int retryCount = 3,
            Func<int, TimeSpan> strategy = null,
            Func<Exception, bool> retryOnError = null,
            IScheduler scheduler = null)
        {
            strategy = strategy ?? ExponentialBackoff;
            scheduler = scheduler ?? RxApp.TaskpoolScheduler;
            retryOnError = retryOnError ?? (e => true);
            // Each subscriber counts its own attempts. Retry counts every subscription, so
            // retryCount 3 means three attempts in total. Only the first attempt starts immediately.
            return Observable.Defer(() =>
            {
                var attempt = 0;
                return Observable.Defer(() =>
                        (++attempt == 1 ? source : source.DelaySubscription(strategy(attempt - 1), scheduler))
                        .Select(Notification.CreateOnNext)
                        .Catch((Exception e) => retryOnError(e) ? Observable.Throw<Notification<T>>(e) : Observable.Return(Notification.CreateOnError<T>(e)))
                ).Retry(retryCount).Dematerialize();
            });
        }
    }
}
