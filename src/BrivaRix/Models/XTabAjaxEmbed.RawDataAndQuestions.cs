using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using SyvonixVistaCmn.DataAccessLayer.Schemas;
using SyvonixVistaCmn.Analysis.XTab;
using SyvonixVistaCmn.Survey;
using SyvonixVistaCmn.Analysis.RawData;
using SyvonixVistaCmn.Survey.UserData;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn;
using SyvonixVistaCmn.Layout;

namespace BrivaRix.Models
{
  /// <summary>
  /// Class that generates a jsoned <see cref="IXTabDefinition"/> object into the instance.<br />
  /// </summary>
  public partial class XTabAjaxEmbed : IExceptionnable
  {
    #region Private Methods

    /// <summary>
    /// Get the instance of the IXTabDefinition corresponding to the Portfolio Item which is defined in the Portfolio Link.<br />
    /// </summary>
    /// <returns>Instance of class XTabDefinition.</returns>
    private IXTabDefinition GetXTabDefinitionPortfolioLink()
    {
      // A null item returns null at once, with no exception set by this method.
      IPortfolioItem infos = GetPortfolioItemUsingPortfolioLink();
      if (infos == null)
      {
        return null;
      }

      // The link must point at a cross-tab item; any other item type gets the same error as a
      // missing definition.
      if (infos.Type != ePortfolioItemType.XTab)
      {
        SetException("error.cannotCreateCrossTabDef", 0);
        return null;
      }

      IXTabDefinition xtabDefinition = infos.Definition;
      if (xtabDefinition == null)
      {
        SetException("error.cannotCreateCrossTabDef", 0);
        return null;
      }

      IPortfolioLink portfolioLink = _context.PortfolioLink;
      // Any DefaultId other than -9999 is added first, ahead of the sub-populations read from the
      // request below.
      if (portfolioLink.SubPopulationEntity.DefaultId != -9999)
      {
        xtabDefinition.Properties.AddSubPopulation(portfolioLink.SubPopulationEntity.DefaultId);
      }

      // Get the Waves collection
      if (   _context.Survey != null
          && _context.Survey.DataSource.Type == eDataSourceType.MultipleSurveys
          && portfolioLink.WavesEntity.DefaultIds.Count > 0)
      {
        // The wave collection is reloaded and each wave is selected only if its id is in the
        // link's DefaultIds. This happens only when the link has at least one default wave;
        // otherwise the definition keeps the waves stored with the item.
        xtabDefinition.Waves = WaveFactory.GetCollection(_context);
        foreach (IWave wave in xtabDefinition.Waves)
        {
          wave.IsSelected = portfolioLink.WavesEntity.DefaultIds.Contains(wave.Id);
        }
      }

      // The parameter may be a single value or an array; a single value is wrapped in a
      // one-element list so that one loop handles both forms.
      if (_request.Contains(XTabAjaxEmbed.ParamSubPopulation))
      {
        ArrayList subPopulationInputs = new ArrayList();
        if (_request.IsArray(XTabAjaxEmbed.ParamSubPopulation))
        {
          subPopulationInputs = (ArrayList)_request[XTabAjaxEmbed.ParamSubPopulation];
        }
        else
        {
          subPopulationInputs.Add(_request[XTabAjaxEmbed.ParamSubPopulation]);
        }

        if (subPopulationInputs.Count > 0)
        {
          foreach (object subPopulationInput in subPopulationInputs)
          {
            // Each input is resolved through GetId against the sub-population table; empty input,
            // a result of 0 and ids the link does not allow are all skipped.
            string id = subPopulationInput.ToString();
            if (id != null && id != string.Empty)
            {
              int subPopulationId = this.GetId(Table.SubPopulations, id);
              if (subPopulationId != 0)
              {
                if (portfolioLink.SubPopulationEntity.IsAllowed(subPopulationId))
                {
                  xtabDefinition.Properties.AddSubPopulation(subPopulationId);
                }
              }
            }

            // In Single mode the loop stops after the first input even when that input was empty
            // or rejected, so inputs ["", "5"] add nothing.
            if (portfolioLink.SubPopulationEntity.SelectionMode == ePortfolioLinkEntitySelectionMode.Single)
            {
              break;
            }
          }
        }
      }

      if (_request.Contains(XTabAjaxEmbed.ParamLevel))
      {
        // The level input matches a loop level by its invariant-culture id text or by its caption,
        // and the first level in collection order wins. For example, "3" matches the level with Id
        // 3 or a level captioned "3", whichever comes first.
        string levelInput = _request[XTabAjaxEmbed.ParamLevel].ToString();
        ILoopLevelCollection loopLevels = LoopLevelFactory.GetCollection(_context);
        ILoopLevel foundLevel = null;
        foreach (ILoopLevel level in loopLevels)
        {
          if (level.Id.ToString(CultureInfo.InvariantCulture) == levelInput || level.Caption == levelInput)
          {
            foundLevel = level;
            break;
          }
        }

        // A matched level is applied only if the link's level entity allows its id; otherwise the
        // stored level stays.
        if (foundLevel != null && portfolioLink.LevelEntity.IsAllowed(foundLevel.Id))
        {
          xtabDefinition.Properties.LevelId = foundLevel.Id;
        }
      }

      // Request waves are read only when given as an array, and only numeric entries that exist in
      // the definition's wave collection are kept.
      if (   _context.Survey != null
          && _context.Survey.DataSource.Type == eDataSourceType.MultipleSurveys
          && _request.Contains(XTabAjaxEmbed.ParamWaves)
          && _request.IsArray(XTabAjaxEmbed.ParamWaves))
      {
        ArrayList waveIds = (ArrayList)_request[XTabAjaxEmbed.ParamWaves];
        List<int> selectedWaves = new List<int>();
        for (int i = 0; i < waveIds.Count; i++)
        {
          if (IsNumber(waveIds[i]))
          {
            int parsedWaveId = Convert.ToInt32(waveIds[i]);
            if (xtabDefinition.Waves.Contains(parsedWaveId))
            {
              selectedWaves.Add(parsedWaveId);
            }
          }
        }

        // The selection is replaced only when at least one id survives. Example: with waves 1, 2
        // and 3 and a request of [2, 9], 9 is dropped, wave 2 is selected, and waves 1 and 3 are
        // unselected; a request of [9] leaves the previous selection as it was.
        if (selectedWaves.Count > 0)
        {
          foreach (IWave wave in xtabDefinition.Waves)
          {
            wave.IsSelected = selectedWaves.Contains(wave.Id);
          }
        }
      }

      // In Rows
      IQuestionCollection rows = this.GetXTabQuestions(XTabAjaxEmbed.ParamRows, XTabAjaxEmbed.ParamProfileRows, portfolioLink.ProfileRowsEntity);
      // Each dimension replaces the stored questions only when the request yields a non-empty
      // collection; null or empty keeps the portfolio item's own questions.
      if (rows != null && rows.Count > 0)
      {
        xtabDefinition.QuestionsInRow = rows;
      }

      // In Columns
      IQuestionCollection columns = this.GetXTabQuestions(XTabAjaxEmbed.ParamColumns, XTabAjaxEmbed.ParamProfileColumns, portfolioLink.ProfileColumnsEntity);
      if (columns != null && columns.Count > 0)
      {
        xtabDefinition.QuestionsInColumn = columns;
      }

      // In Edges
      IQuestionCollection edges = this.GetXTabQuestions(XTabAjaxEmbed.ParamEdges, XTabAjaxEmbed.ParamProfileEdges, portfolioLink.ProfileEdgesEntity);
      if (edges != null && edges.Count > 0)
      {
        xtabDefinition.QuestionsInEdge = edges;
      }

      return xtabDefinition;
    }

