/*
 * Handles the export and portfolio actions of the embedded cross-tab endpoint. Each Execute method
 * reads parameters from _request and checks _context's authentication and authorization. It then
 * either reports an error key through SetException and returns false, or writes a result and
 * returns true. Export requests enter through ExecuteExportTo, which picks an entity, and
 * ExecuteExportToExcelEntities, which builds ExportSettings and hands them to a per-entity
 * exporter whose data tables ExportToExcel writes; tab styles, chart templates and portfolio link
 * themes instead stream a zip straight to the response. Every file download is wrapped by
 * PrepareResponseForFileDownload before writing to _response.OutputStream and
 * EndResponseForFileDownload after. Portfolio actions share GetPortfolio, which resolves the
 * target from the session's bound portfolio or from request parameters, and return JSON through
 * SetSuccessOutput.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using SyvonixVistaCmn.Activity;
using SyvonixVistaCmn.Analysis.RawData;
using SyvonixVistaCmn.Analysis.XTab;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Export;
using SyvonixVistaCmn.Layout;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Survey.Scripting;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.User;

namespace BrivaRix.Models
{
    public partial class XTabAjaxEmbed : IExceptionnable
    {
        /// <summary>
        /// Picks what to export. Sessions signed in by portfolio link or token are fixed to the
        /// portfolio entity, and token-URL sessions to the crosstab, whatever the request says.
        /// Only other sessions read the entity parameter.
        /// </summary>
        private bool ExecuteExportTo()
        {
            string entityParam = string.Empty;
            switch (_context.Authentication)
            {
                case AuthenticationType.PortfolioLink:
                case AuthenticationType.Token:
                    entityParam = ParamPortfolio;
                    break;
                case AuthenticationType.TokenUrl:
                    entityParam = "crosstab";
                    break;
            }
            // The string.Empty test lets an entity forced by the switch above win over the request
            // parameter.
            if (entityParam == string.Empty && _request.Contains(ParamEntity))
            {
                entityParam = _request[ParamEntity].ToString();
            }
            if (entityParam == string.Empty)
            {
                SetException("error.expectedEntityParameter");
                return false;
            }
            // Lowercasing makes the match case-insensitive, so "RawData" and "rawdata" are treated
            // alike.
            entityParam = entityParam.ToLowerInvariant();
            switch (entityParam)
            {
                case "crosstab":
                case "rawdata":
                case "interviews":
                case ParamPortfolio:
                case "activity":
                case "activitystats":
                    // These six entities share one path that needs a file format and builds
                    // ExportSettings; "interviews" reaches the same raw data exporter as
                    // "rawdata".
                    return ExecuteExportToExcelEntities(entityParam);
                case "tabstyle":
                    return ExecuteExportTabStyle();
                case "charttemplate":
                    return ExecuteExportChartTemplate();
                case "portfoliolinktheme":
                    return ExecuteExportPortfolioLinkTheme();
                default:
                    SetException("error.invalidEntityParameter");
                    return false;
            }
        }

        /// <summary>
        /// Validates the file format (excel or iris, any case) and the optional file name, then
        /// dispatches on the entity, which arrives already lowercased from ExecuteExportTo.
        /// </summary>
        private bool ExecuteExportToExcelEntities(string entity)
        {
            if (!_request.Contains(ParamFileFormat))
            {
                SetException("error.expectedFileFormatParameter");
                return false;
            }
            ExportSettings.eFormat fileFormat = ExportSettings.eFormat.None;
            string fileFormatParam = _request[ParamFileFormat].ToString();
            string fileFormatLower = fileFormatParam.ToLowerInvariant();
            // Any other value leaves fileFormat at None, which the next test turns into an error.
            if(fileFormatLower == "excel")
            {
                fileFormat = ExportSettings.eFormat.Excel;
            }
            else if(fileFormatLower == "iris")
            {
                fileFormat = ExportSettings.eFormat.Iris;
            }
            if(fileFormat == ExportSettings.eFormat.None)
            {
                SetException("error.invalidFileFormat");
                return false;
            }
            // The default name is the cleaned entity, e.g. "crosstab.xlsx". A supplied name is
            // cleaned first and must already end in .xls or .xlsx in any case. Unlike the zip
            // exports below, no extension is appended, so "report" is rejected while "Report.XLSX"
            // passes.
            string fileName = CleanFileName(entity) + ".xlsx";
            if (_request.Contains(ParamFileName))
            {
                fileName = CleanFileName(_request[ParamFileName].ToString());
                if (!fileName.EndsWith(".xls", StringComparison.InvariantCultureIgnoreCase) &&
                    !fileName.EndsWith(".xlsx", StringComparison.InvariantCultureIgnoreCase))
                {
                    SetException("error.invalidFileExtension");
                    return false;
                }
            }
            // When true, the exporters below replace settings.FileName with a name built from the
            // result's title, if they find a usable one.
            bool fileNameFromTitle = false;
            if (_request.Contains(ParamFileNameFromTitle))
            {
                fileNameFromTitle = JSONItemConvertToBool(_request[ParamFileNameFromTitle]);
            }
            ExportSettings settings = new ExportSettings(fileName, fileFormat, fileNameFromTitle);
            // Repeats the entity match because this method dispatches on its own argument; the
            // default branch answers any entity with no exporter here.
            switch (entity)
            {
                case "rawdata":
                case "interviews":
                    return ExportRawDataTo(settings);
                case "crosstab":
                    return ExportCrossTabTo(settings);
                case ParamPortfolio:
                    return ExportPortfolioTo(settings);
                case "activity":
                    return ExportActivityTo(settings);
                case "activitystats":
                    return ExportActivityStatsTo(settings);
                default:
                    SetException("error.invalidEntityParameter");
                    return false;
            }
        }

        /// <summary>
        /// Streams a tab style as a zip and needs access to the tabStyles properties. The style is
        /// chosen by numeric id, or by name when no id (or id 0) is given; a non-numeric id is an
        /// error rather than a fallback to the name.
        /// </summary>
        private bool ExecuteExportTabStyle()
        {
            if (_context.Authorization == null || !_context.Authorization.IsAccessible("properties", "tabStyles"))
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            int tabStyleId = 0;
            if (_request.Contains(ParamId))
            {
                string idParam = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(idParam))
                {
                    tabStyleId = Converter.ToInt(idParam);
                }
                else
                {
                    SetException("error.invalidTabStyleId");
                    return false;
                }
            }
            // Id 0 means no id was given, so the name lookup runs; GetId returning 0 for an
            // unknown name leads to the not-found error below.
            if (tabStyleId == 0 && _request.Contains(ParamName))
            {
                string tabStyleName = _request[ParamName].ToString();
                tabStyleId = GetId(Table.TabStyles, tabStyleName);
            }
            if (tabStyleId == 0)
            {
                SetException("error.cannotFoundSpecifyTabStyle");
                return false;
            }
            ITabStyle tabStyle = TabStyleFactory.GetTabStyle(_context, tabStyleId);
            // A factory result with Id 0 counts as missing, the same as null.
            if (tabStyle == null || tabStyle.Id == 0)
            {
                SetException("error.cannotFoundSpecifyTabStyle");
                return false;
            }
            // The format defaults to less; only less or css, in any case, is accepted.
            string fileFormatParam = _request.Contains(ParamFileFormat) ? _request[ParamFileFormat].ToString() : "less";
            fileFormatParam = fileFormatParam.ToLowerInvariant();
            if (fileFormatParam != "less" && fileFormatParam != "css")
            {
                SetException("error.invalidFileFormat");
                return false;
            }
            eTabStyleFormat tabStyleFormat = fileFormatParam == "less" ? eTabStyleFormat.Less : eTabStyleFormat.Css;
            // The default zip name comes from the style's own name. A supplied name is cleaned and
            // gets ".zip" appended when it lacks it, e.g. "styles" becomes "styles.zip".
            string fileName = CleanFileName(tabStyle.Name) + ".zip";
            if (_request.Contains(ParamFileName))
            {
                fileName = CleanFileName(_request[ParamFileName].ToString());
                if (!fileName.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
                {
                    fileName += ".zip";
                }
            }
            // Headers are set before the style writes to OutputStream, and the response is ended
            // only after the export has written its content.
            PrepareResponseForFileDownload("application/x-compressed", fileName);
            tabStyle.Export(tabStyleFormat, _response.OutputStream);
            EndResponseForFileDownload();
            return true;
        }

        /// <summary>
        /// Same lookup and download flow as ExecuteExportTabStyle, gated on chartTemplates access;
        /// there is no format choice, and the template writes its own zip.
        /// </summary>
        private bool ExecuteExportChartTemplate()
        {
            if (_context.Authorization == null || !_context.Authorization.IsAccessible("properties", "chartTemplates"))
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            int chartTemplateId = 0;
            if (_request.Contains(ParamId))
            {
                string idParam = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(idParam))
                {
                    chartTemplateId = Converter.ToInt(idParam);
                }
                else
                {
                    SetException("error.invalidChartTemplateId");
                    return false;
                }
            }
            if (chartTemplateId == 0 && _request.Contains(ParamName))
            {
                string chartTemplateName = _request[ParamName].ToString();
                chartTemplateId = GetId(Table.ChartTemplates, chartTemplateName);
            }
            if (chartTemplateId == 0)
            {
                SetException("error.cannotFoundSpecifyChartTemplate");
                return false;
            }
            IChartTemplate chartTemplate = ChartTemplateFactory.GetChartTemplate(_context, chartTemplateId);
            if (chartTemplate == null || chartTemplate.Id == 0)
            {
                SetException("error.cannotFoundSpecifyChartTemplate");
                return false;
            }
            string fileName = CleanFileName(chartTemplate.Name) + ".zip";
            if (_request.Contains(ParamFileName))
            {
                fileName = CleanFileName(_request[ParamFileName].ToString());
                if (!fileName.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
                {
                    fileName += ".zip";
                }
            }
            PrepareResponseForFileDownload("application/x-compressed", fileName);
            chartTemplate.Export(_response.OutputStream);
            EndResponseForFileDownload();
            return true;
        }

        /// <summary>
        /// Same flow for portfolio link themes. Access needs both the portfolioLinks and the
        /// portfolios permission to be other than None; either one at None refuses the request.
        /// </summary>
        private bool ExecuteExportPortfolioLinkTheme()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("portfolioLinks") == eGlobalPermission.None || _context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            int themeId = 0;
            if (_request.Contains(ParamId))
            {
                string idParam = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(idParam))
                {
                    themeId = Converter.ToInt(idParam);
                }
                else
                {
                    SetException("error.invalidThemeId");
                    return false;
                }
            }
            if (themeId == 0 && _request.Contains(ParamName))
            {
                string themeName = _request[ParamName].ToString();
                themeId = GetId(Table.PortfolioLinksThemes, themeName);
            }
            if (themeId == 0)
            {
                SetException("error.cannotFoundTheme");
                return false;
            }
            IPortfolioLinkTheme portfolioLinkTheme = PortfolioFactory.GetTheme(_context, themeId);
            if (portfolioLinkTheme == null || portfolioLinkTheme.Id == 0)
            {
                SetException("error.cannotFoundTheme");
                return false;
            }
            string fileName = CleanFileName(portfolioLinkTheme.Name) + ".zip";
            if (_request.Contains(ParamFileName))
            {
                fileName = CleanFileName(_request[ParamFileName].ToString());
                if (!fileName.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
                {
                    fileName += ".zip";
                }
            }
            PrepareResponseForFileDownload("application/x-compressed", fileName);
            portfolioLinkTheme.Export(_response.OutputStream);
            EndResponseForFileDownload();
            return true;
        }

        /// <summary>
        /// DoCrossTab receives the settings. A null or empty page collection is reported as no
        /// result before any response is written.
        /// </summary>
        private bool ExportCrossTabTo(ExportSettings settings)
        {
            IXTabResultPageCollection result = DoCrossTab(settings);
            if (result == null || result.Count == 0)
            {
                SetException("error.noResult");
                return false;
            }
            if(settings.FileNameFromTitle)
            {
                // For a name from the title, the portfolio item name wins over the first page's
                // title. An item name of "Brand survey" with a title of "Table 1" gives
                // CleanFileName("Brand survey") + ".xlsx". If cleaning leaves an empty string, the
                // name chosen in ExecuteExportToExcelEntities stays.
                if (!string.IsNullOrEmpty(result[0].Title) || !string.IsNullOrEmpty(result.Definition.PortfolioItemName))
                {
                    string fileName = string.IsNullOrEmpty(result.Definition.PortfolioItemName) ? result[0].Title : result.Definition.PortfolioItemName;
                    fileName = CleanFileName(fileName);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        if (settings.Format == ExportSettings.eFormat.Excel || settings.Format == ExportSettings.eFormat.Iris)
                        {
                            fileName += ".xlsx";
                        }
                    }
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        settings.FileName = fileName;
                    }
                }
            }
            // SkipSummary is set before ToDataTableCollection because the tables are built from
            // these same settings.
            if (settings.Format == ExportSettings.eFormat.Iris)
            {
                settings.SkipSummary = true;
            }
            return ExportToExcel(result.ToDataTableCollection(settings), settings);
        }

        /// <summary>
        /// Runs an activity raw data query and exports its single table. A null definition returns
        /// false without setting an error in this method.
        /// </summary>
        private bool ExportActivityTo(ExportSettings settings)
        {
            IActivityRawDataDefinition definition = GetActivityDefinition();
            if(definition == null)
            {
                return false;
            }
            IActivityRawData activityRawData = ActivityFactory.GetRawData(_context, definition);
            // A failed run reports the query's own exception message when there is one, otherwise
            // the generic error key.
            if (!activityRawData.Execute())
            {
                string msgError = "error.unhandleError";
                if (activityRawData.LastException != null)
                {
                    msgError = activityRawData.LastException.Message;
                }
                SetException(msgError);
                return false;
            }
            if (activityRawData.Result == null)
            {
                SetException("error.unhandleError");
                return false;
            }
            IActivityRawDataResult result = activityRawData.Result;
            // Only the result title feeds the name here, and ".xlsx" is appended for the Excel
            // format alone.
            if (settings.FileNameFromTitle && !string.IsNullOrEmpty(result.Title))
            {
                string fileName = result.Title;
                fileName = CleanFileName(fileName);
                if (!string.IsNullOrEmpty(fileName) && settings.Format == ExportSettings.eFormat.Excel)
                {
                    fileName += ".xlsx";
                }
                if (!string.IsNullOrEmpty(fileName))
                {
                    settings.FileName = fileName;
                }
            }
            // The collection starts empty and receives one table, which ExportToExcel writes as
            // one sheet.
            IExportDataTableCollection dataTableCollection = ExportDataTableFactory.GetDataTableCollection("");
            dataTableCollection.Add(result.ResultToDataTable());
            return ExportToExcel(dataTableCollection, settings);
        }

        /// <summary>
        /// Same run, check, name and export sequence as ExportActivityTo, applied to activity
        /// statistics.
        /// </summary>
        private bool ExportActivityStatsTo(ExportSettings settings)
        {
            IActivityStatsDefinition definition = GetActivityStatsDefinition();
            if (definition == null)
            {
                return false;
            }
            IActivityStats activityStats = ActivityFactory.GetStats(_context, definition);
            if (!activityStats.Execute())
            {
                string msgError = "error.unhandleError";
                if (activityStats.LastException != null)
                {
                    msgError = activityStats.LastException.Message;
                }
                SetException(msgError);
                return false;
            }
            if (activityStats.Result == null)
            {
                SetException("error.unhandleError");
                return false;
            }
            IActivityStatsResult result = activityStats.Result;
            if (settings.FileNameFromTitle && !string.IsNullOrEmpty(result.Title))
            {
                string fileName = result.Title;
                fileName = CleanFileName(fileName);
                if (!string.IsNullOrEmpty(fileName) && settings.Format == ExportSettings.eFormat.Excel)
                {
                    fileName += ".xlsx";
                }
                if (!string.IsNullOrEmpty(fileName))
                {
                    settings.FileName = fileName;
                }
            }
            IExportDataTableCollection dataTableCollection = ExportDataTableFactory.GetDataTableCollection("");
            dataTableCollection.Add(result.ResultToDataTable());
            return ExportToExcel(dataTableCollection, settings);
        }

        /// <summary>
        /// Builds the raw data analysis from the request's definition and settings and runs it. The
        /// name-from-title rule matches ExportCrossTabTo, with the definition's portfolio item name
        /// winning over the result title.
        /// </summary>
        private bool ExportRawDataTo(ExportSettings settings)
        {
            IRawDataDefinition definition = GetRawDataDefinition();
            IRawDataSettings rawDataSettings = GetRawDataSettings();
            IRawData rawDataAnalysis = SyvonixVistaCmn.Analysis.RawData.RawDataFactory.GetRawData(_context, definition, rawDataSettings);
            if (!rawDataAnalysis.Execute())
            {
                SetException(rawDataAnalysis.LastException != null ? rawDataAnalysis.LastException.Message : "error.unhandleError");
                return false;
            }
            IRawDataResult result = rawDataAnalysis.Result;
            if (settings.FileNameFromTitle)
            {
                if (!string.IsNullOrEmpty(result.Title) || !string.IsNullOrEmpty(definition.PortfolioItemName))
                {
                    string fileName = string.IsNullOrEmpty(definition.PortfolioItemName) ? result.Title : definition.PortfolioItemName;
                    fileName = CleanFileName(fileName);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        if (settings.Format == ExportSettings.eFormat.Excel || settings.Format == ExportSettings.eFormat.Iris)
                        {
                            fileName += ".xlsx";
                        }
                    }
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        settings.FileName = fileName;
                    }
                }
            }
            IExportDataTableCollection dataTableCollection = ExportDataTableFactory.GetDataTableCollection("");
            // The table is built from the export settings after FileName may have been changed
            // above.
            dataTableCollection.Add(result.ResultToDataTable(settings));
            return ExportToExcel(dataTableCollection, settings);
        }

        /// <summary>
        /// Builds export options according to the session type, then exports every table the
        /// portfolio produces. The three authentication tests are independent, and each session
        /// type matches at most one of them.
        /// </summary>
        private bool ExportPortfolioTo(ExportSettings settings)
        {
            IPortfolio portfolio = GetPortfolio();
            if(portfolio == null)
            {
                return false;
            }
            IPortfolioExportOptions exportOptions = PortfolioFactory.GetExportOptions();
            // Signed-in admins and users can narrow the export to a sub-population and replace
            // rows, columns and edges. An empty or missing profile leaves that option as
            // GetExportOptions made it.
            if (_context.Authentication == AuthenticationType.Admin || _context.Authentication == AuthenticationType.User)
            {
                ISubPopulation subPop = GetXTabSubPopulation();
                if (subPop != null)
                {
                    exportOptions.SubPopulationIds.Add(subPop.Id);
                }
                IQuestionCollection rows = GetProfile(ParamProfileRows, ParamRows);
                if (rows != null && rows.Count > 0)
                {
                    exportOptions.Rows = rows;
                }
                IQuestionCollection columns = GetProfile(ParamProfileColumns, ParamColumns);
                if (columns != null && columns.Count > 0)
                {
                    exportOptions.Columns = columns;
                }
                IQuestionCollection edges = GetProfile(ParamProfileEdges, ParamEdges);
                if (edges != null && edges.Count > 0)
                {
                    exportOptions.Edges = edges;
                }
            }
            // For token sessions the sub-population comes only from the token's options. Naming
            // one that cannot be resolved fails the whole export instead of exporting it
            // unfiltered.
            if (_context.Authentication == AuthenticationType.Token || _context.Authentication == AuthenticationType.TokenUrl)
            {
                if (_tokenOptions != null && _tokenOptions.ContainsKey("subpopulation"))
                {
                    ISubPopulation subPop = GetXTabSubPopulation(_tokenOptions["subpopulation"]);
                    if (subPop == null)
                    {
                        SetException("error.cannotFoundSpecifySubPopulation");
                        return false;
                    }
                    exportOptions.SubPopulationIds.Add(subPop.Id);
                }
            }
            // Portfolio link sessions start with the link's default sub-population, which is added
            // unless DefaultId is -9999, then add the requested ones.
            if (_context.Authentication == AuthenticationType.PortfolioLink)
            {
                IPortfolioLink link = _context.PortfolioLink;
                if (link.SubPopulationEntity.DefaultId != -9999)
                {
                    exportOptions.SubPopulationIds.Add(link.SubPopulationEntity.DefaultId);
                }
                // Survey-sourced data loads the wave collection here, and the wave filter below
                // selects from it.
                if (_context.Survey != null && _context.Survey.DataSource.Type == eDataSourceType.Survey)
                {
                    exportOptions.Waves = WaveFactory.GetCollection(_context);
                }
                // A single value is wrapped in a list so both shapes share the loop. Each value is
                // resolved by id or name and kept only when the link allows it. In Single
                // selection mode the loop stops after the first entry, even when that entry was
                // empty or refused: ["A","B"] considers only "A".
                if (_request.Contains(ParamSubPopulation))
                {
                    ArrayList values = new ArrayList();
                    if (_request.IsArray(ParamSubPopulation))
                    {
                        values = (ArrayList)_request[ParamSubPopulation];
                    }
                    else
                    {
                        values.Add(_request[ParamSubPopulation]);
                    }
                    if (values.Count > 0)
                    {
                        foreach (object entry in values)
                        {
                            string value = entry.ToString();
                            if (!string.IsNullOrEmpty(value))
                            {
                                int id = GetId(Table.SubPopulations, value);
                                if (id != 0 && link.SubPopulationEntity.IsAllowed(id))
                                {
                                    exportOptions.SubPopulationIds.Add(id);
                                }
                            }
                            if (link.SubPopulationEntity.SelectionMode == ePortfolioLinkEntitySelectionMode.Single)
                            {
                                break;
                            }
                        }
                    }
                }
                // Repeats the survey test above, so exportOptions.Waves holds the collection
                // loaded there. Only an array parameter is read.
                if (_context.Survey != null && _context.Survey.DataSource.Type == eDataSourceType.Survey && _request.Contains(ParamWaves) && _request.IsArray(ParamWaves))
                {
                    ArrayList waves = (ArrayList)_request[ParamWaves];
                    List<int> waveIds = new List<int>();
                    for (int i = 0; i < waves.Count; i++)
                    {
                        // Entries that pass IsNumber are unboxed as double and converted, so 3.0
                        // gives wave 3. Ids not in the loaded collection are dropped.
                        if (IsNumber(waves[i]))
                        {
                            int waveId = Convert.ToInt32((Double)waves[i]);
                            if (exportOptions.Waves.Contains(waveId))
                            {
                                waveIds.Add(waveId);
                            }
                        }
                    }
                    // Selection is rewritten only when at least one id survived. With waves 1, 2
                    // and 3 and a request of [2, 9], only wave 2 stays selected. A request with no
                    // known ids leaves every wave as loaded.
                    if (waveIds.Count > 0)
                    {
                        foreach (IWave wave in exportOptions.Waves)
                        {
                            wave.IsSelected = waveIds.Contains(wave.Id);
                        }
                    }
                }
            }
            // A null or empty collection is reported as no results rather than producing an empty
            // workbook.
            IExportDataTableCollection dataTableCollection = portfolio.ToDataTableCollection(exportOptions);
            if (dataTableCollection != null && dataTableCollection.Count > 0)
            {
                return ExportToExcel(dataTableCollection, settings);
            }
            else
            {
                SetException("error.noResults");
                return false;
            }
        }

        /// <summary>
        /// Writes each non-null table as a sheet straight to the response. Close runs before
        /// EndResponseForFileDownload so the workbook is finished on the stream before the response
        /// ends. Formats other than Excel and Iris write nothing and report an error.
        /// </summary>
        private bool ExportToExcel(IBasicList<IExportDataTable> dataTables, ExportSettings settings)
        {
            if (settings.Format == ExportSettings.eFormat.Excel || settings.Format == ExportSettings.eFormat.Iris)
            {
                PrepareResponseForFileDownload(settings);
                IExport exportToXlsGenerator = new ExportToXlsGen(_context, _response.OutputStream);
                foreach (IExportDataTable dataTable in dataTables)
                {
                    if (dataTable != null)
                    {
                        exportToXlsGenerator.AddSheet(dataTable);
                    }
                }
                exportToXlsGenerator.Close();
                EndResponseForFileDownload();
                return true;
            }
            SetException("error.unknowErrorDuringExport");
            return false;
        }

        private bool ExecuteGetLanguages()
        {
            ISurveyLanguageCollection languages = SurveyFactory.GetLanguages(_context);
            SetSuccessOutput(languages.ToJSON(), false);
            return true;
        }

        /// <summary>
        /// The checks run in order (levels access, survey settings for the user, then the level
        /// list), and each failure has its own error key.
        /// </summary>
        private bool ExecuteGetLevels()
        {
            if (_context.Authorization == null || !_context.Authorization.IsAccessible("properties", "levels"))
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            if (_context.SurveySettings == null)
            {
                SetException("error.cannotFoundSettingsForUserAndSurvey");
                return false;
            }
            // List Of levels
            ILoopLevelCollection levels = LoopLevelFactory.GetCollection(_context);
            if (levels == null)
            {
                SetException("error.cannotFoundListOfLevels");
                return false;
            }
            SetSuccessOutput(levels.ToJSON(), false);
            return true;
        }

        /// <summary>
        /// Logout always reports success with an empty payload. The stored session is touched only
        /// when both the explicit-token flag and the authenticity token are sent.
        /// </summary>
        private bool ExecuteLogout()
        {
            if (_request.Contains(ParamExplicitAuthenticityToken) && _request.Contains(ParamAuthenticityToken))
            {
                IUser user = FindByAuthenticityToken(_request[ParamAuthenticityToken].ToString());
                // The activity event is set up when none exists yet, before any change to the
                // user's session record.
                if (_activityEvent == null)
                {
                    InitActivityEvent();
                }
                // The user's last session id is cleared only for one client application name, and
                // only when concurrent sessions are disabled for that user and the stored id is
                // this session's. Signing out of an older session therefore leaves a newer
                // session's record untouched.
                if (_context.ClientApplicationName.ToLowerInvariant() == "askiavista" && user != null && user.IsConcurrentSessionsDisabled() && user.LastSessionId == _context.SessionId)
                {
                    user.SaveLastSessionId("");
                }
            }
            SetSuccessOutput(string.Empty, false);
            return true;
        }

        /// <summary>
        /// Lists a portfolio's items. Token sessions use the portfolio bound at sign-in. All other
        /// sessions must name a portfolio in the portfolio parameter; the id parameter is not read
        /// here.
        /// </summary>
        private bool ExecuteGetPortfolioItems()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            if (_context.Authentication == AuthenticationType.Token)
            {
                // Mirrors GetPortfolio for bound portfolios: null, Id 0 and deleted all read as
                // not found.
                if (_portfolio == null || _portfolio.Id == 0 || _portfolio.IsDeleted)
                {
                    SetException("error.cannotFoundPortfolio");
                    return false;
                }
                JSONPortfolioSettings portfolioSettings = new JSONPortfolioSettings(false, false, null, null, null){OnlyWithToken = true, TokenOptions = _tokenOptions};
                SetSuccessOutput(_portfolio.Items.ToJSON(portfolioSettings), false);
                return true;
            }
            if (!_request.Contains(ParamPortfolio))
            {
                SetException("error.expectedPortfolioParam");
                return false;
            }
            // GetId resolves the parameter as an id or a name, and zero or a negative value means
            // no match.
            int portfolioId = GetId(Table.Portfolios, _request[ParamPortfolio].ToString());
            if (portfolioId <= 0)
            {
                SetException("error.cannotFoundPortfolio");
                return false;
            }
            IPortfolio portfolio = PortfolioFactory.GetPortfolio(_context, portfolioId);
            if (portfolio == null)
            {
                SetException("error.cannotFoundPortfolio");
                return false;
            }
            // A deleted portfolio gets its own error key, distinct from not found.
            if (portfolio.IsDeleted)
            {
                SetException("error.portfolioDeleted");
                return false;
            }
            SetSuccessOutput(portfolio.Items.ToJSON(), false);
            return true;
        }

        /// <summary>
        /// Returns one item's JSON with question properties shown, verbosity taken from the
        /// request, and crosstab and raw data settings. A null from GetPortfolioItem ends the call
        /// without an error being set here.
        /// </summary>
        private bool ExecuteGetPortfolioItem()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            IPortfolioItem portfolioItem = GetPortfolioItem();
            if (portfolioItem == null)
            {
                return false;
            }
            JSONQuestionSettings questionSettings = new JSONQuestionSettings(_syvonixScriptAdaptor, true, false, false){ShowProperties = true};
            JSONPortfolioSettings portfolioSettings = new JSONPortfolioSettings(true,
                                                                                IsVerbose(),
                                                                                questionSettings,
                                                                                GetJsonXTabSettings(),
                                                                                GetRawDataSettings());
            string additionalParameters = "";
            // Only crosstab and raw data items carry additional parameters; other item types send
            // an empty string.
            switch (portfolioItem.Type)
            {
                case ePortfolioItemType.XTab:
                    additionalParameters = GetCrossTabAdditionalParameters(portfolioItem.Definition);
                    break;
                case ePortfolioItemType.RawData:
                    additionalParameters = GetRawAdditionalParameters(portfolioItem.RawDataDefinition);
                    break;
            }
            SetSuccessOutput(portfolioItem.ToJSON(portfolioSettings), additionalParameters, false);
            return true;
        }

        private bool ExecuteGetPortfolios()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            IPortfolioCollection portfolios = PortfolioFactory.GetPortfolioCollection(_context);
            if (portfolios == null)
            {
                SetException("error.cannotFoundListOfPortfolios");
                return false;
            }
            SetSuccessOutput(portfolios.ToJSON(), false);
            return true;
        }

        private bool ExecuteGetPortfolio()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            // GetPortfolio sets its own error before returning null.
            IPortfolio portfolio = GetPortfolio();
            if (portfolio == null)
            {
                return false;
            }
            // As in ExecuteGetPortfolioItems, token sessions only see the items exposed through
            // the token options.
            if (_context.Authentication == AuthenticationType.Token || _context.Authentication == AuthenticationType.PortfolioItemToken)
            {
                JSONPortfolioSettings portfolioSettings = new JSONPortfolioSettings(false, false, null, null, null){OnlyWithToken = true, TokenOptions = _tokenOptions};
                SetSuccessOutput(portfolio.ToJSON(portfolioSettings), false);
                return true;
            }
            SetSuccessOutput(portfolio.ToJSON(), false);
            return true;
        }

        /// <summary>
        /// Resolves the portfolio a request targets. Returns null after SetException when it
        /// cannot. Portfolio-link and portfolio-token sessions always get the portfolio bound at
        /// sign-in, and portfolio-item-token sessions the portfolio of their item; no parameter is
        /// read for them. Other callers need the "portfolios" permission and name a portfolio of
        /// the current survey by id or name in the portfolio parameter, or else in the id parameter.
        /// </summary>
        private IPortfolio GetPortfolio()
        {
            if (_context.Authentication == AuthenticationType.PortfolioLink || _context.Authentication == AuthenticationType.Token)
            {
                if (_portfolio == null || _portfolio.Id == 0 || _portfolio.IsDeleted)
                {
                    SetException("error.cannotFoundPortfolio");
                    return null;
                }
                return _portfolio;
            }
            if (_context.Authentication == AuthenticationType.PortfolioItemToken)
            {
                // A missing item, a missing portfolio, Id 0 and a deleted portfolio all give the
                // same not-found key in this branch.
                IPortfolio itemPortfolio = _portfolioItem == null ? null : PortfolioFactory.GetPortfolio(_context, _portfolioItem.PortfolioId);
                if (itemPortfolio == null || itemPortfolio.Id == 0 || itemPortfolio.IsDeleted)
                {
                    SetException("error.cannotFoundPortfolio");
                    return null;
                }
                return itemPortfolio;
            }
            if (_context.Authorization == null || _context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return null;
            }
            // The portfolio parameter takes precedence; the id parameter is read only when the
            // portfolio parameter is absent.
            string idOrName = string.Empty;
            if (_request.Contains(ParamPortfolio))
            {
                idOrName = _request[ParamPortfolio].ToString();
            }
            else if (_request.Contains(ParamId))
            {
                idOrName = _request[ParamId].ToString();
            }
            if (idOrName == string.Empty)
            {
                SetException("error.expectedPortfolioParam");
                return null;
            }
            int portfolioId = GetId(Table.Portfolios, idOrName);
            if (portfolioId <= 0)
            {
                SetException("error.cannotFoundPortfolio");
                return null;
            }
            IPortfolio portfolio = PortfolioFactory.GetPortfolio(_context, portfolioId);
            // A numeric id skips the survey filter of GetId, so a portfolio of another survey is
            // reported as not found here.
            if (portfolio == null || portfolio.Id == 0 || portfolio.SurveyId != _context.Survey.Id)
            {
                SetException("error.cannotFoundPortfolio");
                return null;
            }
            // Deletion is checked after the survey test, so a deleted portfolio of another survey
            // still reads as not found.
            if (portfolio.IsDeleted)
            {
                SetException("error.portfolioDeleted");
                return null;
            }
            return portfolio;
        }

        /// <summary>
        /// Answers a token that signs in to this portfolio alone (the portfolioToken parameter).
        /// Its options hold the portfolio id under "portfolio", which InitWithPortfolioToken reads
        /// back.
        /// </summary>
        private bool ExecuteGetPortfolioToken()
        {
            // The permission check runs before GetPortfolio, so link and token sessions, which
            // GetPortfolio answers from their bound portfolio, also need the portfolios permission
            // here.
            if (_context.Authorization == null || _context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            IPortfolio portfolio = GetPortfolio();
            if (portfolio == null)
            {
                return false;
            }
            Hashtable options = new Hashtable();
            options[ParamPortfolio] = portfolio.Id;
            // An empty token from the factory is treated as a failure.
            string token = PortfolioFactory.GetToken(options);
            if (string.IsNullOrEmpty(token))
            {
                SetException("error.unhandleError");
                return false;
            }
            SetSuccessOutput(token, false);
            return true;
        }

        /// <summary>
        /// Creates a portfolio of the current survey when no id (or id 0) is given, otherwise
        /// renames the given one. Returns the saved portfolio's JSON.
        /// </summary>
        private bool ExecuteSavePortfolio()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            // A non-numeric id is an error, while a missing id leaves 0, which creates a
            // portfolio.
            int id = 0;
            if (_request.Contains(ParamId))
            {
                string idParam = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(idParam))
                {
                    id = Converter.ToInt(idParam);
                }
                else
                {
                    SetException("error.invalidPortfolioId");
                    return false;
                }
            }
            // Id 0 gives a new, unsaved portfolio, as in GetPortfolioItem.
            IPortfolio portfolio = PortfolioFactory.GetPortfolio(_context, id);
            if (portfolio == null)
            {
                SetException("error.cannotFoundPortfolio");
                return false;
            }
            // An existing portfolio must belong to the current survey and not be deleted before it
            // is renamed. A new one is bound to the current survey and gets ApplyTo 1.
            if (id != 0)
            {
                if (portfolio.Id == 0 || portfolio.SurveyId != _context.Survey.Id)
                {
                    SetException("error.cannotFoundPortfolio");
                    return false;
                }
                if (portfolio.IsDeleted)
                {
                    SetException("error.portfolioDeleted");
                    return false;
                }
            }
            else
            {
                portfolio.ApplyTo = 1;
                portfolio.SurveyId = _context.Survey.Id;
            }
            // Without a name parameter the portfolio is saved with its name unchanged.
            if (_request.Contains(ParamName))
            {
                portfolio.Name = _request[ParamName].ToString();
            }
            if (portfolio.Save())
            {
                SetSuccessOutput(portfolio.ToJSON(), false);
                return true;
            }
            // On failure the message comes from the portfolio's LastException.
            SetException(portfolio.LastException.Message);
            return false;
        }

        /// <summary>
        /// Deletes the portfolio given by its numeric id and returns the deleted portfolio's JSON.
        /// </summary>
        private bool ExecuteDeletePortfolio()
        {
            if (_context.Authorization == null || _context.Authorization.GetPermission("portfolios") == eGlobalPermission.None)
            {
                SetException("error.unauthorizedQuery");
                return false;
            }
            // A non-numeric id gets its own error, while a missing id and id 0 both end as not
            // found, since deletion needs an existing record.
            int id = 0;
            if (_request.Contains(ParamId))
            {
                string idParam = _request[ParamId].ToString();
                if (MathUsefull.IsNumber(idParam))
                {
                    id = Converter.ToInt(idParam);
                }
                else
                {
                    SetException("error.invalidPortfolioId");
                    return false;
                }
            }
            if (id == 0)
            {
                SetException("error.cannotFoundPortfolio");
                return false;
            }
            IPortfolio portfolio = PortfolioFactory.GetPortfolio(_context, id);
            // The checks match GetPortfolio's: a portfolio of another survey reads as not found,
            // and a deleted one gets its own key.
            if (portfolio == null || portfolio.Id == 0 || portfolio.SurveyId != _context.Survey.Id)
            {
                SetException("error.cannotFoundPortfolio");
                return false;
            }
            if (portfolio.IsDeleted)
            {
                SetException("error.portfolioDeleted");
                return false;
            }
            // The JSON is built only after Delete succeeds, from the same object.
            if (portfolio.Delete())
            {
                SetSuccessOutput(portfolio.ToJSON(), false);
                return true;
            }
            SetException(portfolio.LastException.Message);
            return false;
        }
    }
}
