using System.Globalization;
using System.Reflection;
using System.Resources;

namespace VALRELIO.Runtime.Resources
{
    /// <summary>
    /// Names a resource text: the assembly, the resources in it, the text's id, the culture and the
    /// arguments to format it with.
    /// </summary>
    public class ResourceContext
    {
        public string Assembly { get; set; }

        public string ResouceName { get; set; }

        public string ResouceId { get; set; }

        public object[] Args { get; set; }

        public CultureInfo Culture { get; set; }
    }

    public static class ResourceBundleManager
    {
        /// <summary>
        /// The text ResouceId of the resources "Assembly.ResouceName" for the culture, formatted
        /// with the arguments when there are any.
        /// </summary>
        public static string GetString(ResourceContext context)
        {
            ResourceManager resourceManager = new ResourceManager(context.Assembly + "." + context.ResouceName, Assembly.Load(context.Assembly));
            string value = resourceManager.GetString(context.ResouceId, context.Culture);
            if (value != null && context.Args != null && context.Args.Length > 0)
            {
                value = string.Format(context.Culture, value, context.Args);
            }
            return value;
        }
    }
}
