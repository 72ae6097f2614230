namespace BusesDue.Common
{
    /// <summary>
    /// Keywords added to every ad request.
    /// </summary>
    public static class AdKeywords
    {
        public static readonly string[] Keywords = { "London", "bus", "transport", "travel" };
    }
}
