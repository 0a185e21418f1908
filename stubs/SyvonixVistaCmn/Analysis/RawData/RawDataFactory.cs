// Stand-in for the missing SyvonixVistaCmn library.
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Analysis.RawData
{
    public static class RawDataFactory
    {
        /// <summary>
        /// A new definition with no questions, from the user's survey settings.
        /// </summary>
        public static IRawDataDefinition GetDefinition(IContext context)
        {
            return new RawDataDefinition(context);
        }

        public static IRawDataSettings GetRawDataSettings()
        {
            return new RawDataSettings();
        }

        public static IRawData GetRawData(IContext context, IRawDataDefinition definition, IRawDataSettings settings)
        {
            return new RawData(context, (RawDataDefinition)definition, settings);
        }
    }
}
