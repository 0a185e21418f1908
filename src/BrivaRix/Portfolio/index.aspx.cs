/*
 * Turns the linkId query parameter into a portfolio link, its portfolio and its layout, then sends
 * the layout's page file as the response. The checks run in a fixed order: parameter, link,
 * portfolio, expiry and then layout. Each failed check throws an HttpException with code 400 or
 * 410, or 404 when the file is missing, and Global answers with that code. The file is sent
 * unchanged except that every [cacheKey] marker is replaced.
 */
using System;
using System.Web.UI;
using System.IO;
using System.Web;
using System.Reflection;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.Assets;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.User;

namespace BrivaRix.Portfolio
{
    public class Index : Page
    {
        private const int BadRequest = 400;
        private const int FileNotFound = 404;
        private const int Gone = 410;

        private static readonly AssemblyName CurrentAssembly = typeof(Index).Assembly.GetName();

        protected readonly string AppVersion = Index.CurrentAssembly.Version.ToString();
        protected readonly string CacheKey = Index.CurrentAssembly.Version.ToString().Replace(".", "");

        protected void Page_Load(object sender, EventArgs e)
        {
            //Load and check the parameters
            if (string.IsNullOrEmpty(Request["linkId"])) {
                throw new HttpException(BadRequest, "The `linkId` parameter is missing");
            }

            string linkId = Request["linkId"];
            //Obtain the requested `Portfolio`

            IContext context = ContextFactory.CreateNewContext("BrivaRix.Portfolio", null, null);

            IPortfolioLink link = PortfolioFactory.GetPortfolioLink(context, linkId);

            if(link == null)
            {
                throw new HttpException(BadRequest, "Could not found the portfolioLink associated with the `linkId` parameter");
            }

            IPortfolio portfolio = PortfolioFactory.GetPortfolio(context, link.PortfolioId);


            // The id comparison rejects a result that does not belong to this link, and a deleted
            // portfolio is treated as gone.
            if (portfolio == null || portfolio.Id != link.PortfolioId || portfolio.IsDeleted)
            {
                throw new HttpException(Gone, "Could not found the portfolio associated with this link, it probably has been deleted.");
            }

            // ExpireAt is compared as an OLE Automation date, so zero or less means the link never
            // expires. Once the current time passes it, only the date part is reported.
            if (link.ExpireAt > 0)
            {
                DateTime now = DateTime.Now;
                if (now.ToOADate() > link.ExpireAt)
                {
                    DateTime date = DateTime.FromOADate(link.ExpireAt);
                    throw new HttpException(Gone, "The link was expired since " + date.ToString("yyyy-MM-dd"));
                }
            }

            IPortfolioLinkLayout layout = PortfolioFactory.GetLayout(context, link.LayoutId);
            if( layout == null || layout.Id == 0 || layout.IsDeleted ) {
                throw new HttpException(BadRequest, "Could not found the layout associated with the portfolioLink");
            }

            this.WriteFromFile(string.Format("Layouts/{0}", layout.PagePath));
        }

        private void WriteFromFile( string url ) {
            // MapPath resolves the relative path from this page's folder, so layouts are looked up
            // in a Layouts folder beside it.
            string path = Server.MapPath(url);
            if (!File.Exists(path)) {
                throw new HttpException(FileNotFound, "Could not found the layout `" + url + "`");
            }
            
            StreamReader reader = new StreamReader(path);
            string content = reader.ReadToEnd();
            reader.Close();

            content = content.Replace("[cacheKey]", this.CacheKey);

            Response.Write(content);
            Response.End();
        }
    }
}
