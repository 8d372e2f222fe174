using System.Collections.Generic;
using System.Net.Mail;
using Dravafen.Common.Mail;
using Microsoft.AspNet.Identity;

namespace Dravafen.Automotive.Frame.Mail
{
    /// <summary>
    /// Sends e-mail through SMTP. As an Identity message service it also sends the messages that
    /// the user manager makes.
    /// </summary>
    public interface IEmailService : IIdentityMessageService
    {
        /// <summary>
        /// Sends an HTML e-mail through the account's SMTP server.
        /// </summary>
        /// <param name="emailAccount">The server and the sign-in to send through</param>
        /// <param name="subject">Subject</param>
        /// <param name="body">HTML body</param>
        /// <param name="from">Sender</param>
        /// <param name="to">Recipient</param>
        /// <param name="bcc">Blind copy addresses; null or empty for none</param>
        /// <param name="cc">Copy addresses; null or empty for none</param>
        void SendEmail(EmailAccount emailAccount, string subject, string body, MailAddress from, MailAddress to,
            IEnumerable<string> bcc = null, IEnumerable<string> cc = null);
    }
}
