// Stand-in for the missing SyvonixVistaCmn library.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using SyvonixVistaCmn.Core;
using SyvonixVistaCmn.DataAccessLayer;
using SyvonixVistaCmn.Exceptions;
using Answers = System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<object>>;
using Expression = System.Func<System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<object>>, object>;

namespace SyvonixVistaCmn.Survey.Scripting
{
    /// <summary>
    /// The script language of sub-populations, universes and calculated questions, checked
    /// against the context's survey and run on its interviews. A script is an expression of:
    /// ^SHORTCUT^ or ^SHORTCUT(key)^, the answers of a question (entry codes of a closed one, the
    /// value of a numeric or open one; of a calculated one, the responses whose script selects the
    /// interview, a script that names the question itself being refused as unknown); numbers, "strings", true, false; comparisons = &lt;&gt;
    /// &lt; &gt; &lt;= &gt;= (true when one answer meets them); Has {a; b} and HasNone {a; b}
    /// (some, no answer in the set); not, and, or; brackets. ' starts a comment. Compile rejects a
    /// script with an unclosed bracket, string or question name, an unknown question or a syntax
    /// error (the first one, 1-based start and length); else Result is the number of interviews
    /// for which it holds and Interviews their ids.
    /// </summary>
    public class SyvonixScriptCompiler : IScriptCompiler
    {
        private static readonly string[] Comparisons = { "=", "<>", "<", ">", "<=", ">=" };

        private readonly IContext _context;
        private QuestionCollection _questions;
        private List<Question> _calculated;
        private readonly HashSet<int> _running;
        private List<ScriptToken> _tokens;
        private HashSet<int> _questionIds;
        private int _next;

        public SyvonixScriptCompiler(IContext context) : this(context, new HashSet<int>())
        {
        }

        /// <param name="running">the calculated questions whose scripts are being run, which this script may not name.</param>
        private SyvonixScriptCompiler(IContext context, HashSet<int> running)
        {
            _context = context;
            _running = running;
        }

        public object Result { get; private set; }
        public ISyvonixScriptCompilerException LastException { get; private set; }
        public HashSet<int> Interviews { get; private set; }

        public bool Compile(string script)
        {
            Result = null;
            LastException = null;
            try
            {
                Interviews = Select(Parse(script ?? string.Empty));
                Result = Interviews.Count;
                return true;
            }
            catch (ScriptCompilerException ex)
            {
                LastException = ex;
                return false;
            }
        }

        private Expression Parse(string script)
        {
            _tokens = ScriptToken.Tokenize(script).Where(t => t.Kind != ScriptToken.eKind.Comment).ToList();
            _questionIds = new HashSet<int>();
            _next = 0;
            Check();
            if (_tokens.Count == 0)
            {
                throw new ScriptCompilerException("error.scriptEmpty", 1, 0);
            }
            Expression expression = ParseOr();
            if (_next < _tokens.Count)
            {
                throw Unexpected(_tokens[_next]);
            }
            return expression;
        }

        /// <summary>
        /// Throws the first (leftmost) unclosed string or question name, unknown question or
        /// unbalanced bracket.
        /// </summary>
        private void Check()
        {
            List<ScriptCompilerException> errors = new List<ScriptCompilerException>();
            Stack<ScriptToken> open = new Stack<ScriptToken>();
            foreach (ScriptToken token in _tokens)
            {
                if (token.Kind == ScriptToken.eKind.Error)
                {
                    errors.Add(Error(token, token.Text[0] == '"' ? "error.scriptUnclosedString" : "error.scriptUnclosedQuestion"));
                }
                else if (token.Kind == ScriptToken.eKind.Question && FindQuestion(token) == 0)
                {
                    errors.Add(Error(token, "error.scriptUnknownQuestion"));
                }
                else if (token.IsSymbol("(") || token.IsSymbol("{"))
                {
                    open.Push(token);
                }
                else if ((token.IsSymbol(")") || token.IsSymbol("}")) && (open.Count == 0 || open.Pop().Text != (token.Text == ")" ? "(" : "{")))
                {
                    errors.Add(Error(token, "error.scriptUnbalancedBracket"));
                }
            }
            errors.AddRange(open.Select(token => Error(token, "error.scriptUnbalancedBracket")));
            if (errors.Count > 0)
            {
                throw errors.OrderBy(e => e.Start).First();
            }
        }

