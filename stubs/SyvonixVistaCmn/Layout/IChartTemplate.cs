// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.IO;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.User;

namespace SyvonixVistaCmn.Layout
{
    public interface IChartTemplate : IDbObjectSharing
    {
        int Id { get; }
        string Name { get; set; }
        string Definition { get; set; }
        int ApplyTo { get; set; }
        bool IsDeleted { get; }
        eChartEngine ChartEngine { get; }
        Exception LastException { get; }
        IUserSharingCollection GetSharings();
        bool Save();
        bool Delete();
        string ToJSON(bool verbose);
        void Export(Stream output);
    }
}
