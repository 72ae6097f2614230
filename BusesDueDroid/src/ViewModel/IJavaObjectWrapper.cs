namespace BusesDue.Droid.ViewModel
{
    /// <summary>
    /// A managed value carried by a Java object.
    /// </summary>
    public interface IJavaObjectWrapper<T>
    {
        T Item { get; }
    }
}
