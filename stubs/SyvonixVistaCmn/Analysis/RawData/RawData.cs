// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Analysis.RawData
{
    /// <summary>
    /// Lists the answers of the selected interviews; a definition without questions fails with
    /// error.noQuestionsDefined.
    /// </summary>
    public class RawData : IRawData
    {
        private readonly IContext _context;
        private readonly RawDataDefinition _definition;
        private readonly IRawDataSettings _settings;

        public RawData(IContext context, RawDataDefinition definition, IRawDataSettings settings)
        {
            _context = context;
            _definition = definition;
            _settings = settings;
        }

        public Exception LastException { get; private set; }
        public IRawDataResult Result { get; private set; }

        public bool Execute()
        {
            try
            {
                if (_definition == null || _definition.Questions == null || _definition.Questions.Count == 0)
                {
                    throw new InvalidOperationException("error.noQuestionsDefined");
                }
                Result = new RawDataResult(_definition, _settings, new InterviewData(_context, _definition, _definition.Questions));
                return true;
            }
            catch (InvalidOperationException ex)
            {
                LastException = ex;
                return false;
            }
        }
    }
}
