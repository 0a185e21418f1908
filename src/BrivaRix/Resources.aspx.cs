/*
 * Streams a stored resource found by the guid query parameter. It answers 400 when the parameter
 * is absent, 404 when no resource or stream is found, and 410 when the resource is deleted.
 * Silverlight XAP resources are written from their Content property instead of a stream, with no
 * content type set.
 */
using System;
using System.Web.UI;
using System.IO;
using System.Web;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Assets;

namespace BrivaRix
{
    public class Resources : Page
    {
        private const int BadRequest = 400;
        private const int FileNotFound = 404;
        private const int Gone = 410;

        protected void Page_Load(object sender, EventArgs e)
        {
            //Load and check the parameters
            if (string.IsNullOrEmpty(Request["guid"])) {
                throw new HttpException(BadRequest, "The `guid` parameter is missing");
            }

            string guid = Request["guid"];

            IContext context = ContextFactory.CreateNewContext("BrivaRix.Resources", null, null);
            IResource resource = ResourceFactory.GetResource(context, guid);

            if( resource == null || resource.Id == 0 ) {
                throw new HttpException(FileNotFound, "Could not find the resource asssociated with the`" + guid + "` guid");
            }

            if( resource.IsDeleted ) {
                throw new HttpException(Gone, "This resource has been deleted");
            }

            // This branch returns before GetStream is called, so no stream is opened for XAP
            // resources.
            if (resource.Type == eResourceType.SilverlightXap)
            {
                Response.Clear();
                Response.Write( resource.Content );
                Response.End();
                return;
            }

            Stream stream = resource.GetStream();
            if(stream == null) {
                throw new HttpException(FileNotFound, "Could not obtain the stream of the resource");
            }

            Response.Clear();
            Response.ContentType = resource.GetMimeType();
            stream.CopyTo(this.Response.OutputStream);
            // The stream is closed before Response.End because End stops the page by throwing, so
            // a close placed after it would not run.
            stream.Close();
            Response.End();
        }
    }
}
