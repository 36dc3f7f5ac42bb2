using System.Globalization;
using System.Threading;
using VALRELIO.Runtime.Common.Context;

namespace VALRELIO.Runtime.Common.Context
{
    /// <summary>
    /// What the runtime knows of the request being served.
    /// </summary>
    public class RequestContext
    {
        /// <summary>
        /// 客户端语言
        /// </summary>
        public CultureInfo ClientCulture { get; set; }
    }
}

namespace VALRELIO.Runtime.EntityService.Data.DataContext
{
    public static class DataContextManager
    {
        private static AsyncLocal<RequestContext> _requestContext = new AsyncLocal<RequestContext>();

        /// <summary>
        /// The context of the request that this flow serves; null outside a request.
        /// </summary>
        public static RequestContext RequestContext
        {
            get
            {
                return _requestContext.Value;
            }
            set
            {
                _requestContext.Value = value;
            }
        }
    }
}
