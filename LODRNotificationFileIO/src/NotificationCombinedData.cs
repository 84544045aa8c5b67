/*
 * Plain data holders for the notification queue. NotificationData carries the inputs that
 * NotificationIO packs into a stored Event entry. EmailData carries what the reader copies back
 * out of a pending entry. NotificationUpdateData describes one status change together with the
 * Action record that is appended to that entry.
 */
namespace LODRNotificationFileIO
{
    public class NotificationCombinedData
    {
        public string? Name;
        public NotificationUpdateData notificationUpdateData;
        public NotificationData notificationData;

        public NotificationCombinedData() { }
    }

    public class NotificationData
    {
        public NotificationType NType { get; set; }
        public string RecipientsEmailId { get; set; }
        public string RecipientsInCC { get; set; }
        public string Subject { get; set; }
        public string MessageBody { get; set; }
        public bool IsBodyHtml { get; set; }
        public string AttachmentsLocation { get; set; }
        public string SubmittedBy { get; set; }
        public string ApproveRejectBy { get; set; }
        public string UploadedBy { get; set; }
        public string ReturnId { get; set; }
        public string NotificationDateTime { get; set; }
        public string Comments { get; set; }
        public string Note { get; set; }
        public string From { get; set; }
        public string DepartmentId { get; set; }
        public string eventTriggered { get; set; }

        public NotificationData() { }
    }

    public class NotificationUpdateData
    {
        /// <summary>
        /// Matched against the Event entry's Id attribute; when no entry has this Id, the update
        /// returns a NotFound message and saves nothing.
        /// </summary>
        public ulong Id { get; set; }
        /// <summary>
        /// Written as is into CurrentStatus; the reader only returns entries whose status is 0, 2
        /// or 3.
        /// </summary>
        public ushort CurrentStatus { get; set; }
        public string ActionName { get; set; }
        public string TimeStamp { get; set; }
        public string Description { get; set; }

        public NotificationUpdateData() { }
    }

    public class EmailData
    {
        public NotificationType EmailType { get; set; }
        public string Subject { get; set; }
        public string MessageBody { get; set; }
        public bool IsBodyHtml { get; set; }
        public string RecipientsEmailId { get; set; }
        public string RecipientsInCC { get; set; }
        public string AttachmentsLocation { get; set; }

        public EmailData() { }
    }
}
