/*
 * Sends one notification email per Send call over SMTP and returns the outcome as a string whose
 * prefix tells the caller what happened: NO_RETRY for bad input or missing settings, ERROR for a
 * failed send, SUCCESS otherwise. Send may first write a text copy of the email to disk. It then
 * validates the EmailData and loads server and sender settings into the two instance fields. Only
 * after that does it build the MailMessage, add the CC list and any attachments whose extension
 * maps to a MIME type, and hand the message to SmtpClient.
 */
using LODRNotificationFileIO;
using CommonClass;
using System.Net;
using System.Net.Mail;
using Serilog;

namespace LODRNotificationService
{
    public class EmailProcessorModel
    {
        /// <summary>
        /// Both are null until ReadSettingFromConfig runs, and each Send call replaces them with
        /// new objects built from config, so no values carry over between calls.
        /// </summary>
        private SmtpServerData smtpServerSettings;
        private EmailSenderData emailSenderSettings;

        private readonly ILogger _logger = Serilog.Log.ForContext<EmailProcessorModel>();

        /// <summary>
        /// Lookup uses the default case-sensitive string comparer, so "report.HTML" finds no entry;
        /// files with any other extension are left off the message rather than rejected.
        /// </summary>
        private readonly Dictionary<string, string> SupportedFileTypes = new Dictionary<string, string>()
        {
            { ".html", "text/html" },
            { ".zip", "application/zip" },
            { ".xml", "application/xml" }
        };

        public EmailProcessorModel()
        {
            _logger.Debug("Inside EmailProcessorModel() constructor.");
        }

        /// <summary>
        /// Returns an empty string when the data is valid. Otherwise it returns either the single
        /// NO_RETRY reason for a missing subject or recipient, or every problem found in
        /// attachments, recipients and CC joined together.
        /// </summary>
        private string ValidateInput(EmailData emailData)
        {
            _logger.Debug("Inside ValidateInput() method.");
            string invalidReason = string.Empty;

            if (string.IsNullOrEmpty(emailData.Subject) || string.IsNullOrEmpty(emailData.RecipientsEmailId))
            {
                // Do not implement retry logic since we can never set subject or recepientid as empty.
                _logger.Warning("Either Subject or RecipientsEmailId is null or empty.");
                return "NO_RETRY: Either Subject or RecipientsEmailId is null or empty. ";
            }

            //Validate attchment file exists or not
            if (!string.IsNullOrEmpty(emailData.AttachmentsLocation))
            {
                // Each comma-separated piece is checked as a path exactly as written, with no
                // trimming.
                string[] files = emailData.AttachmentsLocation.Split(',');

                foreach (string file in files)
                {
                    if (!File.Exists(file))
                    {
                        invalidReason += "Unable to find file " + file + ". ";
                    }
                }
            }

            string[] receipantsEmail = emailData.RecipientsEmailId.Split(',');
            foreach (string email in receipantsEmail)
            {
                if (string.IsNullOrWhiteSpace(email))
                {
                    invalidReason += "RecipientsEmailId contains either white space or empty email id between commas. ";
                }
            }
            if (!string.IsNullOrEmpty(emailData.RecipientsInCC))
            {
                string[] CCs = emailData.RecipientsInCC.Split(',');

                foreach (string cc in CCs)
                {
                    if (string.IsNullOrWhiteSpace(cc))
                    {
                        invalidReason += "RecipientsEmailId contains either white space or empty email id between commas. ";
                    }
                }
            }
            _logger.Debug("Returning from ValidateInput() method.");
            return invalidReason;
        }

        /// <summary>
        /// Returns the MIME type for the file's extension, or an empty string, which Send treats as
        /// "skip this attachment". For example, "out/report.zip" gives ".zip" and
        /// "application/zip", while a name with no extension gives "" and no match.
        /// </summary>
        private string GetContentType(string fileName)
        {
            _logger.Debug("Inside GetContentType() method.");
            string extension = Path.GetExtension(fileName);
            if (!SupportedFileTypes.TryGetValue(extension, out var mimeType))
            {
                _logger.Warning("Ignoring file as unsupported file type. FileName={file}", fileName);
            }

            _logger.Debug("Returning from GetContentType() method.");
            // TryGetValue leaves mimeType null on a miss, hence the fallback.
            return mimeType ?? string.Empty;
        }

