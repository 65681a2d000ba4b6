/*
 * Checks a permission through the cross-platform permissions plugin and requests it when it is not
 * already granted, first showing the justification through the injected dialog service if the
 * plugin says a rationale is due. The Bluetooth check hands off to the general check with
 * location-when-in-use on every platform except iOS.
 */
using System;
using System.Threading.Tasks;
using RalmeRia.Common.Services;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;

namespace RalmeRia.Services.Implementations
{
    public class PermissionService : IPermissionService
    {
        private readonly INorvedexDialogService _dialogService;

        public PermissionService(INorvedexDialogService dialogService)
        {
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
        }

        public async Task<bool> EnsureHasBluetoothPermissions(string justificationText, string justificationTitle)
        {
            // On iOS this resolves true without any prompt; on other platforms the result is
            // whatever the location-when-in-use check yields.
            return DeviceInfo.Platform == DevicePlatform.iOS ||
                   await EnsureHasPermissions(Permission.LocationWhenInUse, justificationText, justificationTitle);
        }

        public async Task<bool> EnsureHasPermissions(Permission permission, string justificationText, string justificationTitle)
        {
            if (await CrossPermissions.Current.CheckPermissionStatusAsync(permission) == PermissionStatus.Granted)
            {
                // The user already has granted permission, thus we're done
                return true;
            }

            // The alert is awaited, so the justification is dismissed before the system prompt
            // appears.
            if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(permission))
            {
                // The user previously denied the permission, we'll show a message why we need this permission 
                await _dialogService.AlertAsync(justificationText, justificationTitle);
            }

            // Request the permission
            var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { permission });
            // A result map that lacks the requested permission counts as denied rather than
            // throwing.
            return results.ContainsKey(permission) && results[permission] == PermissionStatus.Granted;
        }
    }
}
