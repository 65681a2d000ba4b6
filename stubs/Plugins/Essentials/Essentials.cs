// Stand-in for Xamarin.Essentials: the app data folder (setting RALMERIA_APPDATA), the device
// platform, and the mail and phone apps, which write what they are given to standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("RALMERIA_APPDATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Path.GetTempPath(), "ralmeria-appdata");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        private DevicePlatform(string name) => _name = name;

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public bool Equals(DevicePlatform other) => _name == other._name;
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => _name?.GetHashCode() ?? 0;
        public override string ToString() => _name ?? string.Empty;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// This is always Android, whatever the host; Xamarin.Essentials reports the platform the
        /// app runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }

    public class EmailMessage
    {
        public EmailMessage()
        {
        }

        public EmailMessage(string subject, string body, params string[] to)
        {
            Subject = subject;
            Body = body;
            To = new List<string>(to);
        }

        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            var lines = new List<string> { $"[email] to={string.Join(";", message.To ?? new List<string>())} subject={message.Subject}" };
            foreach (var line in (message.Body ?? "").Replace("\r\n", "\n").Split('\n'))
                lines.Add("[email] | " + line);
            Console.WriteLine(string.Join(Environment.NewLine, lines));
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        /// <summary>
        /// Any number is printed, null or empty included; Xamarin.Essentials throws
        /// ArgumentNullException for a null or empty number.
        /// </summary>
        public static void Open(string number) => Console.WriteLine($"[dial] {number}");
    }
}
