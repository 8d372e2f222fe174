using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Logging
{
    public class Log : Model
    {
        public virtual int Id { get; set; }
    }
}
