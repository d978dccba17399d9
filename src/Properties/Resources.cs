namespace QualaTra.P123.Properties
{
    /// <summary>
    /// the resources of the plug-in, read through the resource manager of Resources2
    /// </summary>
    internal class Resources
    {
        internal static string P123Ranking
        {
            get
            {
                return Resources2.GetResourceManager().GetString("P123Ranking", Resources2.GetResourceCulture());
            }
        }
    }
}
