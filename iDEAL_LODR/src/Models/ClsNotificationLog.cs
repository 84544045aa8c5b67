/*
 * Holds one notification log row, plus the dropdown lists a page needs to filter such rows, and
 * builds rows from an XML file. LoadFromXml reads every Event element, copies its attributes into
 * a new instance and takes DTC from that event's Created action. StatusText turns the numeric
 * Status into a display label.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using WelmeTro.Models;

namespace iDEAL_LODR.Models
{
    public class ClsNotificationLog : ClsMasterModel
    {
        /// <summary>
        /// Typed as the class itself, so one instance can carry many log rows next to the
        /// department and event lists.
        /// </summary>
        public List<ClsNotificationLog> PropPubNotificationLog { get; set; }

        public List<SelectListItem> PropPubDepartments { get; set; }

        public List<SelectListItem> PropPubEvents { get; set; }

        public string Department { get; set; }
        public string Event { get; set; }
        public string EventTrigger { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string CC { get; set; }
        public int Status { get; set; } // Numeric status code, e.g., 1 = "Sent", 5 = "Failed"

        /// <summary>
        /// Only 0, 1 and 5 have labels: Status 1 reads Sent, while 2 or -1 read Unknown.
        /// </summary>
        public string StatusText
        {
            get
            {
                return Status switch
                {
                    0 => "In Queue",
                    1 => "Sent",
                    5 => "Failed",
                    _ => "Unknown"           // Default case for undefined status codes
                };
            }
        }

        /// <summary>
        /// Set to DateTime.MinValue by LoadFromXml when an event has no Created action.
        /// </summary>
        public DateTime DTC { get; set; }

        // Method for deserialization
        public static List<ClsNotificationLog> LoadFromXml(string filePath)
        {
            // The list is returned only after every event is read; a missing file, malformed XML
            // or a non-integer CurrentStatus throws and nothing is returned.
            List<ClsNotificationLog> notificationLogs = new List<ClsNotificationLog>();

            // Load the XML file
            XDocument doc = XDocument.Load(filePath);

            // Descendants finds Event elements at any depth; a document with none gives an empty
            // list. Absent attributes become null, a missing CurrentStatus becomes 0, and only the
            // first Action named Created is used.
            foreach (var eventElement in doc.Descendants("Event"))
            {
                // Locate the "Created" action if it exists
                var createdAction = eventElement.Elements("Action")
                                                .FirstOrDefault(a => a.Attribute("Name")?.Value == "Created");

                // Add notification log data to the collection
                notificationLogs.Add(new ClsNotificationLog
                {
                    Event = eventElement.Attribute("Name")?.Value,
                    EventTrigger = eventElement.Attribute("TargetedEvent")?.Value,
                    From = eventElement.Attribute("From")?.Value,
                    To = eventElement.Attribute("RecipientsEmailId")?.Value,
                    CC = eventElement.Attribute("RecipientsInCC")?.Value,
                    Status = int.Parse(eventElement.Attribute("CurrentStatus")?.Value ?? "0"),
                    DTC = createdAction != null ? DateTime.Parse(createdAction.Attribute("TimeStamp")?.Value) : DateTime.MinValue
                });
            } 

            return notificationLogs;
        }
    }
}