    /// <summary>
    /// Get the JSON representation of the style object.
    /// </summary>
    /// <param name="definition">Raw Data definition.</param>
    /// <returns>JSON representation of the style.</returns>
    private static string GetRawAdditionalParameters(IRawDataDefinition definition)
    {
      // A null definition gives an empty string; otherwise the result is a bare "stylesheet" key
      // and value with no surrounding braces, for the caller to place inside a JSON object.
      string result = string.Empty;

      if (definition != null)
      {
        result = "\"stylesheet\":" + BuildJSONStylesheet(definition.TabStyle);
      }

      return result;
    }

    /// <summary>
    /// Get the instance of the IRawDataDefinition with the parameters coming from the page request.<br />
    /// </summary>
    /// <returns>Instance of the raw data definition.</returns>
    private IRawDataDefinition GetRawDataDefinition()
    {
      // Portfolio-link sessions take their own path, and none of the overrides below are applied
      // to them.
      if (_context.Authentication == AuthenticationType.PortfolioLink)
      {
        return GetRawDataDefinitionPortfolioLink();
      }

      // Get the XTab portfolio and the definition if the portfolio exists.
      IPortfolioItem pfItem = GetXTabPortfolioItem();
      // When no portfolio item exists or it carries no raw-data definition, a fresh definition
      // from RawDataFactory is used instead.
      IRawDataDefinition rawDataDefinition = null;
      if (pfItem != null)
      {
        rawDataDefinition = pfItem.RawDataDefinition;
      }

      if (rawDataDefinition == null)
      {
        rawDataDefinition = RawDataFactory.GetDefinition(_context);
      }

      IQuestionCollection profileQuestions = this.GetProfile(XTabAjaxEmbed.ParamProfile, XTabAjaxEmbed.ParamQuestions);
      // Profile or listed questions replace the definition's questions only when non-empty, so the
      // stored questions remain as a fallback.
      if (profileQuestions != null && profileQuestions.Count > 0)
      {
        rawDataDefinition.Questions = profileQuestions;
      }

      // The definition must end up with at least one question; otherwise error.noQuestionsDefined
      // is set and null is returned.
      if (rawDataDefinition.Questions == null || rawDataDefinition.Questions.Count == 0)
      {
        this.SetException("error.noQuestionsDefined", 0);
        return null;
      }

      // Get the style if there is at least one parameter.
      ITabStyle style = this.GetTabStyle();
      // This and each following override are applied only when its getter returns a value, leaving
      // the stored setting otherwise.
      if (style != null)
      {
        rawDataDefinition.TabStyle = style;
      }

      // Get the Settings if there is at least one parameter.
      IXTabSettings settings = this.GetXTabSettings();
      if (settings != null)
      {
        rawDataDefinition.Settings = settings;
      }

      // Get the SubPopulation
      ISubPopulation subPop = this.GetXTabSubPopulation();
      if (subPop != null)
      {
        rawDataDefinition.Properties.AddSubPopulation(subPop.Id);
      }

      // Get the Waves collection
      IWaveCollection wavesCollection = this.GetXTabWaves();
      if (wavesCollection != null)
      {
        rawDataDefinition.Waves = wavesCollection;
      }

      // Get the Level
      ILoopLevel level = this.GetLevel();
      if (level != null)
      {
        rawDataDefinition.Properties.LevelId = level.Id;
      }

      // Get the XTab Title
      string title = this.GetXTabTitle();
      // An empty title keeps the stored title.
      if (title != string.Empty)
      {
        rawDataDefinition.Title = title;
      }

      return rawDataDefinition;
    }