        /// <summary>
        /// The id of the question a ^SHORTCUT^ or ^SHORTCUT(key)^ names, or 0.
        /// </summary>
        private int FindQuestion(ScriptToken token)
        {
            _questions = _questions ?? QuestionCollection.Load(_context, "[Type]<>@chapter", new Dictionary<string, object> { { "@chapter", (int)eQuestionType.Chapter } });
            _calculated = _calculated ?? QuestionFactory.GetCalculatedQuestions(_context).ToList();
            string name = token.Text.Trim('^');
            int bracket = name.IndexOf('(');
            string shortcut = (bracket < 0 ? name : name.Substring(0, bracket)).Trim();
            string key = bracket < 0 ? null : name.Substring(bracket + 1).TrimEnd(')', ' ');
            IEnumerable<IQuestion> questions = _questions.Concat(_calculated);
            IQuestion question = questions.FirstOrDefault(q => string.Equals(q.Shortcut, shortcut, StringComparison.OrdinalIgnoreCase)) ?? questions.FirstOrDefault(q => q.Key == key);
            return question == null || _running.Contains(question.Id) ? 0 : question.Id;
        }

        private Expression ParseOr()
        {
            Expression left = ParseAnd();
            while (Accept("or"))
            {
                Expression first = left, second = ParseAnd();
                left = a => IsTrue(first(a)) || IsTrue(second(a));
            }
            return left;
        }

        private Expression ParseAnd()
        {
            Expression left = ParseNot();
            while (Accept("and"))
            {
                Expression first = left, second = ParseNot();
                left = a => IsTrue(first(a)) && IsTrue(second(a));
            }
            return left;
        }

        private Expression ParseNot()
        {
            if (Accept("not"))
            {
                Expression operand = ParseNot();
                return a => !IsTrue(operand(a));
            }
            return ParseComparison();
        }

        private Expression ParseComparison()
        {
            Expression left = ParsePrimary();
            ScriptToken token = _next < _tokens.Count ? _tokens[_next] : null;
            if (token != null && token.Kind == ScriptToken.eKind.Symbol && Comparisons.Contains(token.Text))
            {
                _next++;
                Expression right = ParsePrimary();
                return a => Values(left(a)).Any(x => Values(right(a)).Any(y => Holds(token.Text, Compare(x, y))));
            }
            if (token != null && (token.IsWord("has") || token.IsWord("hasnone")))
            {
                _next++;
                List<object> set = ParseSet();
                return a => Values(left(a)).Any(x => set.Any(y => Compare(x, y) == 0)) == token.IsWord("has");
            }
            return left;
        }

        private List<object> ParseSet()
        {
            Expect("{");
            List<object> set = new List<object>();
            if (!Accept("}"))
            {
                do
                {
                    set.Add(Constant(Take()));
                }
                while (Accept(";") || Accept(","));
                Expect("}");
            }
            return set;
        }

        private Expression ParsePrimary()
        {
            ScriptToken token = Take();
            if (token.IsSymbol("("))
            {
                Expression inner = ParseOr();
                Expect(")");
                return inner;
            }
            if (token.Kind == ScriptToken.eKind.Question)
            {
                int id = FindQuestion(token);
                _questionIds.Add(id);
                return a => a.ContainsKey(id) ? a[id] : new List<object>();
            }
            object value = Constant(token);
            return a => value;
        }

