using System;
using Dravafen.Automotive.Common.Domain.Security;
using Dravafen.Common.Domain;
using Dravafen.Common.Logging;

namespace Dravafen.Automotive.Common.Logging
{
    public class Log : Model
    {
        public virtual int Id { get; set; }

        public virtual LogLevel LogLevel { get; set; }

        public virtual string ShortMessage { get; set; }

        /// <summary>
        /// The details, such as an exception's full text; empty when there are none.
        /// </summary>
        public virtual string FullMessage { get; set; }

        /// <summary>
        /// Address of the client whose request was being served, if any.
        /// </summary>
        public virtual string IpAddress { get; set; }

        /// <summary>
        /// Address of the page whose request was being served, if any.
        /// </summary>
        public virtual string PageUrl { get; set; }

        public virtual long? UserId { get; set; }

        public virtual ApplicationUser User { get; set; }

        /// <summary>
        /// When the entry was written, in UTC.
        /// </summary>
        public virtual DateTime CreatedOn { get; set; }
    }
}
