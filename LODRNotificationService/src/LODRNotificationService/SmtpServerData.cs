/*
 * Holds the SMTP host, port and security flags read from config for one send.
 */
namespace LODRNotificationService
{
    public class SmtpServerData
    {
        public string ServerAddress { get; set; }
        public int ServerPort { get; set; }
        public bool EnableSsl { get; set; }
        public bool DisableCredentials { get; set; }
        public bool UseDefaultCredentials { get; set; }

        /// <summary>
        /// Defaults are no SSL and default credentials with explicit login disabled;
        /// ReadSettingFromConfig overwrites all three.
        /// </summary>
        public SmtpServerData()
        {
            EnableSsl = false;
            DisableCredentials = true;
            UseDefaultCredentials = true;
        }
    }
}
