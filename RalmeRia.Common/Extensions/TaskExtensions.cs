/*
 * These extensions keep the dialog service's loading indicator up while a task is awaited, for
 * tasks with or without a result.
 */
using System.Threading.Tasks;
using RalmeRia.Common.Services;

namespace RalmeRia.Common.Extensions
{
    public static class TaskExtensions
    {
        public static async Task<TResult> WithLoadingIndicator<TResult>(this Task<TResult> task,
            INorvedexDialogService dialogService)
        {
            // The using block disposes the indicator when the await completes or throws, so a
            // faulted task still hides it.
            using (dialogService.DisplayLoadingIndicator())
            {
                return await task;
            }
        }

        public static async Task WithLoadingIndicator(
            this Task task,
            INorvedexDialogService dialogService)
        {
            using (dialogService.DisplayLoadingIndicator())
            {
                await task;
            }
        }
    }
}
