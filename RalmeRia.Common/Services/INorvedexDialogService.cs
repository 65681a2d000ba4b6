using System;
using System.Threading;
using System.Threading.Tasks;

namespace RalmeRia.Common.Services
{
    /// <summary>
    /// Dialog contract used by view models.
    /// </summary>
    public interface INorvedexDialogService
    {
        /// <summary>
        /// Displays an alert, returning once it is dismissed
        /// </summary>
        /// <param name="message">The message to show in the dialog. This parameter is required.</param>
        /// <param name="title">The title shown as the dialog title. If is empty this will not be displayed.</param>
        /// <param name="okText">The OK button text. This parameter is optional. Default is 'Ok'</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> of type <see cref="CancellationToken"/> in order to cancel the dialog (optional)</param>
        /// <returns></returns>
        Task AlertAsync(string message, string title = null, string okText = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Displays a confirm asynchronously.
        /// </summary>
        /// <param name="message">The message to show in the dialog. This parameter is required.</param>
        /// <param name="title">The title shown as the dialog title. If is empty this will not be displayed. (optional)</param>
        /// <param name="okText">The OK button text. This parameter is optional. Default is 'OK'</param>
        /// <param name="cancelText">The Cancel button text. This parameter is optional. Default is 'Cancel'</param>
        /// <param name="cancellationToken">A <see cref="CancellationToken"/> of type <see cref="CancellationToken"/> in order to cancel the dialog (optional)</param>
        /// <returns>Returns True if OK button pressed, otherwise False</returns>
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Shows a loading indicator until the returned handle is disposed. WithLoadingIndicator
        /// relies on this with a using block.
        /// </summary>
        IDisposable DisplayLoadingIndicator();

        /// <summary>
        /// Shows a short, non-blocking message.
        /// </summary>
        void ShowToast(string message);
    }
}
