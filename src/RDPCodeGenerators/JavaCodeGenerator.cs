/*
 * Turns an analysed RDPGrammar into one public Java class whose fixed members come from
 * CLASS_START, passed through FillTemplate, followed by one private boolean method per
 * nonterminal, in CFG order. The method bodies come from AppendNonterminalBody. An optional
 * packageName setting adds a package line.
 */
#region USINGS
using System.Collections.Generic;
using System.Text;
using CodeGeneratorInterfaces;

#endregion

namespace RDPCodeGenerators
{
    #region CLASS JavaCodeGenerator
    /// <summary>
    /// Writes the parser as a public Java class, optionally in a
    /// package.
    /// </summary>
    public class JavaCodeGenerator : RDPCodeGenerator
    {
        #region VARIABLES
        /// <summary>
        /// The class up to its nonterminals' methods.
        /// </summary>
        private static readonly string CLASS_START =
@"import java.util.List;

%CLASS_COMMENT%public class %CLASS%
{
    private final List<String> tokens;
    private int position;

%CONSTRUCTOR_COMMENT%    public %CLASS%(List<String> tokens)
    {
        this.tokens = tokens;
    }

%PARSE_COMMENT%    public boolean parse()
    {
        position = 0;
        return %START% && position == tokens.size();
    }

%PEEK_COMMENT%    private String peek()
    {
        return position < tokens.size() ? tokens.get(position) : """";
    }

%MATCH_COMMENT%    private boolean match(String terminal)
    {
        if (!peek().equals(terminal))
        {
            return false;
        }
        position++;
        return true;
    }
";

        /// <summary>
        /// The template's peek returns "" past the last token, the same text as
        /// RDPGrammar.END_OF_INPUT, and parse first resets position so it can be called again.
        /// </summary>
        protected override string LookaheadDeclaration =>
            "final String lookahead = peek();";
        /// <summary>
        /// equals compares string contents; Java's == would compare references.
        /// </summary>
        protected override string ComparisonFormat =>
            "lookahead.equals({0})";
        protected override string MatchFormat => "match({0})";
        /// <summary>
        /// Used with string.Format below: nonterminal Expr gives "parseExpr()".
        /// </summary>
        protected override string CallFormat => "parse{0}()";
        #endregion

        #region METHODS
        protected override Dictionary<string, string> CreateFiles(
            RDPGrammar objGrammar, string strClassName)
        {
            string strPackage = GetSetting("packageName");
            // An empty packageName puts the class in the default package.
            StringBuilder sb = new StringBuilder(strPackage.Length == 0
                ? "" : "package " + strPackage + ";\n\n");
            sb.Append(FillTemplate(CLASS_START, objGrammar, strClassName));
            foreach (RDPNonterminal x in objGrammar.nonterminals)
            {
                sb.Append("\n" + NonterminalComment(INDENT, x) + INDENT
                    + "private boolean " + string.Format(CallFormat,
                        x.strName) + "\n" + INDENT + "{\n");
                // Two indents because the method body sits inside the class body.
                AppendNonterminalBody(sb, INDENT + INDENT, x);
                sb.Append(INDENT + "}\n");
            }
            sb.Append("}\n");

            // Java needs a public class in a file named after it, so the one file is named by
            // strClassName.
            return new Dictionary<string, string>
            {
                { strClassName + ".java", sb.ToString() }
            };
        }
        #endregion
    }
    #endregion
}
