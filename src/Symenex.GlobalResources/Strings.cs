namespace Symenex.GlobalResources
{
    /// <summary>
    /// CLASS: Strings
    /// USAGE: Shared names of the product's outputs.
    /// </summary>
    public static class Strings
    {
        public enum ExportType
        {
            Report
        }
    }
}
