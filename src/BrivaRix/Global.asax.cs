using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.Security;
using BrivaRix.Models;
using SyvonixVistaCmn.Core;
using System.Web.Configuration;

namespace BrivaRix
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start( object sender, EventArgs e )
        {
            // Need to load the assembly into the cache to avoid having crashing
            // request for the first time.
            SyvonixVistaCmnApi.Initialize();
        }

        protected void Application_Error( object sender, EventArgs e )
        {
            // GetBaseException unwraps the wrapper exception so the type tests below see the
            // exception the page actually threw.
            Exception lastError = Server.GetLastError().GetBaseException();
            // #6662 - Return a HTTP status code of 200 instead of the default 500 when request validation fails
            if (lastError is HttpRequestValidationException)
            {
                // Stop the error from bubbling up
                Server.ClearError();
                // Request validation failures get a 200 response whose body the embed handler
                // builds at Security level, instead of the default error page.
                XTabAjaxEmbed server = new XTabAjaxEmbed(Request, Response, Server, User);
                Response.Clear();
                Response.StatusCode = 200;
                Response.AddHeader("Access-Control-Allow-Origin", "*");
                server.ThrowException(lastError, XTabAjaxEmbed.ExceptionLevel.Security);
                if (server.ContentType != string.Empty)
                {
                    Response.ContentType = server.ContentType;
                }
                Response.Write(server.Output);
                Response.End();
            }
            // Mono answers 500 for an HttpException a page throws (Resources.aspx's 400, 404, 410):
            // answer the exception's own code.
            else if (lastError is HttpException && ((HttpException)lastError).GetHttpCode() < 500)
            {
                // Only client error codes, those below 500, are passed through; server errors keep
                // the default handling.
                Server.ClearError();
                Response.Clear();
                Response.StatusCode = ((HttpException)lastError).GetHttpCode();
                // Encoding the message makes text echoed from the request, such as a guid, appear
                // as text and not as markup.
                Response.Write(HttpUtility.HtmlEncode(lastError.Message));
            }

        }
    }
}
