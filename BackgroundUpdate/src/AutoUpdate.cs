/*
 * Runs as a scheduled background agent: when a network is available it starts an asynchronous
 * update request, otherwise it reports completion to the scheduler straight away.
 */
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Net.NetworkInformation;

namespace BackgroundUpdate
{
    public class AutoUpdate : ScheduledTaskAgent
    {
        public AutoUpdate()
        {
        }

        protected override void OnInvoke(ScheduledTask task)
        {
            if (DeviceNetworkInformation.IsNetworkAvailable)
            {
                UpdateTile.AppUpdateInfoProxy appUpdateInfo = new UpdateTile.AppUpdateInfoProxy ();
                // Registered before the request starts, so completion is reported only once the
                // request finishes.
                appUpdateInfo.Completed = () => NotifyComplete ();
                appUpdateInfo.BeginGetUpdate (true);
            }
            else
                NotifyComplete();
        }

        void CompleteAgent()
        {
            base.NotifyComplete();
        }

    }
}