    /// <summary>
    /// Get the instance of the IRawDataDefinition corresponding to the Portfolio Item which is defined in the Portfolio Link.<br />
    /// </summary>
    /// <returns>Instance of the raw data definition.</returns>
    private IRawDataDefinition GetRawDataDefinitionPortfolioLink()
    {
      // Same loading rules as the cross-tab path, except that the item must be of the raw-data
      // type.
      IPortfolioItem infos = GetPortfolioItemUsingPortfolioLink();
      if (infos == null)
      {
        return null;
      }

      if (infos.Type != ePortfolioItemType.RawData)
      {
        SetException("error.cannotCreateRawDataDef", 0);
        return null;
      }

      IRawDataDefinition definition = infos.RawDataDefinition;
      if (definition == null)
      {
        SetException("error.cannotCreateRawDataDef", 0);
        return null;
      }

      IPortfolioLink portfolioLink = _context.PortfolioLink;
      // Any DefaultId other than -9999 is added before the sub-populations taken from the request.
      if (portfolioLink.SubPopulationEntity.DefaultId != -9999)
      {
        definition.Properties.AddSubPopulation(portfolioLink.SubPopulationEntity.DefaultId);
      }

      // Unlike the cross-tab path, waves are reloaded for any multi-survey data source, whether or
      // not the link has default wave ids, and no selection is set from link defaults here.
      if (_context.Survey != null && _context.Survey.DataSource.Type == eDataSourceType.MultipleSurveys)
      {
        definition.Waves = WaveFactory.GetCollection(_context);
      }

      // Get the SubPopulations if present in the Portfolio Link
      if (_request.Contains(XTabAjaxEmbed.ParamSubPopulation))
      {
        ArrayList subPopulationInputs = new ArrayList();
        if (_request.IsArray(XTabAjaxEmbed.ParamSubPopulation))
        {
          subPopulationInputs = (ArrayList)_request[XTabAjaxEmbed.ParamSubPopulation];
        }
        else
        {
          subPopulationInputs.Add(_request[XTabAjaxEmbed.ParamSubPopulation]);
        }

        if (subPopulationInputs.Count > 0)
        {
          foreach (object subPopulationInput in subPopulationInputs)
          {
            string id = subPopulationInput.ToString();
            if (!string.IsNullOrEmpty(id))
            {
              int subPopulationId = this.GetId(Table.SubPopulations, id);
              if (subPopulationId != 0 && portfolioLink.SubPopulationEntity.IsAllowed(subPopulationId))
              {
                definition.Properties.AddSubPopulation(subPopulationId);
              }
            }

            if (portfolioLink.SubPopulationEntity.SelectionMode == ePortfolioLinkEntitySelectionMode.Single)
            {
              break;
            }
          }
        }
      }

      // Get the Waves collection
      if (   _context.Survey != null
          && _context.Survey.DataSource.Type == eDataSourceType.MultipleSurveys
          && _request.Contains(XTabAjaxEmbed.ParamWaves)
          && _request.IsArray(XTabAjaxEmbed.ParamWaves))
      {
        ArrayList waveIds = (ArrayList)_request[XTabAjaxEmbed.ParamWaves];
        List<int> selectedWaves = new List<int>();
        for (int i = 0; i < waveIds.Count; i++)
        {
          if (IsNumber(waveIds[i]))
          {
            int parsedWaveId = Convert.ToInt32(waveIds[i]);
            if (definition.Waves.Contains(parsedWaveId))
            {
              selectedWaves.Add(parsedWaveId);
            }
          }
        }

        if (selectedWaves.Count > 0)
        {
          foreach (IWave wave in definition.Waves)
          {
            wave.IsSelected = selectedWaves.Contains(wave.Id);
          }
        }
      }

      return definition;
    }

