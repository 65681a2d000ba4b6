// The launcher's part of Android: creates the app's [Application] class, starts the activity an
// intent resolves to on a new main thread, and records what the app writes to standard output.
// Tests start and drive the app through it as the launcher does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using RalmeRia.Helpers;
using Xamarin.Forms;
using Application = Android.App.Application;

namespace RalmeRia.Launcher
{
    public sealed class AppHost : IDisposable
    {
        private static readonly TimeSpan DefaultTimeout = TimeSpan.FromSeconds(20);
        private static readonly Assembly AppAssembly = typeof(RalmeRia.Droid.MainApplication).Assembly;
        private static readonly OutputTee Tee = new OutputTee();
        private readonly StringBuilder _output = new StringBuilder();
        private Looper _looper;

        private AppHost()
        {
        }

        public static AppHost Current { get; private set; }

        // What the app wrote to standard output since it started.
        public string Output
        {
            get
            {
                lock (_output)
                    return _output.ToString();
            }
        }

        public Xamarin.Forms.Application Application => Xamarin.Forms.Application.Current;

        public Activity CurrentActivity => ActivityThread.Resumed;

        // The stack of the NavigationPage shown (the main page's, or its flyout detail's).
        public IReadOnlyList<Page> NavigationStack
        {
            get
            {
                var page = Application?.MainPage;
                if (page is FlyoutPage flyout)
                    page = flyout.Detail;
                return (page as NavigationPage)?.Navigation.NavigationStack ?? (page == null ? new Page[0] : new[] { page });
            }
        }

        public Page CurrentPage => NavigationStack.LastOrDefault();

        // Starts the app as the launcher icon does, or, given a file, as a file manager opens it.
        public static AppHost Start(string filePath = null) =>
            Start(filePath == null ? null : new Intent(Intent.ActionView, Android.Net.Uri.FromFile(new Java.IO.File(filePath))).SetType("application/octet-stream"));

        // Starts the app with an intent for the activity whose filter matches it (null: the launcher intent).
        public static AppHost Start(Intent intent)
        {
            Current?.Stop();
            var host = new AppHost();
            Tee.Host = host;
            Current = host;
            RuntimeHelpers.RunClassConstructor(typeof(Locator).TypeHandle);
            SimpleIoc.Default.Reset();
            // A new process would build the Locator afresh: it registers the app's services again.
            typeof(Locator).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(null);
            Messenger.Reset();
            Plugin.BluetoothLE.CrossBleAdapter.Reset();
            Xamarin.Forms.Application.ClearCurrent();
            host._looper = Looper.PrepareMainLooper();
            host.OnMain(() =>
            {
                // As ReactiveUI's Android platform does: its main-thread scheduler runs on the main looper.
                ReactiveUI.RxApp.MainThreadScheduler = new System.Reactive.Concurrency.SynchronizationContextScheduler(SynchronizationContext.Current);
                var appType = AppAssembly.GetTypes().Single(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
                var application = (Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                application.OnCreate();
                var activityType = intent == null
                    ? AppAssembly.GetTypes().Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                    : AppAssembly.GetTypes().FirstOrDefault(t => t.GetCustomAttributes<IntentFilterAttribute>().Any(f => Matches(f, intent)));
                if (activityType == null)
                {
                    Console.WriteLine($"[launcher] no activity handles {intent}");
                    return;
                }
                var launch = new Intent(application, activityType) { Action = intent?.Action ?? Intent.ActionMain };
                if (intent == null)
                    launch.AddCategory(Intent.CategoryLauncher);
                else
                    launch.SetDataAndType(intent.Data, intent.Type);
                Console.WriteLine($"[launcher] {launch}");
                application.StartActivity(launch);
            });
            return host;
        }

        // As Android matches an intent filter: action, scheme, MIME type, path pattern.
        private static bool Matches(IntentFilterAttribute filter, Intent intent) =>
            filter.Actions.Contains(intent.Action)
            && (filter.DataSchemes == null || filter.DataSchemes.Contains(intent.Scheme))
            && (filter.DataMimeType == null || filter.DataMimeType == intent.Type)
            && (filter.DataPathPattern == null || Regex.IsMatch(intent.Data?.Path ?? "", "^(" + filter.DataPathPattern + ")$"));

        public void OnMain(Action action) => RunOnMain(() =>
        {
            action();
            return Task.FromResult(true);
        });

        public T OnMain<T>(Func<T> func) => RunOnMain(() => Task.FromResult(func()));

        public void OnMain(Func<Task> func) => RunOnMain(async () =>
        {
            await func();
            return true;
        });

        public T OnMain<T>(Func<Task<T>> func) => RunOnMain(func);

        // Runs the function on the main thread and waits (at most 20 s) for its task.
        private T RunOnMain<T>(Func<Task<T>> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            new Handler(_looper).Post(async () =>
            {
                try
                {
                    done.SetResult(await func());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            if (Task.WaitAny(new Task[] { done.Task }, DefaultTimeout) < 0)
                throw new TimeoutException($"The main thread did not finish in time.{System.Environment.NewLine}{Output}");
            return done.Task.GetAwaiter().GetResult();
        }

        // Polls the condition on the main thread until it holds.
        public void WaitFor(Func<bool> condition, TimeSpan? timeout = null)
        {
            var end = DateTime.UtcNow + (timeout ?? DefaultTimeout);
            while (!OnMain(condition))
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException($"The condition did not hold in time.{System.Environment.NewLine}{Output}");
                Thread.Sleep(20);
            }
        }

        public void WaitForOutput(string text, TimeSpan? timeout = null) => WaitFor(() => Output.Contains(text), timeout);

        // Waits until the main thread has had nothing to do and nothing was written for the quiet time.
        public void WaitForIdle(TimeSpan? quiet = null, TimeSpan? timeout = null)
        {
            var end = DateTime.UtcNow + (timeout ?? DefaultTimeout);
            var quietTime = quiet ?? TimeSpan.FromMilliseconds(300);
            var length = -1;
            var since = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                var now = Output.Length;
                if (now != length || !_looper.IsIdle)
                {
                    length = now;
                    since = DateTime.UtcNow;
                }
                else if (DateTime.UtcNow - since >= quietTime)
                    return;
                Thread.Sleep(20);
            }
            throw new TimeoutException($"The app did not become idle in time.{System.Environment.NewLine}{Output}");
        }

        // Finishes the activities and ends the main thread.
        public void Stop()
        {
            if (Current != this)
                return;
            OnMain(() =>
            {
                foreach (var activity in ActivityThread.Activities.Reverse())
                    activity.Finish();
            });
            OnMain(() => { });
            _looper.Quit();
            Current = null;
            Tee.Host = null;
        }

        public void Dispose() => Stop();

        private void Append(string text)
        {
            lock (_output)
                _output.Append(text);
        }

        // Passes standard output through and keeps a copy for the running host.
        private class OutputTee : TextWriter
        {
            private readonly TextWriter _original = Console.Out;

            public OutputTee() => Console.SetOut(TextWriter.Synchronized(this));

            public AppHost Host { get; set; }

            public override Encoding Encoding => _original.Encoding;

            public override void Write(char value)
            {
                _original.Write(value);
                Host?.Append(value.ToString());
            }

            public override void Write(string value)
            {
                _original.Write(value);
                Host?.Append(value);
            }

            public override void Flush() => _original.Flush();
        }
    }
}
