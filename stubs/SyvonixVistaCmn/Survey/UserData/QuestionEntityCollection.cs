// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyvonixVistaCmn.Survey.UserData
{
    /// <summary>
    /// The profiles or calculated questions the user sees, as one JSON array.
    /// </summary>
    public class QuestionEntityCollection<T> : List<T>, IProfileQuestionsCollection, ICalculatedQuestionCollection
    {
        private readonly Func<T, JSONQuestionSettings, string> _toJSON;

        public QuestionEntityCollection(IEnumerable<T> items, Func<T, JSONQuestionSettings, string> toJSON) : base(items)
        {
            _toJSON = toJSON;
        }

        public string ToJSON(JSONQuestionSettings settings)
        {
            return "[" + string.Join(",", this.Select(item => _toJSON(item, settings))) + "]";
        }
    }
}
