/*
 * Unknown is -1, so an unset field holds 0, which is InProcess rather than Unknown.
 */
namespace Dravafen.Automotive.Common.Domain.Auto
{
    public enum ItemIssueStatus
    {
        Unknown = -1,
        InProcess = 0,
        Fixed = 1
    }
}
