namespace BusesDue.DataModel
{
    /// <summary>
    /// An address hit of SearchAddressResponse; nothing reads its fields yet.
    /// </summary>
    public class Address
    {
    }
}
