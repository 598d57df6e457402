/*
 * Sends an HTML, UTF-8 email to one recipient through an SMTP client whose SSL flag, port and host
 * come from Settings. The shorter overload forwards with no attachment. Sending is synchronous, so
 * SMTP and address errors reach the caller as exceptions.
 */
using System.Net;
using System.Net.Mail;
using System.Text;
using System.IO;

namespace SELNERIO.ZWave.Web
{
    public class Email
    {
        public static void sendUserEmail(string subject, string body, string sendTo, string sentFromDisplayName, string sentFromEmailAddress)
        {
            // Passes null so no attachment is added.
            sendUserEmail(subject, body, sendTo, sentFromDisplayName, sentFromEmailAddress, null);
        }

        public static void sendUserEmail(string subject, string body, string sendTo, string sentFromDisplayName, string sentFromEmailAddress, Stream attachment)
        {
            // Sends mail through the SMTP server of the settings (port 587 with SSL by default),
            // always from the fixed account, and only the display name comes from the caller.
            var smtp = new SmtpClient()
            {
                Credentials = new NetworkCredential("notifications@mailer.example", "SMTP_PASSWORD_PLACEHOLDER")
            };

            smtp.EnableSsl = SELNERIO.Common.Settings.smtpSsl;
            smtp.Port = SELNERIO.Common.Settings.smtpPort;
            smtp.Host = SELNERIO.Common.Settings.smtpHost;

            var mail = new MailMessage();
            mail.To.Add(sendTo);

            // A non-empty address is added as Reply-To; an empty string skips it.
            if (sentFromEmailAddress != "")
            {
                var replyTo = new MailAddress(sentFromEmailAddress);
                mail.ReplyToList.Add(replyTo);

            }
            mail.From = new MailAddress("notifications@mailer.example", sentFromDisplayName, Encoding.UTF8);
            mail.Subject = subject;
            mail.SubjectEncoding = Encoding.UTF8;
            mail.Body = body;
            mail.BodyEncoding = Encoding.UTF8;
            // Any markup in body is rendered as HTML by mail clients.
            mail.IsBodyHtml = true;

           
            if (attachment != null)
            {
                // The stream is attached under a fixed file name, whatever its content.
                var file = new Attachment(attachment, "InControlLicense.iha");
                mail.Attachments.Add(file);
            }

            // Blocks until the server accepts the message or throws.
            smtp.Send(mail);
        }
    }
}