        private object Constant(ScriptToken token)
        {
            double number;
            if (token.IsSymbol("-") && _next < _tokens.Count && _tokens[_next].Kind == ScriptToken.eKind.Number)
            {
                return -(double)Constant(Take());
            }
            if (token.Kind == ScriptToken.eKind.Number && double.TryParse(token.Text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            if (token.Kind == ScriptToken.eKind.String)
            {
                return token.Text.Substring(1, token.Text.Length - 2);
            }
            if (token.IsWord("true") || token.IsWord("false"))
            {
                return token.IsWord("true");
            }
            throw Unexpected(token);
        }

        private ScriptToken Take()
        {
            if (_next >= _tokens.Count)
            {
                throw Unexpected(null);
            }
            return _tokens[_next++];
        }

        private bool Accept(string text)
        {
            if (_next < _tokens.Count && (_tokens[_next].IsWord(text) || _tokens[_next].IsSymbol(text)))
            {
                _next++;
                return true;
            }
            return false;
        }

        private void Expect(string text)
        {
            if (!Accept(text))
            {
                throw Unexpected(_next < _tokens.Count ? _tokens[_next] : null);
            }
        }

        private ScriptCompilerException Unexpected(ScriptToken token)
        {
            return token == null ? Error(_tokens[_tokens.Count - 1], "error.scriptUnexpectedEnd") : Error(token, "error.scriptSyntax");
        }

        private static ScriptCompilerException Error(ScriptToken token, string message)
        {
            return new ScriptCompilerException(message, token.Start + 1, token.Text.Length);
        }

        /// <summary>
        /// The survey's interviews for which the expression holds, run on their answers to the
        /// questions it names.
        /// </summary>
        private HashSet<int> Select(Expression expression)
        {
            List<int> ids = _questionIds.ToList();
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "@survey", _context.Survey == null ? 0 : _context.Survey.Id } };
            for (int i = 0; i < ids.Count; i++)
            {
                parameters["@q" + i] = ids[i];
            }
            string questions = ids.Count == 0 ? "NULL" : string.Join(", ", ids.Select((id, i) => "@q" + i));
            Dictionary<int, Answers> interviews = new Dictionary<int, Answers>();
            IDataReader reader = QueryFactory.GetQuery().GetReader("SELECT i.[Id], a.[QuestionId], COALESCE(r.[EntryCode], a.[NumericValue], a.[TextValue]) FROM [Interviews] i" +
                " LEFT JOIN [Answers] a ON a.[InterviewId]=i.[Id] AND a.[QuestionId] IN (" + questions + ") LEFT JOIN [Responses] r ON r.[Id]=a.[ResponseId]" +
                " WHERE i.[SurveyId]=@survey", parameters);
            using (reader)
            {
                while (reader != null && reader.Read())
                {
                    Answers answers;
                    if (!interviews.TryGetValue(reader.GetInt32(0), out answers))
                    {
                        interviews[reader.GetInt32(0)] = answers = new Answers();
                    }
                    if (!reader.IsDBNull(1) && !reader.IsDBNull(2))
                    {
                        int question = reader.GetInt32(1);
                        if (!answers.ContainsKey(question))
                        {
                            answers[question] = new List<object>();
                        }
                        answers[question].Add(Convert.ToString(reader.GetValue(2), CultureInfo.InvariantCulture));
                    }
                }
            }
            foreach (Question calculated in (_calculated ?? new List<Question>()).Where(q => _questionIds.Contains(q.Id)))
            {
                foreach (IResponse response in calculated.CalculatedResponses)
                {
                    SyvonixScriptCompiler compiler = new SyvonixScriptCompiler(_context, new HashSet<int>(_running) { calculated.Id });
                    foreach (int interview in compiler.Compile(response.Script) ? compiler.Interviews.Where(interviews.ContainsKey) : new int[0])
                    {
                        if (!interviews[interview].ContainsKey(calculated.Id))
                        {
                            interviews[interview][calculated.Id] = new List<object>();
                        }
                        interviews[interview][calculated.Id].Add(response.EntryCode);
                    }
                }
            }
            return new HashSet<int>(interviews.Where(i => IsTrue(expression(i.Value))).Select(i => i.Key));
        }

        private static List<object> Values(object value)
        {
            return value as List<object> ?? new List<object> { value };
        }

        private static bool IsTrue(object value)
        {
            List<object> list = value as List<object>;
            return list != null ? list.Count > 0 : value is bool ? (bool)value : value is double ? (double)value != 0 : !string.IsNullOrEmpty(value as string);
        }

        /// <summary>
        /// Compares as numbers when both values are numbers, else as text.
        /// </summary>
        private static int Compare(object x, object y)
        {
            double a, b;
            if (TryNumber(x, out a) && TryNumber(y, out b))
            {
                return a.CompareTo(b);
            }
            return string.CompareOrdinal(Convert.ToString(x, CultureInfo.InvariantCulture), Convert.ToString(y, CultureInfo.InvariantCulture));
        }

        private static bool TryNumber(object value, out double number)
        {
            if (value is double || value is bool)
            {
                number = Convert.ToDouble(value);
                return true;
            }
            return double.TryParse(value as string, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        private static bool Holds(string comparison, int order)
        {
            switch (comparison)
            {
                case "=": return order == 0;
                case "<>": return order != 0;
                case "<": return order < 0;
                case ">": return order > 0;
                case "<=": return order <= 0;
                default: return order >= 0;
            }
        }
    }
}
