/*
 * Windows service base that checks the Trace server license, once on demand and then every five
 * minutes. The service stops once the license is found missing or expired. IsLicenseActive is the
 * one-off check. StartLicenseCheckTask hooks the repeating check to a shared timer, which
 * StopLicenseCheckTask or a failed check halts.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Timers;
using LandaRen.Core;
using LandaRen.Core.Utilities;
using Timer = System.Timers.Timer;

namespace Trace.Common.Users
{
    public class TraceLicenseServiceBase : ServiceBase
    {
        private Timer _licenseCheckTimer = new Timer(TimeSpan.FromMinutes(5).TotalMilliseconds);

        public bool IsLicenseActive(string vctWebConnectionString, string serviceName, ApplicationEnum appPath)
        {
            //If we are not licensed, stop
            if (!TraceLicense.IsTraceServerLicensed(vctWebConnectionString))
            {
                Log.LogDetail(appPath, serviceName, "Trace is not licensed; stopping.", null, TraceEventType.Error);
                return false;
            }
            return true;
        }

        public void StartLicenseCheckTask(string vctWebConnectionString, string serviceName, ApplicationEnum appPath)
        {
            // Each call adds another handler to the same timer, so two calls run the check twice
            // per tick. The captured arguments are reused on every tick, and each tick runs on a
            // thread-pool thread.
            _licenseCheckTimer.Elapsed += delegate { CheckForLicenseKillSwitch(vctWebConnectionString, serviceName, appPath);};
            _licenseCheckTimer.Start();
        }

        public void StopLicenseCheckTask()
        {
            _licenseCheckTimer.Stop();
        }

        protected void CheckForLicenseKillSwitch(string vctWebConnectionString, string serviceName, ApplicationEnum appPath)
        {
            //If we are not licensed, stop
            if (!TraceLicense.IsTraceServerLicensed(vctWebConnectionString))
            {
                // The timer is stopped before ServiceBase.Stop so that no later tick starts a
                // second shutdown.
                _licenseCheckTimer.Stop();
                Stop();
                Log.LogDetail(appPath, serviceName, "Trace is no longer licensed; stopping.", null, TraceEventType.Error);
            }
        }
    }
}
