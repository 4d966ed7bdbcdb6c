/*
 * Delays that end quietly on cancellation instead of throwing, so awaiting them completes either
 * way and callers must check the token themselves.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RALDATIA.Common.Extensions
{
    public static class TaskExtensions
    {
        public static async Task DelayWithTry(int millisecondsDelay, CancellationToken cancellationToken)
        {
            try
            {
                // Task.Delay signals cancellation with TaskCanceledException, which the catch
                // below discards.
                await Task.Delay(millisecondsDelay, cancellationToken);
            }
            catch (TaskCanceledException) { }
        }

        public static async Task DelayWithTry(TimeSpan delay, CancellationToken cancellationToken)
        {
            try
            {
                await Task.Delay(delay, cancellationToken);
            }
            catch (TaskCanceledException) { }
        }
    }
}
