namespace Dravafen.Common.Mail
{
    /// <summary>
    /// The SMTP server and the sign-in that an e-mail is sent through.
    /// </summary>
    public class EmailAccount
    {
        /// <summary>
        /// Host name or address of the SMTP server.
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// Port of the SMTP server.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// User name to sign in to the server with; it is also the sender's address. No credentials
        /// are sent when it is empty.
        /// </summary>
        public string UserName { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// The sender's name shown to recipients.
        /// </summary>
        public string DisplayName { get; set; }
    }
}
