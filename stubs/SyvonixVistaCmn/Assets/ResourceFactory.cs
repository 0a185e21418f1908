// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Assets
{
    public static class ResourceFactory
    {
        public static IResource GetResource(IContext context)
        {
            throw new NotImplementedException("Resources and sharing");
        }

        public static IResource GetResource(IContext context, int id)
        {
            throw new NotImplementedException("Resources and sharing");
        }

        public static IResource GetResource(IContext context, string guid)
        {
            throw new NotImplementedException("Resources and sharing");
        }

        public static IResourceCollection GetCollection(IContext context)
        {
            throw new NotImplementedException("Resources and sharing");
        }
    }
}
