/*
 * Serves an Ajax embed request by handing the work to an XTabAjaxEmbed built from the current
 * request, then copying its content type, cookie removals and output onto a cleared response that
 * allows any origin.
 */
using System;
using System.Web.UI;
using BrivaRix.Models;
using SyvonixVistaCmn.Core;

namespace BrivaRix
{
    /// <summary>
    /// Handler for the SyvonixAjax Embed 
    /// </summary>
    public class AjaxEmbedHandler : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            XTabAjaxEmbed server = new XTabAjaxEmbed(Request, Response, Server, Page.User);
            Response.Clear();
            Response.AddHeader("Access-Control-Allow-Origin", "*");
            server.Execute();
            if (server.ContentType != string.Empty)
            {
                Response.ContentType = server.ContentType;
            }
            if (server.RemovableCookies.Count > 0)
            {
                foreach(string cookieName in server.RemovableCookies)
                {
                    if (Response.Cookies[cookieName] != null) {
                        // An expiry date one day in the past tells the browser to drop that
                        // cookie.
                        Response.Cookies[cookieName].Expires = DateTime.Now.AddDays(-1);
                    }
                }
            }
            Response.Write(server.Output);
            Response.End();
        }
    }
}
