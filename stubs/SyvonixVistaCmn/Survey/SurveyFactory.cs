// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;

namespace SyvonixVistaCmn.Survey
{
    public static class SurveyFactory
    {
        public static ISurvey GetSurvey(IContext context, int surveyId)
        {
            DbObjectComposite row = DbObjectComposite.Load(context, SurveyData.Surveys, surveyId);
            return row == null ? null : new SurveyData(row);
        }

        /// <summary>
        /// The survey of this name that is not deleted, or null.
        /// </summary>
        public static ISurvey GetSurveyByName(IContext context, string name)
        {
            DbObjectComposite row = DbObjectComposite.LoadWhere(context, SurveyData.Surveys, "[Name]=@name AND [IsDeleted]=0",
                new Dictionary<string, object> { { "@name", name } }).FirstOrDefault();
            return row == null ? null : new SurveyData(row);
        }

        /// <summary>
        /// The surveys that are not deleted; only those of the user's group when onlyAllowed.
        /// </summary>
        public static ISurveyCollection GetCollection(IContext context, bool onlyAllowed)
        {
            return SurveyItemCollection.Load(context, SurveyData.Surveys.TableName, "[IsDeleted]=0" + (onlyAllowed ? " AND [GroupId]=@group" : "") + " ORDER BY [Id]",
                new Dictionary<string, object> { { "@group", context.User == null ? 0 : context.User.GroupId } });
        }

        /// <summary>
        /// The languages of the context's survey.
        /// </summary>
        public static ISurveyLanguageCollection GetLanguages(IContext context)
        {
            return SurveyItemCollection.OfSurvey(context, "SurveyLanguages");
        }

        /// <summary>
        /// The context's survey with its numbers of interviews, questions and waves.
        /// </summary>
        public static ISurveyState GetSurveyState(IContext context)
        {
            IDataReader reader = QueryFactory.GetQuery().GetReader("SELECT s.[Id], s.[Name], " +
                "(SELECT COUNT(*) FROM [Interviews] i WHERE i.[SurveyId]=s.[Id]) AS [Interviews], " +
                "(SELECT COUNT(*) FROM [Questions] q WHERE q.[SurveyId]=s.[Id] AND q.[Type]<>@chapter) AS [Questions], " +
                "(SELECT COUNT(*) FROM [Waves] w WHERE w.[SurveyId]=s.[Id] AND w.[IsDeleted]=0) AS [Waves] FROM [Surveys] s WHERE s.[Id]=@survey",
                new Dictionary<string, object> { { "@survey", context.Survey.Id }, { "@chapter", (int)eQuestionType.Chapter } });
            if (reader == null)
            {
                return null;
            }
            using (reader)
            {
                return reader.Read() ? new SurveyItem(new DbObjectComposite(context, SurveyData.Surveys, reader)) : null;
            }
        }
    }
}
