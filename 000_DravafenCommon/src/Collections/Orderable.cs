namespace Dravafen.Common.Collections
{
    /// <summary>
    /// Collects the ordering that a caller applies to a query of <typeparamref name="T"/>.
    /// </summary>
    public class Orderable<T>
    {
    }
}
