/*
 * Sends e-mail through SMTP. SendEmail uses the account it is given: its host and port, and its
 * user name and password as credentials when a user name is set. The Identity messages of
 * SendAsync go through the SMTP server, sender and credentials that the configuration file's
 * system.net/mailSettings/smtp section names.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Net.Configuration;
using System.Net.Mail;
using System.Threading.Tasks;
using Dravafen.Common.Mail;
using Microsoft.AspNet.Identity;

namespace Dravafen.Automotive.Frame.Mail
{
    public class EmailService : IEmailService
    {
        /// <summary>
        /// Sends synchronously: the message always has the one To address plus any Bcc and CC
        /// entries, with an HTML body, and any failure from the SMTP client goes to the caller,
        /// since nothing here catches it.
        /// </summary>
        public virtual void SendEmail(EmailAccount emailAccount, string subject, string body, MailAddress from, MailAddress to,
            IEnumerable<string> bcc = null, IEnumerable<string> cc = null)
        {
            if (emailAccount == null)
            {
                throw new ArgumentNullException("emailAccount");
            }
            if (from == null)
            {
                throw new ArgumentNullException("from");
            }
            if (to == null)
            {
                throw new ArgumentNullException("to");
            }

            // The using blocks dispose the message and the client whether Send returns or throws.
            using (var message = new MailMessage())
            {
                message.From = from;
                message.To.Add(to);
                AddAddresses(message.Bcc, bcc);
                AddAddresses(message.CC, cc);
                message.Subject = subject;
                message.Body = body;
                message.IsBodyHtml = true;

                using (var smtpClient = new SmtpClient(emailAccount.Host, emailAccount.Port))
                {
                    // With a null or empty user name the client's credential settings are left as
                    // constructed.
                    if (!string.IsNullOrEmpty(emailAccount.UserName))
                    {
                        smtpClient.UseDefaultCredentials = false;
                        smtpClient.Credentials = new NetworkCredential(emailAccount.UserName, emailAccount.Password);
                    }
                    smtpClient.Send(message);
                }
            }
        }

        /// <summary>
        /// Because the method is async, even the null check's exception is put on the returned task
        /// instead of being thrown at the call.
        /// </summary>
        public virtual async Task SendAsync(IdentityMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            // The section is read at each call; a missing section or an empty from attribute stops
            // the send before any message is built.
            var smtpSection = ConfigurationManager.GetSection("system.net/mailSettings/smtp") as SmtpSection;
            if (smtpSection == null || string.IsNullOrEmpty(smtpSection.From))
            {
                throw new InvalidOperationException(
                    "No sender is configured: set the from attribute of system.net/mailSettings/smtp.");
            }

            using (var mailMessage = new MailMessage())
            {
                mailMessage.From = new MailAddress(smtpSection.From);
                // Destination is a string that MailAddressCollection.Add parses, and Add throws
                // for a null or empty one.
                mailMessage.To.Add(message.Destination);
                mailMessage.Subject = message.Subject;
                mailMessage.Body = message.Body;
                mailMessage.IsBodyHtml = true;

                // The parameterless client takes its host, port and credentials from the same
                // section.
                using (var smtpClient = new SmtpClient())
                {
                    // The using blocks end only after the awaited send completes, so the client
                    // and message stay alive for the whole send.
                    await smtpClient.SendMailAsync(mailMessage);
                }
            }
        }

        /// <summary>
        /// Whitespace-only entries are skipped and the rest trimmed, so a padded address and an
        /// empty string add just one address; a malformed non-blank entry still throws from Add.
        /// </summary>
        private static void AddAddresses(MailAddressCollection collection, IEnumerable<string> addresses)
        {
            if (addresses == null)
            {
                return;
            }

            foreach (var address in addresses)
            {
                if (!string.IsNullOrWhiteSpace(address))
                {
                    collection.Add(address.Trim());
                }
            }
        }
    }
}
