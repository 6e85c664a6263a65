#region USINGS
using System.Collections.Generic;
using CodeGeneratorInterfaces;

#endregion

namespace MasterCodeGenerators
{
    #region CLASS ParseTable
    /// <summary>
    /// The LL(1) parse table: for a nonterminal and a lookahead, the
    /// alternative to take.
    /// </summary>
    internal class ParseTable
    {
        #region VARIABLES
        private readonly Dictionary<(string, string), RDPAlternative>
            m_dictEntries = new Dictionary<(string, string), RDPAlternative>();

        /// <summary>
        /// The filled pairs in the order they were filled.
        /// </summary>
        public List<(string strNonterminal, string strLookahead)>
            FilledPairs { get; } = new List<(string, string)>();
        #endregion

        #region METHODS
        /// <exceptions>
        /// GrammarAmbiguousException when another alternative of the
        /// nonterminal already has the entry.
        /// </exceptions>
        public void Add(string strNonterminal, string strLookahead,
            RDPAlternative objAlternative)
        {
            if (m_dictEntries.TryGetValue((strNonterminal, strLookahead),
                out RDPAlternative objOther))
            {
                throw new GrammarAmbiguousException("Nonterminal "
                    + strNonterminal + " chooses both '" + objOther
                    + "' and '" + objAlternative + "' on lookahead "
                    + Describe(strLookahead));
            }
            m_dictEntries.Add((strNonterminal, strLookahead),
                objAlternative);
            FilledPairs.Add((strNonterminal, strLookahead));
        }

        /// <exceptions>
        /// ParseTableNonexistentEntryException when the pair has no
        /// entry.
        /// </exceptions>
        public RDPAlternative Lookup(string strNonterminal,
            string strLookahead)
        {
            if (!m_dictEntries.TryGetValue((strNonterminal, strLookahead),
                out RDPAlternative objAlternative))
            {
                throw new ParseTableNonexistentEntryException(
                    "The parse table has no entry for nonterminal "
                    + strNonterminal + " and lookahead "
                    + Describe(strLookahead));
            }
            return objAlternative;
        }

        private static string Describe(string strLookahead)
        {
            return strLookahead == RDPGrammar.END_OF_INPUT
                ? "end of input" : "'" + strLookahead + "'";
        }
        #endregion
    }
    #endregion
}
