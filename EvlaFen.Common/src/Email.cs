/*
 * Sends one HTML email over SMTP. Server, port, SSL flag and sender come from appSettings, and the
 * login comes from the caller.
 */
using System.Net;
using System.Net.Mail;
using System.Configuration;

namespace EvlaFen.Common
{
    public class Email
    {
        public static void SendEmail(string destinationEmail, string subject, string body, string credentialsUsername, string credentialsPassword)
        {
            // int.Parse throws when the port setting is missing or not a number, before any
            // connection is tried. SSL is on only for the exact lower-case text "true".
            using (var smtp = new SmtpClient
                           {
                               Host = ConfigurationManager.AppSettings["emailSmtpServerName"],
                               Port = int.Parse(ConfigurationManager.AppSettings["emailSmtpServerPort"]),
                               EnableSsl = (ConfigurationManager.AppSettings["emailSmtpServerUseSsl"] == "true"),
                               DeliveryMethod = SmtpDeliveryMethod.Network,
                               UseDefaultCredentials = false,
                               Credentials = new NetworkCredential(credentialsUsername, credentialsPassword),
                               Timeout = 20000
                           })
            using (MailMessage mail = new MailMessage(new MailAddress(ConfigurationManager.AppSettings["emailSenderAddress"], ConfigurationManager.AppSettings["emailSenderName"]), new MailAddress(destinationEmail, ""))
                                      {
                                          IsBodyHtml = true,
                                          Subject = subject,
                                          Body = body
                                      })
            {
                // Blocks until the server accepts the message or the send fails, and failures
                // surface as exceptions. The using blocks dispose both the message and the client
                // either way.
                smtp.Send(mail);
            }
        }
    }
}
