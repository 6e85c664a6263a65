/*
 * Turns an analysed RDPGrammar into C++ source for a parser class and returns file names mapped to
 * their text. The fixed members come from two templates passed through FillTemplate; then one bool
 * function per nonterminal is added to both the class declaration and the definitions, with bodies
 * from AppendNonterminalBody. The namespaceName setting decides the namespace wrapping, and
 * createHeaderFile decides whether the declaration goes into its own header.
 */
#region USINGS
using System.Collections.Generic;
using System.Text;
using CodeGeneratorInterfaces;

#endregion

namespace RDPCodeGenerators
{
    #region CLASS CPPCodeGenerator
    /// <summary>
    /// Writes the parser as a C++ class, in a .h and a .cpp file or in
    /// one .cpp file, optionally inside a namespace.
    /// </summary>
    public class CPPCodeGenerator : RDPCodeGenerator
    {
        #region VARIABLES
        /// <summary>
        /// These headers give std::size_t, std::string and std::vector, which the template members
        /// use.
        /// </summary>
        private static readonly string INCLUDES =
            "#include <cstddef>\n#include <string>\n#include <vector>\n\n";

        /// <summary>
        /// The class declaration up to its nonterminals' functions.
        /// </summary>
        private static readonly string DECLARATION_START =
@"%CLASS_COMMENT%class %CLASS%
{
public:
%CONSTRUCTOR_COMMENT%    explicit %CLASS%(const std::vector<std::string>& tokens);
%PARSE_COMMENT%    bool Parse();

private:
    std::vector<std::string> m_tokens;
    std::size_t m_position;
%PEEK_COMMENT%    std::string Peek() const;
%MATCH_COMMENT%    bool Match(const std::string& terminal);
";

        /// <summary>
        /// The definitions of the members that every parser has.
        /// </summary>
        private static readonly string DEFINITIONS_START =
@"%CLASS%::%CLASS%(const std::vector<std::string>& tokens)
    : m_tokens(tokens), m_position(0)
{
}

bool %CLASS%::Parse()
{
    m_position = 0;
    return %START% && m_position == m_tokens.size();
}

std::string %CLASS%::Peek() const
{
    return m_position < m_tokens.size() ? m_tokens[m_position]
        : std::string();
}

bool %CLASS%::Match(const std::string& terminal)
{
    if (Peek() != terminal)
    {
        return false;
    }
    ++m_position;
    return true;
}
";

        /// <summary>
        /// The template's Peek returns an empty string past the last token, the same text as
        /// RDPGrammar.END_OF_INPUT, and Parse succeeds only when the start function succeeds and
        /// every token is consumed.
        /// </summary>
        protected override string LookaheadDeclaration =>
            "const std::string lookahead = Peek();";
        protected override string ComparisonFormat => "lookahead == {0}";
        protected override string MatchFormat => "Match({0})";
        /// <summary>
        /// Used with string.Format below to name each declaration and definition: nonterminal Expr
        /// gives "ParseExpr()".
        /// </summary>
        protected override string CallFormat => "Parse{0}()";
        #endregion

        #region METHODS
        protected override Dictionary<string, string> CreateFiles(
            RDPGrammar objGrammar, string strClassName)
        {
            string strNamespace = GetSetting("namespaceName");
            // An empty namespaceName leaves both wrappers empty, so the class sits at global
            // scope.
            string strOpen = strNamespace.Length == 0 ? ""
                : "namespace " + strNamespace + "\n{\n\n";
            string strClose = strNamespace.Length == 0 ? ""
                : "\n} // namespace " + strNamespace + "\n";

            StringBuilder sbDeclaration = new StringBuilder(FillTemplate(
                DECLARATION_START, objGrammar, strClassName));
            StringBuilder sbDefinitions = new StringBuilder(FillTemplate(
                DEFINITIONS_START, objGrammar, strClassName));
            foreach (RDPNonterminal x in objGrammar.nonterminals)
            {
                string strFunction = string.Format(CallFormat, x.strName);
                // Declaration and definition are appended in the same loop, so both follow the
                // CFG's order of nonterminals.
                sbDeclaration.Append(NonterminalComment(INDENT, x) + INDENT
                    + "bool " + strFunction + ";\n");
                sbDefinitions.Append("\nbool " + strClassName + "::"
                    + strFunction + "\n{\n");
                // One INDENT is enough because the definitions stand outside the class.
                AppendNonterminalBody(sbDefinitions, INDENT, x);
                sbDefinitions.Append("}\n");
            }
            sbDeclaration.Append("};\n");

            Dictionary<string, string> dictFiles =
                new Dictionary<string, string>();
            // Only the exact value "YES" splits out a header; any other value gives one .cpp file.
            if (GetSetting("createHeaderFile") == "YES")
            {
                // With namespace "a::b" and class P, the text "a::b_P" becomes "A_B_P_H"; with no
                // namespace, "_P" loses its leading '_' and gives "P_H".
                string strGuard = (strNamespace + "_" + strClassName)
                    .Replace("::", "_").TrimStart('_').ToUpper() + "_H";
                dictFiles[strClassName + ".h"] = "#ifndef " + strGuard
                    + "\n#define " + strGuard + "\n\n" + INCLUDES + strOpen
                    + sbDeclaration + strClose + "\n#endif // " + strGuard
                    + "\n";
                dictFiles[strClassName + ".cpp"] = "#include \""
                    + strClassName + ".h\"\n\n" + strOpen + sbDefinitions
                    + strClose;
            }
            else
            {
                // Without a header, the declaration must come before the definitions in the single
                // file.
                dictFiles[strClassName + ".cpp"] = INCLUDES + strOpen
                    + sbDeclaration + "\n" + sbDefinitions + strClose;
            }
            return dictFiles;
        }
        #endregion
    }
    #endregion
}