        /// <summary>
        /// Returns an empty string on success or a NO_RETRY reason. Either way the two settings
        /// fields are replaced first, and the config values overwrite the SmtpServerData
        /// constructor defaults.
        /// </summary>
        private string ReadSettingFromConfig()
        {
            _logger.Debug("Inside ReadSettingFromWebConfig() method.");
            smtpServerSettings = new SmtpServerData();
            emailSenderSettings = new EmailSenderData();

            smtpServerSettings.ServerAddress = Config.Get("SmtpServerAddress") ?? string.Empty;
            // Text that Convert cannot parse, such as a non-numeric port or a flag other than
            // true/false, throws FormatException, which is caught neither here nor in Send.
            smtpServerSettings.ServerPort = Convert.ToInt32(Config.Get("SmtpPortNo"));
            smtpServerSettings.EnableSsl = Convert.ToBoolean(Config.Get("EnableSsl"));
            smtpServerSettings.UseDefaultCredentials = Convert.ToBoolean(Config.Get("UseDefaultCredentials"));
            smtpServerSettings.DisableCredentials = Convert.ToBoolean(Config.Get("DisableCredentials"));
            if (string.IsNullOrEmpty(smtpServerSettings.ServerAddress))
            {
                _logger.Warning("Mail server settings is null or empty and so returning from ReadSettingFromWebConfig() method.");
                return "NO_RETRY: Mail server settings is null or empty";
            }

            emailSenderSettings.UserEmailId = Config.Get("SenderEmailId") ?? string.Empty;
            emailSenderSettings.UserPassword = Config.Get("SenderEmailPwd") ?? string.Empty;
            // A password is required only when credentials are in use; with DisableCredentials
            // true, the sender address alone is enough.
            if (string.IsNullOrEmpty(emailSenderSettings.UserEmailId) || (!smtpServerSettings.DisableCredentials && string.IsNullOrEmpty(emailSenderSettings.UserPassword)))
            {
                _logger.Warning("Email sender settings is null or empty and so returning from ReadSettingFromWebConfig() method.");
                return "NO_RETRY: Email sender settings is null or empty";
            }

            _logger.Debug("Returning from ReadSettingFromWebConfig() method.");
            return string.Empty;
        }

