// Stand-in for Plugin.Permissions (v3): answers permission requests as Android would, granting
// each one unless the setting RALMERIA_REFUSED_PERMISSIONS (comma separated Permission names) refuses it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        LocationWhenInUse,
        Storage
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        private readonly Dictionary<Permission, PermissionStatus> _answered = new Dictionary<Permission, PermissionStatus>();

        private static bool IsRefused(Permission permission) =>
            (Environment.GetEnvironmentVariable("RALMERIA_REFUSED_PERMISSIONS") ?? "")
            .Split(',').Any(name => name.Trim().Equals(permission.ToString(), StringComparison.OrdinalIgnoreCase));

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (_answered)
            {
                var granted = _answered.TryGetValue(permission, out var status) && status == PermissionStatus.Granted;
                return Task.FromResult(granted && !IsRefused(permission) ? PermissionStatus.Granted : PermissionStatus.Denied);
            }
        }

        // Android asks for a rationale once the user has refused a permission before.
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            lock (_answered)
                return Task.FromResult(_answered.TryGetValue(permission, out var status) && status == PermissionStatus.Denied);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            lock (_answered)
            {
                foreach (var permission in permissions.Distinct())
                {
                    results[permission] = IsRefused(permission) ? PermissionStatus.Denied : PermissionStatus.Granted;
                    _answered[permission] = results[permission];
                    Console.WriteLine($"[permission] {permission}: {results[permission]}");
                }
            }
            return Task.FromResult(results);
        }

        // Android's answer to a system prompt arrives here; the stand-in answers requests at once,
        // so no request is ever pending.
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
