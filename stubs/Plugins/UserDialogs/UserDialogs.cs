// Stand-in for Acr.UserDialogs: alerts, confirms, loading indicators and toasts are written to
// standard output; a confirm is answered with its OK button.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;

namespace Acr.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
    }

    public interface IUserDialogs
    {
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null);
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true);
        void Toast(string message);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogsImpl();

        /// <summary>
        /// The application is ignored here; Acr.UserDialogs keeps it to find the current activity
        /// that its dialogs open on.
        /// </summary>
        public static void Init(Application application) => Instance = new UserDialogsImpl();
    }

    public class UserDialogsImpl : IUserDialogs
    {
        private static string Text(string title, string message) =>
            string.IsNullOrEmpty(title) ? message : $"{title}: {message}";

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null)
        {
            cancelToken?.ThrowIfCancellationRequested();
            Console.WriteLine($"[alert] {Text(title, message)}");
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            cancelToken?.ThrowIfCancellationRequested();
            Console.WriteLine($"[confirm] {Text(title, message)} -> {okText ?? "OK"}");
            // Every confirm resolves true at once, whatever the buttons; the library waits for the
            // user's choice.
            return Task.FromResult(true);
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true)
        {
            var dialog = new ProgressDialog(title);
            if (show)
                Console.WriteLine($"[loading] {title ?? "Loading"}");
            return dialog;
        }

        public void Toast(string message) => Console.WriteLine($"[toast] {message}");

        private class ProgressDialog : IProgressDialog
        {
            private readonly string _title;
            private int _disposed;

            public ProgressDialog(string title) => _title = title;

            public void Dispose()
            {
                if (Interlocked.Exchange(ref _disposed, 1) == 0)
                    Console.WriteLine($"[loading] {_title ?? "Loading"} done");
            }
        }
    }
}
