// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections;
using System.Collections.Generic;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.UserData;

namespace SyvonixVistaCmn.Analysis.RawData
{
    /// <summary>
    /// What a raw data listing shows: the answers of the selected interviews to its questions.
    /// </summary>
    public class RawDataDefinition : AnalysisDefinition, IRawDataDefinition
    {
        public RawDataDefinition(IContext context) : base(context)
        {
            Questions = new QuestionCollection();
        }

        public IQuestionCollection Questions { get; set; }

        public override Hashtable ToStored(IEnumerable<ISubPopulation> temporary)
        {
            Hashtable stored = base.ToStored(temporary);
            stored["questions"] = Questions.ToXml();
            return stored;
        }

        public override void Restore(Hashtable stored)
        {
            base.Restore(stored);
            Questions = QuestionCollection.FromXml(Context, stored["questions"] as string);
        }

        public override Hashtable ToHashtable(JSONPortfolioSettings settings)
        {
            Hashtable json = base.ToHashtable(settings);
            json["questions"] = QuestionList(Questions, settings);
            return json;
        }
    }
}
