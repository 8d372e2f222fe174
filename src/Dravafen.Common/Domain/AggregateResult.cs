namespace Dravafen.Common.Domain
{
    /// <summary>
    /// A succeeded result that carries several values of an operation together.
    /// </summary>
    public class AggregateResult<T> : EntitySetResult<T>
    {
        public AggregateResult(T[] values) : base(values, true)
        {
        }

        public static AggregateResult<T> Aggregate(T[] values)
        {
            return new AggregateResult<T>(values);
        }
    }
}
