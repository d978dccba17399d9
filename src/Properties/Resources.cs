namespace QualaTra.P123.Properties
{
    /// <summary>
    /// the resources of the plug-in, read through its resource manager
    /// </summary>
    internal partial class Resources
    {
        internal static string P123Ranking
        {
            get
            {
                // A null resource culture makes this lookup use the current UI culture.
                return Resources.GetResourceManager().GetString("P123Ranking", Resources.GetResourceCulture());
            }
        }
    }
}
