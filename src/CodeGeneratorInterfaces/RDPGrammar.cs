using System.Collections.Generic;
using System.Linq;

namespace CodeGeneratorInterfaces
{
    #region CLASS RDPGrammar
    /// <summary>
    /// The analysed grammar that a master code generator hands to each
    /// RDP code generator.
    /// </summary>
    public class RDPGrammar
    {
        /// <summary>
        /// The lookahead that stands for the end of the input. No
        /// terminal is empty, so it never matches a token.
        /// </summary>
        public const string END_OF_INPUT = "";

        public string strStartSymbol;
        public string strOutputFolder;

        /// <summary>
        /// Nonterminals in the order the CFG defines them.
        /// </summary>
        public List<RDPNonterminal> nonterminals
            = new List<RDPNonterminal>();
    }
    #endregion

    #region CLASS RDPNonterminal
    public class RDPNonterminal
    {
        public string strName;
        public List<RDPAlternative> alternatives
            = new List<RDPAlternative>();
    }
    #endregion

    #region CLASS RDPAlternative
    public class RDPAlternative
    {
        /// <summary>
        /// The symbols in order; none for EPSILON.
        /// </summary>
        public List<RDPSymbol> symbols = new List<RDPSymbol>();

        /// <summary>
        /// The lookaheads that choose this alternative, as the parse
        /// table says.
        /// </summary>
        public List<string> lookaheads = new List<string>();

        /// <summary>
        /// The alternative as the CFG writes it.
        /// </summary>
        public override string ToString()
        {
            return symbols.Count == 0 ? "EPSILON"
                : string.Join(" ", symbols.Select(x => x.strName));
        }
    }
    #endregion

    #region CLASS RDPSymbol
    public class RDPSymbol
    {
        public string strName;
        public bool bTerminal;
    }
    #endregion
}
