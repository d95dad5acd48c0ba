// Stand-in for the AutoUpdater.NET.Official package (not served here): it reads the update XML
// (item/version, item/url, item/mandatory), reports the result through CheckForUpdateEvent and
// downloads and starts the installer.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace AutoUpdaterDotNET
{
    public enum RemindLaterFormat
    {
        Minutes,
        Hours,
        Days
    }

    public class Mandatory
    {
        public bool Value { get; set; }
    }

    public class UpdateInfoEventArgs : EventArgs
    {
        public Exception Error { get; set; }
        public bool IsUpdateAvailable { get; set; }
        public Mandatory Mandatory { get; set; } = new Mandatory();
        public string CurrentVersion { get; set; }
        public Version InstalledVersion { get; set; }
        public string DownloadURL { get; set; }
    }

    public delegate void CheckForUpdateEventHandler(UpdateInfoEventArgs args);

    public static class AutoUpdater
    {
        /// <summary>
        /// These four settings are stored but never read in this stub, whereas AutoUpdater.NET uses
        /// them for its own remind-later dialog and for error message boxes.
        /// </summary>
        public static bool LetUserSelectRemindLater { get; set; }
        public static RemindLaterFormat RemindLaterTimeSpan { get; set; }
        public static int RemindLaterAt { get; set; }
        public static bool ReportErrors { get; set; }

        public static event CheckForUpdateEventHandler CheckForUpdateEvent;

        /// <summary>
        /// Reads the update XML at url in the background and raises CheckForUpdateEvent on the
        /// caller's thread.
        /// </summary>
        public static void Start(string url)
        {
            var scheduler = SynchronizationContext.Current != null
                ? TaskScheduler.FromCurrentSynchronizationContext()
                : TaskScheduler.Default;
            // If CheckForUpdateEvent has no handler, the result is silently dropped here, whereas
            // AutoUpdater.NET then shows its own update dialog.
            Task.Run(() => Check(url)).ContinueWith(t => CheckForUpdateEvent?.Invoke(t.Result), scheduler);
        }

        private static UpdateInfoEventArgs Check(string url)
        {
            var args = new UpdateInfoEventArgs
            {
                InstalledVersion = Assembly.GetEntryAssembly()?.GetName().Version
            };
            try
            {
                var xml = new XmlDocument();
                using (var client = new WebClient())
                    xml.LoadXml(client.DownloadString(url));
                args.CurrentVersion = xml.SelectSingleNode("item/version")?.InnerText;
                args.DownloadURL = xml.SelectSingleNode("item/url")?.InnerText;
                args.Mandatory.Value = bool.TryParse(xml.SelectSingleNode("item/mandatory")?.InnerText, out var mandatory) && mandatory;
                args.IsUpdateAvailable = args.InstalledVersion != null && new Version(args.CurrentVersion) > args.InstalledVersion;
            }
            catch (Exception e)
            {
                args.Error = e;
            }
            return args;
        }

        /// <summary>
        /// Downloads the installer to a temporary file and starts it.
        /// </summary>
        public static bool DownloadUpdate(UpdateInfoEventArgs args)
        {
            var installer = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(args.DownloadURL).LocalPath));
            using (var client = new WebClient())
                client.DownloadFile(args.DownloadURL, installer);
            Process.Start(new ProcessStartInfo(installer) { UseShellExecute = true });
            return true;
        }
    }
}