        /// <summary>
        /// returnName only names the optional print file and has no effect on the email sent.
        /// </summary>
        public string Send(EmailData emailData, string returnName)
        {
            _logger.Information("Inside EmailProcessor.Send() method.");
            if (emailData == null)
            {
                _logger.Error("Received EmailData as null so throwing exception.");
                throw new ArgumentNullException("NO_RETRY: EmailData received as null. Can't be able to process further in EmailProcessorModel.");
            }

            string printEmailToFile = Config.Get("PrintEmailToFile") ?? string.Empty;
            // Any casing of "true" turns printing on. It runs before validation, so rejected
            // emails are written out too, and its own failures never stop the send.
            if (!string.IsNullOrWhiteSpace(printEmailToFile) && printEmailToFile.ToLower() == "true")
            {
                PrintEmailToFile(emailData, returnName);
            }

            var printInvalidReason = ValidateInput(emailData);
            if (!string.IsNullOrEmpty(printInvalidReason))
            {
                // The early subject/recipient reason already starts with NO_RETRY, so it gets the
                // prefix twice; the result still begins with NO_RETRY.
                printInvalidReason = "NO_RETRY: " + printInvalidReason; // This is validation failure so donot retry.
                _logger.Warning("Input validation failed so returning from Send() method. {reason} {@emailData}", printInvalidReason, emailData);
                return printInvalidReason;
            }

            printInvalidReason = ReadSettingFromConfig();
            if (!string.IsNullOrEmpty(printInvalidReason))
            {
                _logger.Warning("Failed to retrieve server or sender settings from AppSettings so returning from Send() method.");
                return printInvalidReason;
            }

            _logger.Debug("EmailData received is {@emailData}", emailData);

            // The recipients string is passed whole because MailMessage accepts a comma-separated
            // address list here. A malformed address throws out of Send, since this is outside the
            // try block. Disposing the message also disposes its attachments.
            using (MailMessage message = new MailMessage(emailSenderSettings.UserEmailId, emailData.RecipientsEmailId))
            {
                _logger.Debug("MailMessage is being created.");
                string mimeType = string.Empty;

                message.Subject = emailData.Subject;
                message.Body = emailData.MessageBody;
                message.IsBodyHtml = emailData.IsBodyHtml;

                if (!string.IsNullOrEmpty(emailData.AttachmentsLocation))
                {
                    string[] fileLocations = emailData.AttachmentsLocation.Split(',');
                    foreach (string fileLocation in fileLocations)
                    {
                        // ValidateInput has already confirmed that each file exists; only the
                        // extension decides whether it is attached.
                        mimeType = GetContentType(fileLocation);
                        if (!string.IsNullOrEmpty(mimeType))
                        {
                            Attachment attachment = new Attachment(fileLocation, mimeType);
                            message.Attachments.Add(attachment);
                        }
                    }
                    _logger.Debug("Attachments(location part) are added to MailMessage.");
                }

                if (!string.IsNullOrEmpty(emailData.RecipientsInCC))
                {
                    string[] ccList = emailData.RecipientsInCC.Split(',');
                    foreach (string cc in ccList)
                    {
                        message.CC.Add(cc);
                    }
                    _logger.Debug("CC list is added to MailMessage.");
                }

                // Reset so that the returned value reflects only the send attempt below.
                printInvalidReason = string.Empty;
                using (SmtpClient smpt = new SmtpClient(smtpServerSettings.ServerAddress, smtpServerSettings.ServerPort))
                {
                    // These client settings follow the EnableSsl and UseDefaultCredentials values
                    // read from config; the sender's credentials are given unless DisableCredentials.
                    smpt.UseDefaultCredentials = smtpServerSettings.UseDefaultCredentials;
                    smpt.EnableSsl = smtpServerSettings.EnableSsl;
                    // Credentials is assigned after UseDefaultCredentials because that setter
                    // overwrites Credentials, so the explicit login set here is the one that takes
                    // effect.
                    if (!smtpServerSettings.DisableCredentials)
                    {
                        smpt.Credentials = new NetworkCredential(emailSenderSettings.UserEmailId, emailSenderSettings.UserPassword);
                    }

                    try
                    {
                        _logger.Information("Before Smtp send method. {@message}", message);
                        smpt.Send(message);
                        _logger.Debug("After Smtp send method.");
                        printInvalidReason = "SUCCESS: Email sent successfully.";
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Failed to send email: " + ex.Message);
                        // Only exceptions from the SMTP send become an ERROR result; failures
                        // earlier in the method propagate to the caller.
                        printInvalidReason = "ERROR: " + ex.Message; // Provide retry for all exceptions.
                    }
                }
            }

            _logger.Debug("Returning from Send() method.");
            return printInvalidReason;
        }

        /// <summary>
        /// Writes a plain-text copy of the recipients, subject and body; attachments are not
        /// recorded.
        /// </summary>
        private void PrintEmailToFile(EmailData emailData, string returnName)
        {
            try
            {
                _logger.Information("Inside PrintEmailToFile().");
                if (string.IsNullOrEmpty(returnName))
                {
                    returnName = "No-ReturnName";
                }
                // RepositoryPath is joined without a separator, so it must end with one:
                // "C:/repo/" yields "C:/repo/Logger/EmailPrint/" followed by the EmailType text.
                var folderPath = Config.Get("RepositoryPath") + @"Logger/EmailPrint/" + emailData.EmailType.ToString();
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                // Creates one file per call, named with returnName plus a local timestamp down to
                // hundredths of a second and a .txt extension.
                using (StreamWriter sw = new StreamWriter(Path.Combine(folderPath, returnName + DateTime.Now.ToString("-ddMMMyyy-HH-mm-ss-ff") + ".txt")))
                {
                    sw.WriteLine("To: {0}", emailData.RecipientsEmailId);
                    sw.WriteLine("Cc: {0}", emailData.RecipientsInCC);
                    sw.WriteLine("Subject: {0}", emailData.Subject);
                    sw.WriteLine("IsBodyHtml: {0}", emailData.IsBodyHtml.ToString());
                    sw.WriteLine("Messagebody:");
                    sw.WriteLine(emailData.MessageBody);
                    sw.Flush();
                }
                System.Threading.Thread.Sleep(50);

                _logger.Information("Returning from PrintEmailToFile().");
            }
            catch (Exception ex)
            {
                // Ignoring exception as this is not related to email processing logic.
                _logger.Warning(ex, "Exception while writing email details to file. {@EmailData}", emailData);
            }
        }
    }
}