    /// <summary>
    /// Gets the questions to display in Rows or Columns or Edges.<br />
    /// </summary>
    /// <param name="dimensionParam">Name of the parameter for the questions to display in the Dimension</param>
    /// <param name="profileParam">Name of the parameter for the Questions Profile to display in the Dimension</param>
    /// <param name="entity">Entity to check is if is allowed.</param>
    /// <returns>Collection of IQuestion instances</returns>
    private IQuestionCollection GetXTabQuestions(string dimensionParam, string profileParam, IPortfolioLinkEntityBase entity)
    {
      // The entity's visibility picks the source: Param reads individual questions from
      // dimensionParam, ParamProfile reads a whole profile from profileParam, and any other
      // visibility returns null so that the caller keeps the stored questions.
      switch (entity.Visibility)
      {
        case ePortfolioLinkEntityVisibility.Param:
          return this.GetXTabQuestionsPortfolioLink(dimensionParam, entity);

        case ePortfolioLinkEntityVisibility.ParamProfile:
          return this.GetXTabProfileQuestionPortfolioLink(profileParam, entity);

        default:
          return null;
      }
    }

    /// <summary>
    /// Gets the questions to display in Rows or Columns.<br />
    /// </summary>
    /// <param name="dimensionParam">Name of the parameter for the questions to display in the Dimension</param>
    /// <param name="entity">Entity to check is if is allowed.</param>
    /// <returns>Collection of IQuestion instances</returns>
    private IQuestionCollection GetXTabQuestionsPortfolioLink(string dimensionParam, IPortfolioLinkEntityBase entity)
    {
      // Questions are read only from an array value and only when the link allows at least one id;
      // the visibility check repeats the one made by the dispatcher.
      if (   entity.Visibility != ePortfolioLinkEntityVisibility.Param
          || !_request.Contains(dimensionParam)
          || !_request.IsArray(dimensionParam)
          || entity.AllowedIds.Count == 0)
      {
        return null;
      }

      ArrayList questionsInput = (ArrayList)_request[dimensionParam];
      // Only the first allowed id is used, as a profile whose questions form the pool that request
      // items may pick from; items outside that pool are ignored.
      IProfileQuestions profile = ProfileQuestionsFactory.GetProfile(_context, entity.AllowedIds[0]);
      IQuestionCollection allowedQuestions = profile.GetQuestions();

      IQuestionCollection questions = QuestionFactory.GetCollection(_context);
      foreach (object questionInput in questionsInput)
      {
        // Entries that are not hashtables are skipped without error.
        if (IsHash(questionInput))
        {
          Hashtable questionElementInput = (Hashtable)questionInput;

          // The optional index says which position in the pool to prefer when the same id or
          // shortcut appears more than once; -1 means no hint.
          int questionIndexHint = -1;
          if (questionElementInput.ContainsKey(XTabAjaxEmbed.ParamIndex) && IsNumber(questionElementInput[XTabAjaxEmbed.ParamIndex]))
          {
            questionIndexHint = Convert.ToInt32(questionElementInput[XTabAjaxEmbed.ParamIndex]);
          }

          IQuestion resultQuestion = null;
          if (questionElementInput.ContainsKey(XTabAjaxEmbed.ParamId) && IsNumber(questionElementInput[XTabAjaxEmbed.ParamId]))
          {
            int qid = Convert.ToInt32(questionElementInput[XTabAjaxEmbed.ParamId]);
            // Example: with pool ids [7, 4, 7], input id 7 with index 2 picks position 2; without
            // an index, or with index 5, the first match at position 0 is used.
            for (int i = 0; i < allowedQuestions.Count; i++)
            {
              IQuestion question = allowedQuestions[i];
              if (question.Id == qid)
              {
                if (i == questionIndexHint)
                {
                  resultQuestion = question;
                  break;
                }
                else if (resultQuestion == null)
                {
                  resultQuestion = question;
                }
              }
            }
          }

          // The shortcut is tried only when the id found nothing, and the same index rule applies.
          if (resultQuestion == null && questionElementInput.ContainsKey(XTabAjaxEmbed.ParamShortcut))
          {
            string shortcut = questionElementInput[XTabAjaxEmbed.ParamShortcut].ToString();
            for (int i = 0; i < allowedQuestions.Count; i++)
            {
              IQuestion question = allowedQuestions[i];
              if (question.Shortcut == shortcut)
              {
                if (i == questionIndexHint)
                {
                  resultQuestion = question;
                  break;
                }
                else if (resultQuestion == null)
                {
                  resultQuestion = question;
                }
              }
            }
          }

          // Unresolved items are dropped, and duplicates are not removed, so one question can be
          // added more than once.
          if (resultQuestion != null)
          {
            questions.Add(resultQuestion);
          }
        }
      }

      // An empty result becomes null rather than an empty collection, which tells the caller to
      // keep the stored questions.
      if (questions.Count > 0)
      {
        return questions;
      }

      return null;
    }

