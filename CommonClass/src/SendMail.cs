using System.Linq;
using System.Net.Mail;

namespace CommonClass
{
    //it sends mail to user
    public class SendMail
    {
        public static void SendMailMessage(string from, string to, string bcc, string cc, string subject, string body)
        {
            // Instantiate a new instance of MailMessage
            MailMessage mailMessage = new MailMessage();
            // Set the sender address of the mail message
            mailMessage.From = new MailAddress(from);
            // Set the recepient address of the mail message
            mailMessage.To.Add(new MailAddress(to));
            // Check if the bcc value is null or an empty string

            if ((bcc != null) && (bcc != string.Empty))
            {
                // Set the Bcc address of the mail message
                mailMessage.Bcc.Add(new MailAddress(bcc));

            }

            // Check if the cc value is null or an empty value
            if ((cc != null) && (cc != string.Empty))
            {
                // Set the CC address of the mail message
                mailMessage.CC.Add(new MailAddress(cc));

            }

            // Set the subject of the mail message
            mailMessage.Subject = subject;

            // Set the body of the mail message
            mailMessage.Body = body;

            // Set the format of the mail message body as plain text
            mailMessage.IsBodyHtml = false;

            // Set the priority of the mail message to normal
            mailMessage.Priority = MailPriority.Normal;

            // Instantiate a new instance of SmtpClient
            SmtpClient smtpClient = new SmtpClient();
            // Send the mail message
            smtpClient.Send(mailMessage);
        }
    }
}
