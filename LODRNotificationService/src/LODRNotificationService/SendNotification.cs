namespace LODRNotificationService
{
    using System;
    using LODRNotificationFileIO;
    using Serilog;
    using System.Linq;
    using System.Xml.Linq;
    using CommonClass;
    using System.Collections.Generic;

    internal class SendNotification
    {
        private readonly ILogger _logger = Log.ForContext<SendNotification>();
        private readonly string emailFormatFileWithPath;
        private readonly bool isNotificationEnabled;

        public SendNotification()
        {
            emailFormatFileWithPath = Config.Get("RepositoryPath") + Config.Get("XmlDataBasePath") + "EmailFormats.xml";
            // Convert.ToBoolean accepts only "true"/"false" text, ignoring case, so any other
            // non-null value throws while the object is being built.
            isNotificationEnabled = Convert.ToBoolean(Config.Get("IsNotificationEnabled"));
        }

        public string SendEmailNotification(EmailData emailData)
        {
            // This check runs before the null check, so while sending is disabled even a null
            // emailData gets the disabled report.
            if (!this.isNotificationEnabled)
            {
                _logger.Debug("SendEmailNotification(): IsNotificationEnabled == false.");
                return "NO_RETRY: IsNotificationEnabled == false.";
            }

            _logger.Debug("Inside SendEmailNotification()");
            // This default is also returned when PrepareEmailContent returns false because no
            // template matched.
            string returnReport = "NO_RETRY: emailData is null or has issues.";
            if (null == emailData)
            {
                _logger.Error("Received emailData as null");
                return returnReport;
            }
            try
            {
                string returnName = string.Empty;
                if (PrepareEmailContent(emailData, ref returnName))
                {
                    EmailProcessorModel emailProcessor = new EmailProcessorModel();
                    returnReport = emailProcessor.Send(emailData, returnName);
                }
            }
            catch (Exception ex)
            {
                this._logger.Error(ex, "Exception occured while calling EmailProcessorModel.Send().");
                returnReport = "NO_RETRY: An exception occured while calling EmailProcessorModel.Send().";
            }

            _logger.Debug("Returning from SendEmailNotification()");
            return returnReport;

        }

        /// <summary>
        /// Replaces MessageBody and Subject on the caller's emailData with the filled template. It
        /// also sets IsBodyHtml and passes the ReturnName entry back out through returnName.
        /// </summary>
        private bool PrepareEmailContent(EmailData emailData, ref string returnName)
        {
            _logger.Debug($"Inside {nameof(PrepareEmailContent)}()");
            // MessageBody must look like "Name|Ann;ReturnName|Ops". Entries that do not split into
            // exactly two parts are skipped. A repeated key throws from Add.
            string[] keyValues = emailData.MessageBody.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            foreach (string keyValue in keyValues)
            {
                string[] keyValueArray = keyValue.Split(new char[] { '|' });
                if (2 == keyValueArray.Length)
                {
                    keyValuePairs.Add(keyValueArray[0], keyValueArray[1]);
                }
            }
            if (keyValuePairs.ContainsKey("ReturnName"))
            {
                returnName = keyValuePairs["ReturnName"];
            }

            XDocument xDocument = XDocument.Load(emailFormatFileWithPath);
            // Picks the first Row whose EmailType attribute equals the enum's name, as produced by
            // ToString.
            XElement node = xDocument.Descendants("Row").FirstOrDefault(e => emailData.EmailType.ToString()
                == (e.Attribute("EmailType")?.Value ?? string.Empty));
            if (null == node)
            {
                _logger.Error("Unable to get rquired format for email. Email data received {@EmailData}", emailData);
                return false;
            }
            string subject = node.Element("Subject")?.Value ?? string.Empty;
            string messageBody = node.Element("Body")?.Value ?? string.Empty;

            // Each key replaces "[key]" in both subject and body. For example, Name|Ann turns
            // "Dear [Name]" into "Dear Ann". ReturnName is substituted as well, and placeholders
            // with no matching key stay in the text.
            foreach (KeyValuePair<string, string> item in keyValuePairs)
            {
                subject = subject.Replace("[" + item.Key + "]", item.Value);
                messageBody = messageBody.Replace("[" + item.Key + "]", item.Value);
            }

            // IsBodyHtml defaults to false when the attribute is absent. A value other than true
            // or false throws.
            emailData.IsBodyHtml = bool.Parse(node.Attribute("IsBodyHtml")?.Value ?? "false");
            emailData.MessageBody = messageBody;
            emailData.Subject = subject;
            _logger.Debug($"Email content prepared successfully. {{@EmailData}}", emailData);
            _logger.Debug($"Returning from {nameof(PrepareEmailContent)}()");
            return true;
        }

    }
}