    /// <summary>
    /// Assigns the questions of the Profile to the Questions in one of the Dimensions.<br />
    /// </summary>
    /// <param name="profileParam">Name of the parameter for the Questions profile to display in the Dimension</param>
    /// <param name="entity">Entity to check is if is allowed.</param>
    /// <returns>Collection of IQuestion instances</returns>
    private IQuestionCollection GetXTabProfileQuestionPortfolioLink(string profileParam, IPortfolioLinkEntityBase entity)
    {
      if (   entity.Visibility != ePortfolioLinkEntityVisibility.ParamProfile
          || !_request.Contains(profileParam)
          || entity.AllowedIds.Count == 0)
      {
        return null;
      }

      // The profile may be given as a number or a string; it is resolved through GetId and must be
      // among the allowed ids. Unlike the Param path, any allowed profile may be chosen, not only
      // the first.
      if (IsNumber(_request[profileParam]) || IsString(_request[profileParam]))
      {
        int profileId = this.GetId(Table.ProfileQuestions, _request[profileParam].ToString());
        if (profileId != 0 && entity.AllowedIds.Contains(profileId))
        {
          IProfileQuestions profile = ProfileQuestionsFactory.GetProfile(_context, profileId);
          if (profile != null)
          {
            return profile.GetQuestions();
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Get the Questions of the Profile to display in the table.<br />
    /// </summary>
    /// <param name="paramProfile">Name of the parameter containing the profile or the list of questions</param>
    /// <param name="paramQuestions">Name of the parameter containing the list of questions</param>
    /// <returns>Collection of IQuestion instances</returns>
    private IQuestionCollection GetProfile(string paramProfile, string paramQuestions)
    {
      // questions stays null until something is found, so a caller can receive null as well as a
      // collection.
      IQuestionCollection questions = null;
      ArrayList questionsInput;

      // Get the questions coming from the profile parameter if there is one.
      if (paramProfile != string.Empty && _request.Contains(paramProfile))
      {
        int profileIdInput = this.GetId(Table.ProfileQuestions, _request[paramProfile].ToString());

        // Ignore a questions profile that belongs to another survey.
        if (profileIdInput > 0)
        {
          IProfileQuestions questionProfile = ProfileQuestionsFactory.GetProfile(_context, profileIdInput);
          // Deleted profiles are also ignored, along with any profile that cannot be loaded.
          if (questionProfile != null && !questionProfile.IsDeleted && questionProfile.SurveyId == _context.Survey.Id)
          {
            questions = questionProfile.GetQuestions();
          }
        }
      }

      // An empty questions parameter name means that only the profile is wanted.
      if (paramQuestions == string.Empty)
      {
        return questions;
      }

      // With the definition parameter, a missing value returns null and drops any profile
      // questions already found. A string is parsed as a single item and returned at once, an
      // array goes through the shared loop below, and any other type returns the profile questions
      // unchanged.
      if (paramQuestions == XTabAjaxEmbed.ParamDefinition)
      {
        if (!_request.Contains(XTabAjaxEmbed.ParamDefinition))
        {
          return null;
        }
        else if (_request.IsString(XTabAjaxEmbed.ParamDefinition))
        {
          IQuestion q = this.JSONItemToQuestion(_request[XTabAjaxEmbed.ParamDefinition].ToString());
          if (q != null)
          {
            if (questions == null)
            {
              questions = QuestionFactory.GetCollection(_context);
            }

            questions.Add(q);
          }

          return questions;
        }
        else if (_request.IsArray(XTabAjaxEmbed.ParamDefinition))
        {
          questionsInput = (ArrayList)_request[XTabAjaxEmbed.ParamDefinition];
        }
        else
        {
          return questions;
        }
      }
      else if (_request.IsString(paramQuestions))
      {
        questionsInput = new ArrayList();
        // A string value is a pipe-separated list of shortcuts with empty pieces dropped, so
        // "Q1||Q2|" yields Q1 and Q2.
        string[] shortcuts = _request[paramQuestions].ToString().Split('|');
        foreach (string shortcut in shortcuts.Where(s => s.Length != 0))
        {
          questionsInput.Add(shortcut);
        }
      }
      else if (_request.IsArray(paramQuestions))
      {
        questionsInput = (ArrayList)_request[paramQuestions];
      }
      else
      {
        return questions;
      }

      // Items that cannot be resolved are skipped, and resolved items are appended after any
      // profile questions.
      foreach (IQuestion question in questionsInput.Cast<object>().Select(t => this.JSONItemToQuestion(t)).Where(q => q != null))
      {
        if (questions == null)
        {
          questions = QuestionFactory.GetCollection(_context);
        }

        questions.Add(question);
      }

      return questions;
    }

    /// <summary>
    /// Moves the entries of the "properties" element into the hashtable itself.
    /// </summary>
    /// <param name="h">Hashtable of IQuestion / IWave (and perhaps others in the future)</param>
    /// <returns>Changed or not hashtable.</returns>
    private static Hashtable JSONMergeProperties(Hashtable h)
    {
      // Only a nested value whose type is named exactly Hashtable is merged. Its entries overwrite
      // top-level keys of the same name, so {"caption":"A","properties":{"caption":"B"}} ends with
      // caption B. The table passed in is changed in place and keeps its "properties" entry.
      if (h.ContainsKey("properties") && h["properties"].GetType().Name == "Hashtable")
      {
        Hashtable properties = (Hashtable)h["properties"];
        foreach (string key in properties.Keys)
        {
          if (h.ContainsKey(key))
          {
            h[key] = properties[key];
          }
          else
          {
            h.Add(key, properties[key]);
          }
        }
      }

      return h;
    }

    /// <summary>
    /// Transform jsoned item to IQuestion instance.<br />
    /// </summary>
    /// <param name="jsonItem">Jsoned question item.</param>
    /// <returns>IQuestion instance</returns>
    private IQuestion JSONItemToQuestion(object jsonItem)
    {
      // A bare string is looked up as a shortcut or key, and an empty string gives null; values
      // other than strings and hashtables also give null.
      if (jsonItem.GetType().Name == "String")
      {
        string shortcut = (string)jsonItem;
        if (shortcut != string.Empty)
        {
          return QuestionFactory.GetQuestionByShortcutOrKey(_context, shortcut);
        }

        return null;
      }

      if (jsonItem.GetType().Name != "Hashtable")
      {
        return null;
      }

      Hashtable h = JSONMergeProperties((Hashtable)jsonItem);
      if (!h.ContainsKey(XTabAjaxEmbed.ParamShortcut) && !h.ContainsKey("key"))
      {
        return null;
      }

      // When both are present, "key" is looked up before the shortcut.
      string keyOrShortcut = h.ContainsKey("key") ? h["key"].ToString() : h[XTabAjaxEmbed.ParamShortcut].ToString();
      IQuestion question = QuestionFactory.GetQuestionByShortcutOrKey(_context, keyOrShortcut);

      // In case that key is not a variable name and we find the question using the shortcut. We suppose that we have the right question. 
      if (question == null && h.ContainsKey(XTabAjaxEmbed.ParamShortcut) && h.ContainsKey("key"))
      {
        question = QuestionFactory.GetQuestionByShortcut(_context, h[XTabAjaxEmbed.ParamShortcut].ToString());
      }

      if (question == null)
      {
        return null;
      }

      // Properties and formatting are applied before the remaining keys. Hashtable enumeration
      // order is not fixed, so when both name and caption are present either one may end up as the
      // caption.
      JSONItemProperties(h, question.Properties);
      JSONItemFormatting(h, question.Formatting);

      // Analyze of other parameters
      foreach (string key in h.Keys)
      {
        switch (key)
        {
          case XTabAjaxEmbed.ParamName:
          case XTabAjaxEmbed.ParamCaption:
            question.Caption = h[key].ToString();
            break;

          case "sort":
            // The current sort is passed as the fallback for the conversion.
            question.Settings.Sort = JSONItemConvertToSort(h[key], question.Settings.Sort);
            break;

          case "sortOnRawData":
            question.Settings.RawDataSort = JSONItemConvertToSort(h[key], question.Settings.RawDataSort);
            break;

          case "statistic":
            question.Settings.AllowStatisticCalculation = JSONItemConvertToBool(h[key]);
            break;

          case "aggregation":
            // A non-numeric aggregation value is ignored and the current setting stays.
            if (IsNumber(h[key]))
            {
              question.Settings.Aggregation = Convert.ToInt32(h[key]);
            }

            break;

          case "breakAfter":
            question.Settings.IsBreakAfter = JSONItemConvertToBool(h[key]);
            break;
        }
      }

      // Responses are handled last, after every other setting has been applied.
      this.JSONItemTreatResponses(h, question);

      return question;
    }

    /// <summary>
    /// Treat the response parameters of a JSONed question.
    /// </summary>
    /// <param name="h">Hashtable definition of the question.</param>
    /// <param name="q">Question instance.</param>
    private void JSONItemTreatResponses(Hashtable h, IQuestion q)
    {
      // One tracker is shared by the response selection and the total response of this question.
      ResponseIds responseIds = new ResponseIds();
      // There are three cases, each with different handling. With responses alone, the list is
      // cleared and rebuilt only from the selected entries of a clone of the originals. A
      // non-array value returns at once and also skips the total response.
      if (h.ContainsKey(XTabAjaxEmbed.ParamResponses) && !h.ContainsKey("excludeResponses"))
      {
        if (!IsArray(h[XTabAjaxEmbed.ParamResponses]))
        {
          return;
        }

        //get a copy of the actual responses.
        IResponseCollection originalResponses = q.Responses.Clone();
        //Clear all the responses.
        q.Responses.Clear();
        //Read the selected responses in the input argument.
        this.JSONItemSelectedResponses((ArrayList)h[XTabAjaxEmbed.ParamResponses], originalResponses, q.Responses, responseIds, true);
      }
      else if (h.ContainsKey("excludeResponses") && !h.ContainsKey(XTabAjaxEmbed.ParamResponses))
      {
        // With excludeResponses alone, the listed entry codes stay in the list but are unselected;
        // unknown codes are ignored.
        if (!IsArray(h["excludeResponses"]))
        {
          return;
        }

        ArrayList responseElements = (ArrayList)h["excludeResponses"];
        foreach (object entryCodeInput in responseElements)
        {
          IResponse updatedResponse = q.Responses.GetFromUniqueIdentifier(entryCodeInput.ToString());
          if (updatedResponse != null)
          {
            updatedResponse.IsSelected = false;
          }
        }
      }
      else if (h.ContainsKey(XTabAjaxEmbed.ParamResponses) && h.ContainsKey("excludeResponses"))
      {
        // With both keys, the existing responses keep their order and are updated in place from
        // hashtable entries matched by entryCode, and the exclusions then unselect entries. A
        // non-array value here is skipped rather than ending the method.
        if (IsArray(h[XTabAjaxEmbed.ParamResponses]))
        {
          ArrayList responseElements = (ArrayList)h[XTabAjaxEmbed.ParamResponses];
          foreach (object responseElement in responseElements)
          {
            if (IsHash(responseElement))
            {
              Hashtable responseDefinition = JSONMergeProperties((Hashtable)responseElement);
              if (responseDefinition.ContainsKey("entryCode"))
              {
                IResponse updatedResponse = q.Responses.GetFromUniqueIdentifier(responseDefinition["entryCode"].ToString());
                if (updatedResponse != null)
                {
                  this.JSONItemResponse(responseDefinition, updatedResponse, true);
                }
              }
            }
          }
        }

        if (IsArray(h["excludeResponses"]))
        {
          ArrayList responseElements = (ArrayList)h["excludeResponses"];
          foreach (object entryCodeInput in responseElements)
          {
            IResponse updatedResponse = q.Responses.GetFromUniqueIdentifier(entryCodeInput.ToString());
            if (updatedResponse != null)
            {
              updatedResponse.IsSelected = false;
            }
          }
        }
      }

      if (h.ContainsKey("totalResponse") && IsHash(h["totalResponse"]))
      {
        // A disabled total response adds nothing; position 0 inserts it at the front, and any
        // other value appends it.
        TotalResponse t = this.GetTotalResponse((Hashtable)h["totalResponse"], responseIds);
        if (!t.Enable)
        {
          return;
        }

        if (t.Position == 0)
        {
          q.Responses.Insert(0, t.Response);
        }
        else
        {
          q.Responses.Add(t.Response);
        }
      }
    }

    /// <summary>
    /// Gets the totalResponse element from input parameters and return a TotalReponse object.<br />
    /// </summary>
    /// <param name="h">Hashtable definition of the totalResponse element.</param>
    /// <param name="responseIds">Response ids tracking.</param>
    /// <returns>Instance of TotalResponse object.</returns>
    private TotalResponse GetTotalResponse(Hashtable h, ResponseIds responseIds = null)
    {
      // Callers without a tracking instance get a fresh one, so the ids start from that new
      // instance's state.
      if (responseIds == null)
      {
        responseIds = new ResponseIds();
      }

      // Starts disabled at position 0, so every early return below gives a total response that
      // callers skip.
      TotalResponse t = new TotalResponse();
      t.Enable = false;
      t.Position = 0;
      t.Response = QuestionFactory.GetResponse(_context);

      Hashtable th = JSONMergeProperties(h);
      bool groupAll = false;
      if (th.ContainsKey("groupAll"))
      {
        groupAll = JSONItemConvertToBool(th["groupAll"]);
      }

      string script = null;
      if (th.ContainsKey(XTabAjaxEmbed.ParamScript))
      {
        script = th[XTabAjaxEmbed.ParamScript].ToString();
      }

      // A total response needs either a non-blank script or groupAll set to true; "enable"
      // defaults to true and can still switch it off.
      if (String.IsNullOrWhiteSpace(script) && !groupAll)
      {
        return t;
      }

      bool enable = true;
      if (th.ContainsKey("enable"))
      {
        enable = JSONItemConvertToBool(th["enable"]);
      }

      if (!enable)
      {
        return t;
      }

      t.Enable = true;
      this.JSONItemResponse(th, t.Response, true);
      // A script takes precedence over groupAll. It makes a calculated response with the next
      // calculated id; otherwise the response becomes a group of all responses with the next group
      // id.
      if (!String.IsNullOrWhiteSpace(script))
      {
        t.Response.Type = eResponseType.CalculatedResponse;
        t.Response.EntryCode = responseIds.NextCalculatedResponseId().ToString(CultureInfo.InvariantCulture);
        t.Response.Script = script;
      }
      else
      {
        t.Response.Type = eResponseType.ResponseGroup;
        t.Response.EntryCode = responseIds.NextResponseGroupId().ToString(CultureInfo.InvariantCulture);
        t.Response.IsGroupAllResponses = true;
      }

      // A numeric position collapses to 0 or 1, so 3 or -2 both mean append. The strings "first"
      // and "last" are matched in any case, and any other string keeps position 0.
      if (th.ContainsKey("position"))
      {
        if (IsNumber(th["position"]))
        {
          t.Position = Convert.ToInt32(th["position"]);
          if (t.Position != 0)
          {
            t.Position = 1;
          }
        }
        else if (IsString(th["position"]))
        {
          switch (th["position"].ToString().ToLowerInvariant())
          {
            case "first":
              t.Position = 0;
              break;

            case "last":
              t.Position = 1;
              break;
          }
        }
      }

      return t;
    }

    #endregion Private Methods
  }
}
