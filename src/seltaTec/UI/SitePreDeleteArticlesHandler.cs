/*
 * Plugs into the portal's site pre-delete hook with a handler whose DeleteSiteContent override is
 * empty, so deleting a site removes no content through this class.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using log4net;
using mojoPortal.Business.WebHelpers;

namespace seltaTec.UI
{
    public class SitePreDeleteArticlesHandler : SitePreDeleteHandlerProvider
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SitePreDeleteArticlesHandler));

        public SitePreDeleteArticlesHandler()
        {
        }


        public override void DeleteSiteContent(int siteId)
        {
            
        }

    }
}
