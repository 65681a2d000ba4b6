/*
 * Declares asynchronous permission checks that return whether access ended up granted, given
 * justification text and a title for the user.
 */
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace RalmeRia.Common.Services
{
    public interface IPermissionService
    {
        Task<bool> EnsureHasBluetoothPermissions(string justificationText, string justificationTitle);
        Task<bool> EnsureHasPermissions(Permission permission, string justificationText, string justificationTitle);
    }
}
