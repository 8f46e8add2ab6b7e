using System.Web;

namespace MELVATIA.Web.Client.Common
{
    /// <summary>
    /// Helper to generate links to the Core app.
    /// </summary>
    public static class MELVATIAUriBuilder
    {
        /// <summary>
        /// coreUri is joined as is, so it must end with "/"; project 5 appends "project/5".
        /// </summary>
        public static string ForProject(string coreUri, int projectId) =>
            $"{coreUri}project/{projectId}";
    }
}
