namespace Dravafen.Automotive.Common.Domain.Security
{
    public class DefaultPermissionRecord
    {
    }
}
