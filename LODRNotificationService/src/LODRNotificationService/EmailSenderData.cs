/*
 * Holds the sender address and password that Send uses as the From address and SMTP login.
 */
namespace LODRNotificationService
{
    public class EmailSenderData
    {
        public string UserEmailId { get; set; }
        public string UserPassword { get; set; }
    }
}
