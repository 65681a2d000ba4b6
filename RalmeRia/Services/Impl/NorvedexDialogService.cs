/*
 * Passes each dialog request straight to the shared Acr.UserDialogs instance, so view models
 * depend only on INorvedexDialogService.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using RalmeRia.Common.Services;

namespace RalmeRia.Services.Impl
{
    /// <summary>
    /// Shows the view models' dialogs through Acr.UserDialogs.
    /// </summary>
    public class NorvedexDialogService : INorvedexDialogService
    {
        /// <summary>
        /// A null title or null button text leaves the choice to Acr.UserDialogs.
        /// </summary>
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken cancellationToken = default)
        {
            return UserDialogs.Instance.AlertAsync(message, title, okText, cancellationToken);
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null,
            CancellationToken cancellationToken = default)
        {
            // Resolves to true when the OK button is chosen.
            return UserDialogs.Instance.ConfirmAsync(message, title, okText, cancelText, cancellationToken);
        }

        /// <summary>
        /// The loading overlay stays until the caller disposes the returned handle.
        /// </summary>
        public IDisposable DisplayLoadingIndicator()
        {
            return UserDialogs.Instance.Loading();
        }

        public void ShowToast(string message)
        {
            UserDialogs.Instance.Toast(message);
        }
    }
}
