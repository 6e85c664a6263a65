#region USINGS
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CodeGeneratorInterfaces;

#endregion

namespace RDPCodeGenerators
{
    #region CLASS RDPCodeGenerator
    /// <summary>
    /// What the language generators share: their settings, the checks
    /// before writing, the comments and the body of a nonterminal's
    /// function, which picks its alternative by the lookahead.
    /// </summary>
    public abstract class RDPCodeGenerator : IRDPCodeGenerator
    {
        #region VARIABLES
        protected static readonly string INDENT = "    ";

        private Dictionary<string, string> m_dictSettings
            = new Dictionary<string, string>();

        /// <summary>
        /// Declares the lookahead variable in a nonterminal's function.
        /// </summary>
        protected abstract string LookaheadDeclaration { get; }

        /// <summary>
        /// Formats compare {0}, a string literal, with the lookahead,
        /// match it as a terminal, or call nonterminal {0}'s function.
        /// </summary>
        protected abstract string ComparisonFormat { get; }
        protected abstract string MatchFormat { get; }
        protected abstract string CallFormat { get; }
        #endregion

        #region METHODS
        public void Initialize(Dictionary<string, string> dictSettings)
        {
            m_dictSettings = dictSettings;
        }

        public void Uninitialize()
        {
            m_dictSettings = new Dictionary<string, string>();
        }

        /// <summary>
        /// Writes the files that CreateFiles makes into the output
        /// folder.
        /// </summary>
        /// <exceptions>
        /// RDPCodeGeneratorException when the class name is empty, and,
        /// with the cause inside, when a file cannot be written.
        /// </exceptions>
        public void GenerateCode(RDPGrammar objGrammar)
        {
            string strClassName = GetSetting("className");
            if (strClassName.Length == 0)
            {
                throw new RDPCodeGeneratorException(GetType().Name
                    + " : the class name is empty");
            }

            foreach (var x in CreateFiles(objGrammar, strClassName))
            {
                string strPath = Path.Combine(objGrammar.strOutputFolder,
                    x.Key);
                try
                {
                    File.WriteAllText(strPath, x.Value);
                }
                catch (Exception e)
                {
                    throw new RDPCodeGeneratorException(GetType().Name
                        + " : unable to write " + strPath, e);
                }
            }
        }

        /// <summary>
        /// The parser's source files, by file name.
        /// </summary>
        protected abstract Dictionary<string, string> CreateFiles(
            RDPGrammar objGrammar, string strClassName);

        /// <summary>
        /// The value of a setting; empty when it is absent.
        /// </summary>
        protected string GetSetting(string strName)
        {
            return m_dictSettings.TryGetValue(strName, out string strValue)
                ? strValue : "";
        }

        /// <summary>
        /// Fills a template of the members that every parser has:
        /// %CLASS% is the class name, %START% the call of the start
        /// symbol's function, and each %..._COMMENT% the member's
        /// comment.
        /// </summary>
        protected string FillTemplate(string strTemplate,
            RDPGrammar objGrammar, string strClassName)
        {
            return strTemplate.Replace("\r\n", "\n")
                .Replace("%CLASS_COMMENT%", Comment("", "Recursive descent "
                    + "parser of the grammar whose start symbol is "
                    + objGrammar.strStartSymbol + "."))
                .Replace("%CONSTRUCTOR_COMMENT%", Comment(INDENT,
                    "Keeps the tokens to parse."))
                .Replace("%PARSE_COMMENT%", Comment(INDENT, "Tells whether "
                    + "the tokens form a sentence of the grammar."))
                .Replace("%PEEK_COMMENT%", Comment(INDENT, "The lookahead "
                    + "token; empty at the end of the input."))
                .Replace("%MATCH_COMMENT%", Comment(INDENT, "Consumes the "
                    + "lookahead when it is the given terminal."))
                .Replace("%CLASS%", strClassName)
                .Replace("%START%", string.Format(CallFormat,
                    objGrammar.strStartSymbol));
        }

        /// <summary>
        /// A Doxygen block, or nothing when comments are not asked for.
        /// </summary>
        protected string Comment(string strIndent, string strBrief,
            params string[] details)
        {
            if (GetSetting("includeDoxygenComments") != "YES")
            {
                return "";
            }
            StringBuilder sb = new StringBuilder(strIndent + "/**\n"
                + strIndent + " * @brief " + strBrief + "\n");
            foreach (string x in details)
            {
                sb.Append(strIndent + " * " + x + "\n");
            }
            return sb.Append(strIndent + " */\n").ToString();
        }

        /// <summary>
        /// The comment of a nonterminal's function, which names its
        /// rules.
        /// </summary>
        protected string NonterminalComment(string strIndent,
            RDPNonterminal objNonterminal)
        {
            return Comment(strIndent, "Parses " + objNonterminal.strName
                + " by its rules:", objNonterminal.alternatives.Select(
                    x => INDENT + objNonterminal.strName + " -> " + x)
                .Concat(new[] { "@return true when a phrase of "
                    + objNonterminal.strName + " was matched." }).ToArray());
        }

        /// <summary>
        /// Appends the body of a nonterminal's function: each
        /// alternative is taken on the lookaheads that the parse table
        /// gives it, and any other lookahead fails.
        /// </summary>
        protected void AppendNonterminalBody(StringBuilder sb,
            string strIndent, RDPNonterminal objNonterminal)
        {
            sb.Append(strIndent + LookaheadDeclaration + "\n");
            foreach (RDPAlternative x in objNonterminal.alternatives.Where(
                x => x.lookaheads.Count > 0))
            {
                sb.Append(strIndent + "if (" + string.Join(" || ",
                    x.lookaheads.Select(y => string.Format(ComparisonFormat,
                        Quote(y)))) + ")\n");
                sb.Append(strIndent + "{\n");
                sb.Append(strIndent + INDENT + "return "
                    + (x.symbols.Count == 0 ? "true" : string.Join(" && ",
                        x.symbols.Select(y => y.bTerminal
                            ? string.Format(MatchFormat, Quote(y.strName))
                            : string.Format(CallFormat, y.strName))))
                    + ";\n");
                sb.Append(strIndent + "}\n");
            }
            sb.Append(strIndent + "return false;\n");
        }

        /// <summary>
        /// A string literal of C++ and Java.
        /// </summary>
        protected static string Quote(string strText)
        {
            return "\"" + strText.Replace("\\", "\\\\").Replace("\"", "\\\"")
                + "\"";
        }
        #endregion
    }
    #endregion
}
