/*
 * Runs a timer-driven background job that first checks whether the aggregation step is due and
 * then always runs the notification-processing step. StartAsync reads the configuration and starts
 * the timer. Each tick of the timer stops the timer, optionally runs NotificationAggregator, and
 * then runs NotificationProcess before restarting the timer, so runs never overlap.
 * CanAggregatorProcessRun controls how often aggregation happens. It keeps a last-run timestamp
 * and an interval in hours in an XML file, and it rewrites that timestamp whenever it allows a
 * run.
 */
namespace LODRNotificationService
{
    using System;
    using System.Timers;
    using System.Xml.Linq;
    using Microsoft.Extensions.Hosting;
    using Serilog;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using CommonClass;

    public class NotificationService : BackgroundService
    {
        private readonly ILogger _logger = Log.ForContext<NotificationService>();
        /// <summary>
        /// Timer that drives every cycle. It runs once shortly after start and then waits the
        /// configured interval between cycles.
        /// </summary>
        private System.Timers.Timer notificationTimer;
        /// <summary>
        /// Milliseconds to wait between cycles. The value comes from NotificationSrvRunInterval and
        /// defaults to 3600000 (one hour) when that setting is not a number.
        /// </summary>
        private double notificationSrvRunInterval;
        private string aggregatorRunDetailsFileWithPath;

        /// <summary>
        /// All work is timer-driven, so this method has nothing to await.
        /// </summary>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
        }
        public override Task StartAsync(CancellationToken cancellationToken)
        {
            try
            {
                _logger.Debug("Inside StartAsync() method.");
                // Builds the path by plain string concatenation, so XmlDataBasePath must end with
                // a path separator.
                aggregatorRunDetailsFileWithPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "AggregatorRunDetails.xml";
                if (!Double.TryParse(Config.Get("NotificationSrvRunInterval"), out notificationSrvRunInterval))
                {
                    notificationSrvRunInterval = 3600000;
                }

                this.notificationTimer = new System.Timers.Timer();
                // The first tick fires after 2 seconds rather than a full interval. The tick
                // handler then switches the timer to the configured interval.
                this.notificationTimer.Interval = 2000; 
                this.notificationTimer.Elapsed += new
                System.Timers.ElapsedEventHandler(OnNotificationElapsedEvent);
                this.notificationTimer.Start();
            }
            catch (Exception ex)
            {
                // A configuration or timer failure is only logged. The host still starts, possibly
                // without a running timer.
                _logger.Error(ex, "Unknown error in StartAsync() method.");
            }

            return base.StartAsync(cancellationToken);
        }

        public override Task StopAsync(CancellationToken cancellationToken)
        {
            return base.StopAsync(cancellationToken);
        }

        private void OnNotificationElapsedEvent(object sender, ElapsedEventArgs e)
        {
            // Stopping the timer first means a long cycle cannot overlap the next tick. The next
            // wait is measured from when this cycle finishes.
            this.notificationTimer.Stop();
            this.notificationTimer.Interval = notificationSrvRunInterval;
            if (CanAggregatorProcessRun())
            {
                NotificationAggregator aggregator = new NotificationAggregator();
                aggregator.FindAndProcessNewNotifications();
            }

            // Adds a one-second pause between aggregation and processing.
            Thread.Sleep(1000);
            NotificationProcess process = new NotificationProcess();
            process.ExecuteNotificationTask();
            this.notificationTimer.Start();
        }

        /// <summary>
        /// Returns true when aggregation is due, and records the current time as LastRun before
        /// returning true. For example, with LastRun 10:00 and Interval 24, ticks return false
        /// until 10:00 the next day or later.
        /// </summary>
        private bool CanAggregatorProcessRun()
        {
            try
            {
                // StartAsync sets this path, so an empty value means startup did not reach that
                // point.
                if (string.IsNullOrEmpty(aggregatorRunDetailsFileWithPath))
                {
                    return false;
                }
                XDocument xDocument;
                if (!(File.Exists(aggregatorRunDetailsFileWithPath)))
                {
                    // On first use, creates the file with LastRun set to now and a 24-hour
                    // interval, and allows an immediate run.
                    xDocument = new XDocument(
                        new XDeclaration("1.0", "utf-8", "yes"),
                        new XComment("LastRun will hold date time with format 'dd-MMM-yyy hh:mm:ss tt'" + Environment.NewLine + "Interval will tell aggregator to when to run next and it will have value in hours"),
                        new XElement("Document",
                        new XElement("Row",
                        new XAttribute("LastRun", DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt")),
                        new XAttribute("Interval", 24))));
                    xDocument.Save(aggregatorRunDetailsFileWithPath);
                    return true;
                }

                xDocument = XDocument.Load(aggregatorRunDetailsFileWithPath);
                // Only the first Row is used. A file with no Row, or with a missing or non-numeric
                // attribute, throws and ends up as false.
                string lastRun = xDocument.Descendants("Row").First().Attribute("LastRun").Value;

                int interval = int.Parse(xDocument.Descendants("Row").First().Attribute("Interval").Value);
                // A blank LastRun counts as never having run, so the run is allowed immediately.
                if (string.IsNullOrWhiteSpace(lastRun))
                {
                    xDocument.Descendants("Row").First().SetAttributeValue("LastRun", DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt"));
                    xDocument.Save(aggregatorRunDetailsFileWithPath);
                    return true;
                }
                else if (DateTime.Parse(lastRun).AddHours(interval) <= DateTime.Now)
                {
                    xDocument.Descendants("Row").First().SetAttributeValue("LastRun", DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt"));
                    xDocument.Save(aggregatorRunDetailsFileWithPath);
                    return true;
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex, $"Unknown error inside {nameof(CanAggregatorProcessRun)}().");
            }
            return false;
        }
    }
}
