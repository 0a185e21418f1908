// Stand-in for the missing SyvonixVistaCmn library.
using System;

namespace SyvonixVistaCmn.Exceptions
{
    /// <summary>
    /// An error of a script: its message (an error.* key), 1-based start and length in the
    /// compiled text.
    /// </summary>
    public class ScriptCompilerException : Exception, ISyvonixScriptCompilerException
    {
        public ScriptCompilerException(string message, int start, int length) : base(message)
        {
            Start = start;
            Length = length;
        }

        public int Start { get; private set; }
        public int Length { get; private set; }
    }
}
