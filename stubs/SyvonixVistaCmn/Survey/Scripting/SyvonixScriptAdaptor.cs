// Stand-in for the missing SyvonixVistaCmn library.
using System;
using SyvonixVistaCmn.Core;

namespace SyvonixVistaCmn.Survey.Scripting
{
    public class SyvonixScriptAdaptor : ISyvonixScriptAdapator
    {
        private readonly IContext _context;

        public SyvonixScriptAdaptor(IContext context)
        {
            _context = context;
        }

        public string Uglify(string script)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }

        public string Beautify(string script)
        {
            throw new NotImplementedException("Profiles, sub-populations, calculated questions and script validation");
        }
    }
}
