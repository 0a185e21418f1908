// Stand-in for the missing SyvonixVistaCmn library.
using System.Collections.Generic;

namespace SyvonixVistaCmn.Survey.UserData
{
    public interface ICalculation
    {
        string Name { get; set; }

        string Script { get; set; }

        string BaseScript { get; set; }

        bool IsSelected { get; set; }

        eCalculationDisplayType Display { get; set; }

        bool IsTotalImplicit { get; set; }

        bool IsRunTotalsInSubLevel { get; set; }

        bool IsHidden { get; set; }

        bool IsRow { get; set; }

        bool IsColumn { get; set; }

        bool IsCrossTab { get; set; }

        IRankingOptions RankingOptions { get; }

        INumberFormatting NumberFormatting { get; }

        IList<IConditionalFormatting> ConditionalFormattings { get; }

        IDictionary<string, object> AdvancedOptions { get; }

        ISubCalculation this[eSubCalculationIndex index] { get; }

        eCalculationType GetCalculationType();
    }
}
