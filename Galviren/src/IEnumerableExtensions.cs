namespace Galviren;

/// <summary>
///  Extensions
/// </summary>
public static class IEnumerableExtensions
{
    #region IEnumarable
    /// <summary>
    /// Iters the specified list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="list">The list.</param>
    /// <param name="iter">The iter.</param>
    public static void Iter<T>(this IEnumerable<T> list, Action<T> iter)
    {
        // The sequence is enumerated once, eagerly, in order; an exception from the action stops
        // the loop.
        foreach (var item in list)
        {
            iter(item);
        }
    }
    #endregion
}
