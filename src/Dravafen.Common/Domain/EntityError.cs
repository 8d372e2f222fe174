namespace Dravafen.Common.Domain
{
    /// <summary>
    /// One error of an operation on an entity.
    /// </summary>
    public class EntityError
    {
        public string Message { get; set; }
    }
}
