/*
 * Drains queued email notifications: reads them through NotificationIO, sends each with
 * SendNotification, and writes back a status derived from the text of the send response. Entries
 * whose response is empty get no update, and each sent entry is followed by a short pause before
 * the next.
 */
using System;
using Serilog;

using LODRNotificationFileIO;


namespace LODRNotificationService
{
    internal class NotificationProcess
    {
        private readonly ILogger _logger = Log.ForContext<NotificationProcess>();


        public NotificationProcess()
        { }

        /// <summary>Method to execute notification related background task</summary>
        public void ExecuteNotificationTask()
        {
            try
            {
                NotificationIO notificationIO = new NotificationIO();

                var notificationDictionary = notificationIO.ReadNotificationFromFileThreadSafe();

                // An empty dictionary ends the run early; a null one falls through and is iterated
                // below as an empty dictionary, so nothing is sent.
                if (notificationDictionary != null && notificationDictionary.Count < 1)
                {
                    _logger.Information("Returned from notification event detection. There is no event to process.");
                    return;
                }

                _logger.Debug("Total no of action data from xml = {Count}.", notificationDictionary?.Count);


                string sResponse = string.Empty;
                NotificationUpdateData updateData;
                foreach (var action in notificationDictionary??new System.Collections.Generic.Dictionary<ulong, EmailData>())
                {
                    // The response is free text whose prefixes decide the recorded status in
                    // UpdateXmlData.
                    sResponse = new SendNotification().SendEmailNotification(action.Value);

                    if (string.IsNullOrEmpty(sResponse))
                    {
                        _logger.Warning("Returned from send email task but there is no content in response to update xml file.");
                        continue;
                    }

                    updateData = UpdateXmlData(action.Key, sResponse);
                    notificationIO.UpdateNotificationStatusThreadSafe(updateData);

                    // suspend processing thread for a while, let CPU run other more important threads first.
                    System.Threading.Tasks.Task.Delay(200).Wait();
                }
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex, "Unhandeled exception caught in ExecuteNotificationTask().");
            }
        }

        /// <summary>Update the xml related to action, based on processed events.</summary>
        private NotificationUpdateData UpdateXmlData(ulong key, string sResponse)
        {
            // Checks prefixes in a fixed order: SUCCESS:, then NO_RETRY:, then MAY_RETRY: only
            // with "timed out", then a bare RETRY:; anything else is rewritten to start with
            // NO_RETRY: and marked 5.
            NotificationUpdateData notificationUpdateData = new NotificationUpdateData();
            notificationUpdateData.Id = key;
            notificationUpdateData.ActionName = "Email Sent";

            notificationUpdateData.TimeStamp = DateTime.Now.ToString();

            if (!string.IsNullOrEmpty(sResponse))
            {
                if (sResponse.Contains("SUCCESS:"))
                {
                    notificationUpdateData.CurrentStatus = 1; // NotificationSent
                }
                else if (sResponse.Contains("NO_RETRY:"))
                {
                    notificationUpdateData.CurrentStatus = 5; // NotificationUnSent
                }
                else if (sResponse.Contains("MAY_RETRY:") && sResponse.Contains("timed out"))
                {
                    notificationUpdateData.CurrentStatus = 3; // NotificationError
                }
                else if (sResponse.Contains("RETRY:") && !sResponse.Contains("_RETRY:"))
                {
                    notificationUpdateData.CurrentStatus = 3; // NotificationError
                }
                else
                {
                    // Any other unhandled exceptions
                    if (sResponse.Contains("MAY_RETRY:"))
                    {
                        sResponse = sResponse.Replace("MAY_RETRY:", "NO_RETRY:");
                    }
                    else
                    {
                        sResponse = "NO_RETRY: " + sResponse;
                    }
                    notificationUpdateData.CurrentStatus = 5; // NotificationUnSent
                }

                notificationUpdateData.Description = sResponse;
            }
            else
            {
                notificationUpdateData.CurrentStatus = 5; // NotificationUnSent
                notificationUpdateData.Description = "NO_RETRY: Response returned as NULL, so don't have detailed reason.";
            }

            _logger.Debug("Returning from after updating data based on response received. {@UpdateData}", notificationUpdateData);
            return notificationUpdateData;
        }
    }
}
