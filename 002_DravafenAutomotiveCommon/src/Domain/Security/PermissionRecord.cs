using Dravafen.Common.Domain;

namespace Dravafen.Automotive.Common.Domain.Security
{
    public class PermissionRecord : Model
    {
        public virtual int Id { get; set; }
    }
}
