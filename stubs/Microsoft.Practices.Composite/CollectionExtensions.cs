// Stand-in for Microsoft.Practices.Composite (Composite Application Library): only the members this program calls.
namespace Microsoft.Practices.Composite
{
    /// <summary>
    /// Extensions for <see cref="ICollection{T}"/>.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// Adds every item of <paramref name="items"/> to the collection, in order.
        /// </summary>
        public static ICollection<T> AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
            return collection;
        }
    }
}
