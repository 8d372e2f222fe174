namespace Dravafen.Common.Data
{
    public enum FilterOperator
    {
        Equals,
        Contains,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
        StartsWith,
        EndsWith
    }

    /// <summary>
    /// One condition on a property: the property's name, the operator and the value compared.
    /// </summary>
    public class Filter
    {
        public string PropertyName { get; set; }
        public FilterOperator Operator { get; set; }
        public object Value { get; set; }
    }
}
