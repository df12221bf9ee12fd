/*
 * Runs the this-property search on a background task while the current activity waits on it. The
 * activity receives a waiting message, an error message and the cancellation source, and any
 * exceptions are logged.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ZENDENIX.Mobile.Droid
{
    public class ThisPropertyIntentCommand : IIntegrationIntentCommand
    {
        public void Execute()
        {
            CancellationTokenSource cts = new CancellationTokenSource();

            ApplicationContext.Activity.WaitForTask(TaskActionsDroid.LogExceptions(
                Task.Run(async () =>
                {
                    await PropertySearchHelper.ExecuteThisPropertyResultsAsync();
                }, cts.Token)),
                waitMessage: "Searching...",
                errorMessage: "Error retrieving search results",
                cancellationTokenSource: cts);
        }
    }
}
