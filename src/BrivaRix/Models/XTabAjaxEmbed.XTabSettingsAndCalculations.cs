/*
 * Reads parsed JSON request values (dictionaries, array lists, numbers, strings and booleans) and
 * writes them into cross-tab merge options, sub-populations and calculation collections. The
 * settings parsers change the IXTabSettings they are given in place, through its MergeOptions, and
 * skip any key they do not match. Sub-population and calculation lookups read the shared _request
 * and _context fields. A sub-population built from a script is saved as temporary and added to
 * _tempSubPops. Script text for sub-populations, calculations and advanced sorts goes through
 * _syvonixScriptAdaptor.Uglify before it is stored; the cleanup script does not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.Scripting;
using SyvonixVistaCmn.Survey.UserData;

namespace BrivaRix.Models
{
    public partial class XTabAjaxEmbed : IExceptionnable
    {
        // XTab Settings
        // ReSharper disable RedundantParameterCountInMethodName
        /// <summary>
        /// JSON Item - xTabSettings.columns parsing function
        /// </summary>
        /// <param name="h">Item to parse</param>
        /// <param name="s">XTabSettings where to put the result</param>
        private void JSONItemXTabSettingsCols(IDictionary h, IXTabSettings s)
        {
            // Each key is handled on its own, so the order of the Hashtable keys does not change
            // the result. A key the switch does not list is skipped with no error.
            foreach (string key in h.Keys)
            {
                switch (key)
                {
                    case "total":
                        // The total helper changes the existing column total object in place. It
                        // accepts a string, boolean, number or array value.
                        JSONItemXTabSettingsTotal(s.MergeOptions.Totals.Column, h[key]);
                        break;
                    case "showCaption":
                        s.MergeOptions.Captions.ShowQuestionCaptionsInColumn = JSONItemConvertToBool(h[key]);
                        break;
                    case "suppression":
                        // Suppression takes three shapes. A boolean sets Activate, an empty string
                        // turns it off, and a number turns it on and sets the threshold, so 5
                        // gives Activate true and ThresholdValue 5.0. A non-empty string or any
                        // other type leaves suppression as it was.
                        if (IsBoolean(h[key]))
                        {
                            s.MergeOptions.Suppressions.Column.Activate = JSONItemConvertToBool(h[key]);
                        }
                        else if (IsString(h[key]) && (string)h[key] == string.Empty)
                        {
                            s.MergeOptions.Suppressions.Column.Activate = false;
                        }
                        else if (IsNumber(h[key]))
                        {
                            s.MergeOptions.Suppressions.Column.Activate = true;
                            // Unboxing with (double) needs the parser to store JSON numbers as
                            // boxed doubles; a boxed int here would throw InvalidCastException.
                            s.MergeOptions.Suppressions.Column.ThresholdValue = (double)h[key];
                        }
                        break;
                    case "sort":
                        // The current column sorting is passed to the converter along with the raw
                        // value, and whatever the converter returns replaces it.
                        s.MergeOptions.Sortings.Column = JSONItemConvertToSort(h[key], s.MergeOptions.Sortings.Column);
                        break;
                    case "breakTable":
                        s.MergeOptions.Breaks.OnePagePerQuestionInColumn = JSONItemConvertToBool(h[key]);
                        break;
                    case "breakChart":
                        s.MergeOptions.Chart.OnePagePerQuestionInColumn = JSONItemConvertToBool(h[key]);
                        break;
                    case "copyTotal":
                        s.MergeOptions.Breaks.CopyTotalColumnInBreaks = JSONItemConvertToBool(h[key]);
                        break;
                    case "advancedSort":
                        // The column advanced-sort object is filled in place rather than replaced,
                        // so fields the JSON does not name keep their values.
                        JSONItemXTabSettingsAdvancedSort(s.MergeOptions.AdvancedSorts.Column, h[key]);
                        break;
                }
            }
        }

        /// <summary>
        /// JSON Item - xTabSettings.edges parsing function
        /// </summary>
        /// <param name="h">Item to parse</param>
        /// <param name="s">XTabSettings where to put the result</param>
        private void JSONItemXTabSettingsEdges(IDictionary h, IXTabSettings s)
        {
            // Same handling as the column parser, applied to the Edge options. It adds the
            // edge-only keys breakTableOnResponses and nested, and it has no copyTotal key.
            foreach (string key in h.Keys)
            {
                switch (key)
                {
                    case "total":
                        JSONItemXTabSettingsTotal(s.MergeOptions.Totals.Edge, h[key]);
                        break;
                    case "showCaption":
                        s.MergeOptions.Captions.ShowQuestionCaptionsInEdge = JSONItemConvertToBool(h[key]);
                        break;
                    case "suppression":
                        // Boolean sets the flag, an empty string clears it, and a number such as 2
                        // turns suppression on with threshold 2.0. Other values change nothing.
                        if (IsBoolean(h[key]))
                        {
                            s.MergeOptions.Suppressions.Edge.Activate = JSONItemConvertToBool(h[key]);
                        }
                        else if (IsString(h[key]) && (string)h[key] == string.Empty)
                        {
                            s.MergeOptions.Suppressions.Edge.Activate = false;
                        }
                        else if (IsNumber(h[key]))
                        {
                            s.MergeOptions.Suppressions.Edge.Activate = true;
                            s.MergeOptions.Suppressions.Edge.ThresholdValue = (double)h[key];
                        }
                        break;
                    case "sort":
                        s.MergeOptions.Sortings.Edge = JSONItemConvertToSort(h[key], s.MergeOptions.Sortings.Edge);
                        break;
                    case "breakTable":
                        s.MergeOptions.Breaks.OnePagePerQuestionInEdge = JSONItemConvertToBool(h[key]);
                        break;
                    case "breakTableOnResponses":
                        // This sets a separate page per response in the edge, next to the
                        // per-question break set by breakTable.
                        s.MergeOptions.Breaks.OnePagePerResponseInEdge = JSONItemConvertToBool(h[key]);
                        break;
                    case "nested":
                        // NestEdges comes from the same boolean conversion, so a missing or
                        // unparsable value gives whatever JSONItemConvertToBool returns for it.
                        s.MergeOptions.Breaks.NestEdges = JSONItemConvertToBool(h[key]);
                        break;
                    case "advancedSort":
                        JSONItemXTabSettingsAdvancedSort(s.MergeOptions.AdvancedSorts.Edge, h[key]);
                        break;
                }
            }
        }

        /// <summary>
        /// JSON Item - xTabSettings.calculations parsing function
        /// </summary>
        /// <param name="h">Item to parse</param>
        /// <param name="s">XTabSettings where to put the result</param>
        private static void JSONItemXTabSettingsCalcs(IDictionary h, IXTabSettings s)
        {
            // Only showCaption and align are read; every other key in the calculations block is
            // ignored.
            foreach (string key in h.Keys)
            {
                if (key == "showCaption")
                {
                    s.MergeOptions.Captions.ShowCalculationCaptions = JSONItemConvertToBool(h[key]);
                }
                else if (key == "align")
                {
                    if (IsNumber(h[key]))
                    {
                        // Convert.ToInt32 rounds half to even, so 2.0 gives 2 and 1.5 also gives
                        // 2. The number is stored as given, with no range check.
                        s.MergeOptions.Breaks.CalculationAlignment = Convert.ToInt32((double)h[key]);
                    }
                    else if (IsString(h[key]))
                    {
                        var str = h[key].ToString();
                        // The string aliases map "v"/"vertical" to 1, "h"/"horizontal" to 2 and
                        // "b"/"break" to 0. The comparison is case-sensitive, so "V" matches
                        // nothing and the alignment stays as it was.
                        if (str == "v" || str == "vertical")
                            s.MergeOptions.Breaks.CalculationAlignment = 1;
                        else if (str == "h" || str == "horizontal")
                            s.MergeOptions.Breaks.CalculationAlignment = 2;
                        else if (str == "b" || str == "break")
                            s.MergeOptions.Breaks.CalculationAlignment = 0;
                    }
                }
            }
        }

        /// <summary>
        /// JSON Item - xTabSettings.results parsing function
        /// </summary>
        /// <param name="h">Item to parse</param>
        /// <param name="s">XTabSettings where to put the result</param>
        private static void JSONItemXTabSettingsResults(IDictionary h, IXTabSettings s)
        {
            // Each results key writes one or two merge options, and keys not listed are skipped.
            foreach (string key in h.Keys)
            {
                switch (key)
                {
                    case "topLeftCell":
                        // Inside the foreach, continue skips to the next key, so a header given as
                        // a non-string leaves the existing TopLeft text as it was.
                        if (!IsString(h[key]))
                            continue;
                        s.MergeOptions.Headers.TopLeft = h[key].ToString();
                        break;
                    case "footnote":
                        if (!IsString(h[key]))
                            continue;
                        // Footnote accepts only strings. A number or boolean here is dropped
                        // rather than converted.
                        s.MergeOptions.Headers.Footnote = h[key].ToString();
                        break;
                    case "singlePage":
                        s.MergeOptions.Breaks.OnePageForEveryThing = JSONItemConvertToBool(h[key]);
                        break;
                    case "transposeTable":
                        s.MergeOptions.Breaks.Transpose = JSONItemConvertToBool(h[key]);
                        break;
                    case "transposeChart":
                        s.MergeOptions.Chart.Transpose = JSONItemConvertToBool(h[key]);
                        break;
                    case "superpose":
                        // One superpose value drives two flags, the row grouping of superposable
                        // questions and the superposed response captions, so they cannot be set
                        // apart from here.
                        s.MergeOptions.Breaks.GroupSuperposableQuestionInRows = JSONItemConvertToBool(h[key]);
                        s.MergeOptions.Captions.SuperposeResponses = JSONItemConvertToBool(h[key]);
                        break;
                    case "cleanupScript":
                        // Any value type is taken through ToString with no type check, so a number
                        // 3 becomes "3". This script is stored without the Uglify pass used for
                        // other scripts.
                        s.MergeOptions.Cleanup.CleanupScript = h[key].ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// JSON Item - xTabSettings total parsing function
        /// </summary>
        /// <param name="total">Total options where to put the result</param>
        /// <param name="value">Item to parse</param>
        private static void JSONItemXTabSettingsTotal(IMergeOptionsTotal total, object value)
        {
            // The type checks run in order: string, boolean, number, array. Each scalar form
            // changes only one property and returns.
            if (IsString(value))
            {
                // A plain string renames the total and leaves its visibility and position alone.
                total.Caption = value.ToString();
                return;
            }

            if (IsBoolean(value))
            {
                total.Visible = JSONItemConvertToBool(value);
                return;
            }

            if (IsNumber(value))
            {
                // A number only sets the position: 1 puts the total at the beginning, and any
                // other value, for example 0 or 2, puts it at the end. Visible is not touched.
                total.ShowAtBeginning = Convert.ToInt32((double)value) == 1;
                return;
            }

            // Other types that are not arrays, such as a hash, are ignored.
            if (!IsArray(value)) return;

            // The cast needs arrays to come from the parser as ArrayList.
            var items = (ArrayList)value;
            // Elements are applied in order, so later ones overwrite earlier ones. For example [1,
            // "Total"] gives Visible true, ShowAtBeginning true and Caption "Total", while [2,
            // false] first shows the total at the end and then hides it.
            foreach (object item in items)
            {
                if (IsNumber(item))
                {
                    int position = Convert.ToInt32((double)item);
                    // Unlike the scalar number form, 0 in an array hides the total, and any other
                    // position makes it visible; only 1 places it first.
                    if (position == 0)
                    {
                        total.Visible = false;
                    }
                    else
                    {
                        total.Visible = true;
                        total.ShowAtBeginning = position == 1;
                    }
                }
                else if (IsBoolean(item))
                {
                    total.Visible = JSONItemConvertToBool(item);
                }
                else if (IsString(item))
                {
                    total.Caption = item.ToString();
                }
            }
        }


        /// <summary>
        /// JSON Item - xTabSettings.rawData parsing function
        /// </summary>
        /// <param name="h">Item to parse</param>
        /// <param name="s">XTabSettings where to put the result</param>
        private static void JSONItemXTabSettingsRawData(IDictionary h, IXTabSettings s)
        {
            // The rawData block sets separators, the caption/value display choice and the
            // replacement texts for DK and NA values.
            foreach (string key in h.Keys)
            {
                switch (key)
                {
                    case "separator":
                        if (!IsString(h[key]))
                            continue;
                        s.MergeOptions.RawData.ResponsesSeparator = h[key].ToString();
                        break;
                    case "displayValue":
                        // A string chooses by name (the ParamCaption constant or "value"), and a
                        // number chooses 0 for Caption or 1 for Value. Any other name or number
                        // leaves DisplayValue as it was.
                        if (IsString(h[key]))
                            switch (h[key].ToString())
                            {
                                case ParamCaption:
                                    s.MergeOptions.RawData.DisplayValue = eRawDataDisplayValue.Caption;
                                    break;
                                case "value":
                                    s.MergeOptions.RawData.DisplayValue = eRawDataDisplayValue.Value;
                                    break;
                            }
                        else if (IsNumber(h[key]))
                            switch (Converter.ToInt((double)h[key]))
                            {
                                case 0:
                                    s.MergeOptions.RawData.DisplayValue = eRawDataDisplayValue.Caption;
                                    break;
                                case 1:
                                    s.MergeOptions.RawData.DisplayValue = eRawDataDisplayValue.Value;
                                    break;
                            }
                        break;
                    case "replaceNumericDKBy":
                        // Replacement values may be strings or numbers. A number is stored as its
                        // ToString text, so -1.0 becomes "-1".
                        if (!IsString(h[key]) && !IsNumber(h[key]))
                            continue;
                        s.MergeOptions.RawData.ReplaceNumericDKBy = h[key].ToString();
                        break;
                    case "replaceNumericNABy":
                        if (!IsString(h[key]) && !IsNumber(h[key]))
                            continue;
                        s.MergeOptions.RawData.ReplaceNumericNABy = h[key].ToString();
                        break;
                    case "replaceDateTimeDKBy":
                        if (!IsString(h[key]) && !IsNumber(h[key]))
                            continue;
                        s.MergeOptions.RawData.ReplaceDateTimeDKBy = h[key].ToString();
                        break;
                    case "replaceDateTimeNABy":
                        if (!IsString(h[key]) && !IsNumber(h[key]))
                            continue;
                        s.MergeOptions.RawData.ReplaceDateTimeNABy = h[key].ToString();
                        break;
                    case "dateTimeFormat":
                        // The format string is stored without being checked here; a non-string
                        // value is skipped.
                        if (IsString(h[key]))
                            s.MergeOptions.RawData.DateTimeFormat = h[key].ToString();
                        break;
                }
            }
        }
        // ReSharper restore RedundantParameterCountInMethodName

        /// <summary>
        /// JSON Item - subPopulation parsing function
        /// </summary>
        /// <returns>Returns a SubPopulation instance or null</returns>
        private ISubPopulation GetXTabSubPopulation()
        {
            // If the request has no subPopulation entry the result is null, which means no
            // sub-population filter.
            return _request.Contains(ParamSubPopulation) ? GetXTabSubPopulation(_request[ParamSubPopulation]) : null;
        }

        /// <summary>
        /// JSON Item - subPopulation parsing function
        /// </summary>
        /// <param name="jsonIdOrName">the sub-pop id or the script of sub-pop</param>
        /// <returns>Returns a SubPopulation instance or null</returns>
        private ISubPopulation GetXTabSubPopulation(object jsonIdOrName)
        {
            // Resolution order: an inline hash is built or looked up by JSONItemToSubPopulation, a
            // number equal to the AllInterviews special id returns the all-interviews
            // sub-population, and any other value is resolved through GetId from its text.
            if (IsHash(jsonIdOrName))
                return JSONItemToSubPopulation(jsonIdOrName);

            if (IsNumber(jsonIdOrName) && Converter.ToInt(jsonIdOrName) == (int)eSpecialSubPophId.AllInterviews)
                return SubPopulationFactory.GetAllInterviews(_context);

            // GetId receives the value as text, so 12.0 is passed as "12" and a name string is
            // passed unchanged.
            int rId = GetId(Table.SubPopulations, jsonIdOrName.ToString());
            // Ids strictly above SubPopulation_Max and up to SubPopulation_Min give null and are
            // never loaded.
            if (rId > (int)eParameterID.SubPopulation_Max && rId <= (int)eParameterID.SubPopulation_Min)
                return null;

            // A loaded sub-population is still rejected if it is missing, marked deleted, or
            // belongs to a survey other than _context.Survey.
            var rSub = SubPopulationFactory.GetSubPopulation(_context, rId);
            if (rSub == null)
                return null;
            if (rSub.IsDeleted)
                return null;
            if (rSub.SurveyId != _context.Survey.Id)
                return null;
            return rSub;
        }

        /// <summary>
        /// JSON Item - subPopulation parsing function
        /// </summary>
        /// <param name="jsonItem">item to parse</param>
        /// <returns>Returns a SubPopulation instance or null</returns>
        private ISubPopulation JSONItemToSubPopulation(object jsonItem)
        {
            // This builds a sub-population from a hash. It first tries an existing one by id, and
            // if that fails it builds a temporary one from script text.
            if (!IsHash(jsonItem))
                return null;

            ISubPopulation rSub = null;
            var h = (Hashtable)jsonItem;
            // id stays 0 when ParamId is absent or not a number, so a string id still passes the
            // id >= 0 test below and is looked up by its text. A negative numeric id skips the
            // lookup and falls through to the script branch.
            int id = 0;
            if (h.ContainsKey(ParamId) && IsNumber(h[ParamId]))
            {
                id = Convert.ToInt32((double)h[ParamId]);
            }

            if (h.ContainsKey(ParamId) && id >= 0)
            {
                string strId = h[ParamId].ToString();
                int rId = GetId(Table.SubPopulations, strId);
                if (rId > (int)eParameterID.SubPopulation_Max && rId <= (int)eParameterID.SubPopulation_Min)
                    return null;

                rSub = SubPopulationFactory.GetSubPopulation(_context, rId);
                if (rSub == null || rSub.IsDeleted || rSub.SurveyId != _context.Survey.Id)
                    rSub = null;
                // An existing sub-population found by id is returned at once and is not saved or
                // added to _tempSubPops.
                if (rSub != null)
                    return rSub;
            }

            // When both script and definition are strings, definition wins because it is read
            // second and overwrites rDef.
            if ((h.ContainsKey(ParamScript) && IsString(h[ParamScript])) ||
                (h.ContainsKey(ParamDefinition) && IsString(h[ParamDefinition])))
            {
                var rDef = string.Empty;
                if (h.ContainsKey(ParamScript) && IsString(h[ParamScript]))
                {
                    rDef = h[ParamScript].ToString();
                }

                if (h.ContainsKey(ParamDefinition) && IsString(h[ParamDefinition]))
                {
                    rDef = h[ParamDefinition].ToString();
                }

                // A new sub-population is bound to the current survey. Its name is set only when a
                // string name is given.
                rSub = SubPopulationFactory.GetSubPopulation(_context);
                if (h.ContainsKey(ParamName) && IsString(h[ParamName]))
                {
                    rSub.Name = h[ParamName].ToString();
                }

                rSub.SurveyId = _context.Survey.Id;
                rSub.Script = _syvonixScriptAdaptor.Uglify(rDef);
            }

            // Null here means the id did not resolve and no script or definition string was given.
            if (rSub == null)
                return null;

            // Only newly built sub-populations reach this save. A successful temporary save
            // records them in _tempSubPops, and a failed save gives null instead of an unsaved
            // object.
            if (rSub.Save(eSubPopulationSaveMethod.LikeTemporary))
                _tempSubPops.Add(rSub);
            else
                return null;

            return rSub;
        }

        /// <summary>
        /// JSON Item - calculations parsing function
        /// </summary>
        /// <param name="defaultDisplayingType">Default display type for each calculation</param>
        /// <param name="xTabSettings">XTabSettings in order to read properties (optional)</param>
        /// <returns>Returns a CalculationCollection instance or null</returns>
        private ICalculationCollection GetXTabCalculations(eCalculationDisplayType defaultDisplayingType, IXTabSettings xTabSettings = null)
        {
            // Three request shapes are handled: no entry gives null, an array is parsed item by
            // item, and a scalar is read as one calculation code.
            if (!_request.Contains(ParamCalculations))
                return null;

            if (IsArray(_request[ParamCalculations]))
                return JSONItemToCalculations(_request[ParamCalculations], defaultDisplayingType, xTabSettings);

            // A scalar whose text fails MathUsefull.IsNumber gives null rather than an error.
            if (!MathUsefull.IsNumber(_request[ParamCalculations].ToString()))
                return null;

            var c = CalculationFactory.GetCalculation(_context,
                Converter.ToInt(_request[ParamCalculations].ToString()), xTabSettings);
            if (c == null)
                return null;

            // The single-code form always gets the caller's default display type and is marked
            // selected, like the scalar items of the array form.
            c.IsSelected = true;
            c.Display = defaultDisplayingType;

            var rCalcCol = CalculationFactory.GetCollection(_context);
            rCalcCol.Add(c);
            return rCalcCol.Count != 0 ? rCalcCol : null;
        }

        /// <summary>
        /// JSON Item - calculation parsing function
        /// </summary>
        /// <param name="jsonItem">item to parse</param>
        /// <param name="defaultDisplayingType">Default display type for each calculation</param>
        /// <param name="xTabSettings">XTabSettings in order to read properties (optional)</param>
        /// <returns></returns>
        private ICalculationCollection JSONItemToCalculations(object jsonItem, eCalculationDisplayType defaultDisplayingType, IXTabSettings xTabSettings = null)
        {
            // Items that parse to null are dropped by the query's where clause, and the rest keep
            // their array order.
            if (jsonItem == null || !IsArray(jsonItem)) return null;

            var rCalcCol = CalculationFactory.GetCollection(_context);

            var items = (ArrayList)jsonItem;
            foreach (var calc in from object t in items
                                 select JSONItemToCalculation(t, defaultDisplayingType, xTabSettings)
                                     into calc
                                 where calc != null
                                 select calc)
            {
                rCalcCol.Add(calc);
            }
            // An array whose items all fail, for example [-1, "abc"], gives null rather than an
            // empty collection.
            return rCalcCol.Count != 0 ? rCalcCol : null;
        }

        /// <summary>
        /// JSON Item - calculation parsing function
        /// </summary>
        /// <param name="jsonItem">item to parse</param>
        /// <param name="defaultDisplayingType">Default display type for each calculation</param>
        /// <param name="xTabSettings">XTabSettings in order to read properties (optional)</param>
        /// <returns>Returns a Calculation instance or null</returns>
        private ICalculation JSONItemToCalculation(object jsonItem, eCalculationDisplayType defaultDisplayingType, IXTabSettings xTabSettings = null)
        {
            var rCalc = (ICalculation)null;

            // Scalar form: a number or a numeric string is a calculation code, and the caller's
            // default display type is applied.
            if (IsNumber(jsonItem) || IsString(jsonItem))
            {
                if (IsString(jsonItem))
                {
                    if ((string)jsonItem == string.Empty || !MathUsefull.IsNumber(jsonItem))
                        return null;
                }
                // Convert.ToInt32 on a boxed double rounds, so 3.0 gives 3; a string such as "7"
                // goes through Converter.ToInt instead.
                var c = IsString(jsonItem) ? Converter.ToInt((string)jsonItem) : Convert.ToInt32(jsonItem);
                rCalc = CalculationFactory.GetCalculation(_context, c, xTabSettings);

                if (rCalc == null)
                    return null;

                rCalc.IsSelected = true;
                rCalc.Display = defaultDisplayingType;

                return rCalc;
            }

            // Hash form: "code" is required, and the other keys adjust the calculation the factory
            // returns.
            if (IsHash(jsonItem))
            {

                var h = (Hashtable)jsonItem;

                if (!h.ContainsKey("code")) return null;

                int code;

                if (IsString(h["code"]))
                {
                    var codeText = h["code"].ToString();
                    if (codeText == string.Empty || !MathUsefull.IsNumber(codeText))
                        return null;
                    code = Converter.ToInt(codeText);
                }
                else if (IsNumber(h["code"]))
                    code = Convert.ToInt32((double)h["code"]);
                else
                    return null;

                // A code of -1 gives null, so the item is dropped from the collection.
                if (code == -1)
                    return null;

                rCalc = CalculationFactory.GetCalculation(_context, code, xTabSettings);

                if (rCalc == null)
                    return null;

                // The code is copied onto the summary sub-calculation before its properties are
                // read from the same hash.
                rCalc[eSubCalculationIndex.ForSummary].CalculationCode = code;
                rCalc.IsSelected = true;
                // First level properties
                JSONItemProperties(h, rCalc[eSubCalculationIndex.ForSummary].Properties);

                // If both caption and name keys are present, the one enumerated last wins, and
                // Hashtable key order is not fixed. Keys not listed here are skipped by this loop.
                foreach (string key in h.Keys)
                {
                    if (key == ParamCaption || key == ParamName)
                        rCalc.Name = h[key].ToString();
                    else if (key == "totalImplicit")
                        rCalc.IsTotalImplicit = JSONItemConvertToBool(h[key]);
                    else if (key == "runTotalsInSubLevel")
                        rCalc.IsRunTotalsInSubLevel = JSONItemConvertToBool(h[key]);
                    else if (key == "hidden")
                        rCalc.IsHidden = JSONItemConvertToBool(h[key]);
                    else if (key == "displayInRows")
                        rCalc.IsRow = JSONItemConvertToBool(h[key]);
                    else if (key == "displayInColumns")
                        rCalc.IsColumn = JSONItemConvertToBool(h[key]);
                    else if (key == "displayAtIntersection")
                        rCalc.IsCrossTab = JSONItemConvertToBool(h[key]);
                    else if (key == "totalInRows")
                        JSONItemToSubCalculation(h[key], rCalc[eSubCalculationIndex.ForRows]);
                    else if (key == "totalInColumns")
                        JSONItemToSubCalculation(h[key], rCalc[eSubCalculationIndex.ForColumns]);
                    else if (key == "ranking")
                        JSONItemToCalculationRanking(h[key], rCalc);
                    else if (key == "numberFormatting")
                        JSONItemToCalculationNumberFormatting(h[key], rCalc);
                    else if (key == "conditionalFormattings")
                        JSONItemToCalculationConditionalFormattings(h[key], rCalc);
                    else if (key == "advancedOptions")
                        JSONItemToCalculationAdvancedOptions(h[key], rCalc);
                    else if (key == ParamScript)
                        rCalc.Script = _syvonixScriptAdaptor.Uglify(h[key].ToString());
                    else if (key == "baseScript")
                        rCalc.BaseScript = _syvonixScriptAdaptor.Uglify(h[key].ToString());
                }

                // With neither "table" nor "chart" the display keeps the factory's value. The hash
                // form never applies defaultDisplayingType.
                if (!h.ContainsKey("table") && !h.ContainsKey(ParamChart)) return rCalc;

                var isTable = false;
                var isChart = false;

                if (h.ContainsKey("table"))
                {
                    isTable = JSONItemConvertToBool(h["table"]);
                }

                if (h.ContainsKey(ParamChart))
                {
                    isChart = JSONItemConvertToBool(h[ParamChart]);
                }

                // Both flags true gives TableAndGraph, one gives TableOnly or GraphOnly. Both
                // false drops the calculation unless it is hidden, so {"code":3,"table":false}
                // gives null while the same item with "hidden":true is kept.
                if (isTable && isChart)
                    rCalc.Display = eCalculationDisplayType.TableAndGraph;
                else if (isTable)
                    rCalc.Display = eCalculationDisplayType.TableOnly;
                else if (isChart)
                    rCalc.Display = eCalculationDisplayType.GraphOnly;
                else if (!rCalc.IsHidden)
                    return null;
            }

            // A value that is neither scalar nor hash falls through and returns null.
            return rCalc;
        }

        /// <summary>
        /// JSON Item - SubCalculation parsing function
        /// </summary>
        /// <param name="jsonItem">item to parse</param>
        /// <param name="subCalculation">SubCalculation instance to put data into</param>
        private void JSONItemToSubCalculation(object jsonItem, ISubCalculation subCalculation)
        {
            // A scalar sets only the code. A hash sets the code when it parses, and its properties
            // are applied even when code is missing or invalid.
            if (IsNumber(jsonItem) || IsString(jsonItem))
            {
                if (IsString(jsonItem))
                {
                    if ((string)jsonItem == string.Empty || !MathUsefull.IsNumber(jsonItem))
                        return;
                }

                // A non-numeric string was already rejected above, so an unparsable total code
                // leaves the previous code unchanged.
                var c = IsString(jsonItem) ? Converter.ToInt((string)jsonItem) : Convert.ToInt32(jsonItem);
                subCalculation.CalculationCode = c;
            }
            else if (IsHash(jsonItem))
            {
                var h = (Hashtable)jsonItem;
                if (h.ContainsKey("code"))
                {
                    if (IsString(h["code"]))
                    {
                        var codeText = h["code"].ToString();
                        if (codeText != string.Empty && MathUsefull.IsNumber(codeText))
                            subCalculation.CalculationCode = Converter.ToInt(codeText);
                    }
                    else if (IsNumber(h["code"]))
                    {
                        // Here the numeric code goes through Converter.ToInt rather than
                        // Convert.ToInt32, unlike the top-level calculation code.
                        subCalculation.CalculationCode = Converter.ToInt((double)h["code"]);
                    }
                }
                JSONItemProperties(h, subCalculation.Properties);
            }

        }


        // Calculation ranking
        // ReSharper disable once InconsistentNaming
        /// <summary>
        /// JSON Item - SubCalculation.ranking parsing function
        /// </summary>
        /// <param name="jsonItem">item to parse</param>
        /// <param name="calculation">Calculation instance to put data into</param>
        private void JSONItemToCalculationRanking(object jsonItem, ICalculation calculation)
        {
            // A non-hash ranking value is ignored. Each field is set only when its key is present.
            if (!IsHash(jsonItem)) return;

            var hRnk = (Hashtable)jsonItem;

            if (hRnk.ContainsKey("active"))
                calculation.RankingOptions.IsActivate = JSONItemConvertToBool(hRnk["active"]);

            if (hRnk.ContainsKey("orientation"))
            {
                if (IsNumber(hRnk["orientation"]) || IsString(hRnk["orientation"]))
                {
                    // Numbers arrive as doubles, so 0.0 prints as "0"; lowercasing makes "V" and
                    // "Vertical" match too. Values that match no alias leave the orientation
                    // unchanged.
                    string orientation = hRnk["orientation"].ToString().ToLower();

                    if (orientation == "0" || orientation == "v" || orientation == "vertical")
                        calculation.RankingOptions.Orientation = eRankingOrientation.Vertical;
                    else if (hRnk["orientation"].ToString() == "1" || orientation == "h" || orientation == "horizontal")
                        calculation.RankingOptions.Orientation = eRankingOrientation.Horizontal;
                }
            }

            if (hRnk.ContainsKey("digits") && IsNumber(hRnk["digits"]))
            {
                int digit = Converter.ToInt((double)hRnk["digits"]);

                // Only -1 through 9 are stored. For example 10 or -2 is ignored and the previous
                // SignificantDigit stays.
                if (digit >= -1 && digit <= 9)
                {
                    calculation.RankingOptions.SignificantDigit = digit;
                }
            }

            if (hRnk.ContainsKey("ascending"))
                calculation.RankingOptions.IsAscending = JSONItemConvertToBool(hRnk["ascending"]);
        }

        /// <summary>
        /// JSON Item - xTabSettings advanced sort parsing function
        /// </summary>
        /// <param name="advancedSort">xTabSettings merge option advanced sort</param>
        /// <param name="value">item to parse</param>
        private void JSONItemXTabSettingsAdvancedSort(IMergeOptionsAdvancedSort advancedSort, object value)
        {
            if (!IsHash(value)) return;

            var item = (Hashtable)value;

            // After this loop the whole hash is also passed to JSONItemProperties, so keys read
            // here may be read a second time as properties.
            foreach (string key in item.Keys)
            {
                switch (key)
                {
                    case "calculation":
                        // A non-number calculation code skips the key and keeps the earlier
                        // CalculationCode.
                        if (!IsNumber(item[key])) continue;
                        advancedSort.CalculationCode = Converter.ToInt((double)item[key]);
                        break;
                    case "calculationScript":
                        if (!IsString(item[key])) continue;
                        // Script and base script are stored in their Uglify form, like the
                        // calculation scripts.
                        advancedSort.Script = _syvonixScriptAdaptor.Uglify((string)item[key]);
                        break;
                    case "calculationBaseScript":
                        if (!IsString(item[key])) continue;
                        advancedSort.BaseScript = _syvonixScriptAdaptor.Uglify((string)item[key]);
                        break;
                    case ParamQuestion:
                        // A string is looked up as a shortcut or key. A hash tries "key" first and
                        // then the shortcut entry. If nothing resolves, QuestionKey is left as it
                        // was.
                        if (IsString(item[key]))
                        {
                            var q = QuestionFactory.GetQuestionByShortcutOrKey(_context, item[key].ToString());
                            if (q == null) continue;
                            advancedSort.QuestionKey = q.Key;
                        }
                        else if (IsHash(item[key]))
                        {
                            var questionDefinition = (Hashtable)item[key];
                            IQuestion rQuest = null;
                            if (questionDefinition.ContainsKey("key"))
                            {
                                rQuest = QuestionFactory.GetQuestionByShortcutOrKey(_context, questionDefinition["key"].ToString());
                            }

                            if (rQuest == null && questionDefinition.ContainsKey(ParamShortcut))
                            {
                                rQuest = QuestionFactory.GetQuestionByShortcutOrKey(_context, questionDefinition[ParamShortcut].ToString());
                            }

                            if (rQuest == null) continue;
                            advancedSort.QuestionKey = rQuest.Key;
                        }
                        break;
                    case "responseIndex":
                        if (IsNumber(item[key]))
                        {
                            // ResponseIndex is stored without a range check against the question's
                            // responses.
                            advancedSort.ResponseIndex = Converter.ToInt((double)item[key]);
                        }
                        break;
                    case "ascending":
                        advancedSort.Ascending = JSONItemConvertToBool(item[key]);
                        break;
                }
            }
            
            // Properties
            JSONItemProperties(item, advancedSort.Properties);
        }
    }
}
