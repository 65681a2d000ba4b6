using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BluetoothLE;
using RalmeRia.Common;
using RalmeRia.Common.Services;
using RalmeRia.Services.Interfaces;
using Xunit;

// The stand-ins read their settings from process-wide environment variables.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalmeRia.Tests
{
    /// <summary>
    /// Gives a test its own folder: app data (RALMERIA_APPDATA), shared storage with its documents
    /// (RALMERIA_STORAGE), and a units file for the
    /// BLE stand-in (RALMERIA_BLE_UNITS), the shipped one unless the test passes its own.
    /// </summary>
    public sealed class TestEnvironment : IDisposable
    {
        public TestEnvironment(string unitsJson = null, string refusedPermissions = null)
        {
            // A new GUID per instance keeps parallel or leftover runs from sharing folders.
            Folder = Path.Combine(Path.GetTempPath(), "ralmeria-tests", Guid.NewGuid().ToString("N"));
            // Creating the documents folder also creates `Folder` and "storage"; "appdata" is not
            // created here.
            Directory.CreateDirectory(DocumentsFolder);
            var unitsFile = Path.Combine(Folder, "units.json");
            // Without `unitsJson`, the units file shipped next to the test binaries is copied.
            File.WriteAllText(unitsFile, unitsJson ?? File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "units.json")));
            Environment.SetEnvironmentVariable("RALMERIA_APPDATA", Path.Combine(Folder, "appdata"));
            Environment.SetEnvironmentVariable("RALMERIA_STORAGE", Path.Combine(Folder, "storage"));
            Environment.SetEnvironmentVariable("RALMERIA_BLE_UNITS", unitsFile);
            // A null value removes the variable, so the default is no refused permissions.
            Environment.SetEnvironmentVariable("RALMERIA_REFUSED_PERMISSIONS", refusedPermissions);
            CrossBleAdapter.Reset();
        }

        public string Folder { get; }
        public string AppDataFolder => Path.Combine(Folder, "appdata");
        public string DocumentsFolder => Path.Combine(Folder, "storage", "Documents");

        public void Dispose()
        {
            CrossBleAdapter.Reset();
            // Only this variable is cleared; the others keep pointing at the deleted folder until
            // the next `TestEnvironment` sets them.
            Environment.SetEnvironmentVariable("RALMERIA_REFUSED_PERMISSIONS", null);
            // Deletes recursively; this throws if a file in the folder is still open.
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Discards every message.
    /// </summary>
    public class TestLogger : ILogger
    {
        public void Debug(string message) { }
        public void Info(string message) { }
        public void Warn(string message) { }
        public void Error(string message) { }
    }

    public class TestFileService : INativeFileService
    {
        private readonly string _documents;
        public TestFileService(string documents) => _documents = documents;
        public void OpenFileNative(string path) { }
        /// <summary>
        /// Returns the folder passed in, so stored documents land in the test's own documents
        /// folder.
        /// </summary>
        public string GetDocumentsFolder() => _documents;
    }

    public class TestDialogService : INorvedexDialogService
    {
        /// <summary>
        /// Alerts and toasts are recorded in the same list, in call order.
        /// </summary>
        public List<string> Alerts { get; } = new List<string>();

        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken cancellationToken = default)
        {
            Alerts.Add(message);
            return Task.CompletedTask;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken cancellationToken = default) =>
            Task.FromResult(true);

        public IDisposable DisplayLoadingIndicator() => System.Reactive.Disposables.Disposable.Empty;

        public void ShowToast(string message) => Alerts.Add(message);
    }
}
