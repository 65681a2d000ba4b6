// Stand-in for Mono.Android's Android.OS.Looper and Handler: the main thread's message queue,
// which runs posted work in order. A failure in posted work is written as "[crash] ..." and the
// loop goes on.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        [ThreadStatic] private static Looper _mine;
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private int _pending;

        public static Looper MainLooper { get; private set; }

        public Thread Thread { get; private set; }

        // True while nothing is queued or running.
        public bool IsIdle => Volatile.Read(ref _pending) == 0;

        public static Looper MyLooper() => _mine;

        // Starts a new main thread with its looper; the looper of an earlier start stops.
        public static Looper PrepareMainLooper()
        {
            // Android's PrepareMainLooper throws when a main looper is already prepared and works
            // on the calling thread; this stub quits the earlier looper and starts a new thread
            // named main.
            MainLooper?.Quit();
            var looper = new Looper();
            looper.Thread = new Thread(looper.Loop) { IsBackground = true, Name = "main" };
            MainLooper = looper;
            looper.Thread.Start();
            return looper;
        }

        private void Loop()
        {
            _mine = this;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"[crash] {ex}");
                }
                finally
                {
                    Interlocked.Decrement(ref _pending);
                }
            }
        }

        internal bool Post(Action action)
        {
            if (_queue.IsAddingCompleted)
                return false;
            // Counted as pending from the moment it is queued until it has run.
            Interlocked.Increment(ref _pending);
            try
            {
                _queue.Add(action);
                return true;
            }
            catch (InvalidOperationException)
            {
                Interlocked.Decrement(ref _pending);
                return false;
            }
        }

        public void Quit() => _queue.CompleteAdding();

        private class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper) => _looper = looper;

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (MyLooper() == _looper)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Exception error = null;
                    _looper.Post(() =>
                    {
                        try { d(state); }
                        catch (Exception ex) { error = ex; }
                        finally { done.Set(); }
                    });
                    done.Wait();
                    if (error != null)
                        throw error;
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class Handler
    {
        private readonly Looper _looper;

        public Handler(Looper looper) => _looper = looper;

        public bool Post(Action action) => _looper.Post(action);

        public bool PostDelayed(Action action, long delayMillis)
        {
            var timer = default(Timer);
            timer = new Timer(_ =>
            {
                timer.Dispose();
                _looper.Post(action);
            });
            timer.Change(delayMillis, Timeout.Infinite);
            // This is always true, even after Quit, and the result of the later Post is lost;
            // Android's PostDelayed returns false when the looper is quitting.
            return true;
        }
    }
}
