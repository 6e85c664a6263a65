/*
 * Reads a CFG file into an RDPGrammar and then checks it for recursive descent: nullable
 * nonterminals, a left-recursion walk, FIRST and FOLLOW sets, and an LL(1) parse table whose
 * entries become each alternative's lookaheads. The constructor parses every line, keeps
 * nonterminals in definition order and marks a symbol terminal when no rule defines its name.
 * Analyse must run after that and keeps a fixed order of steps: IsNullable, First and the
 * left-corner walk all read m_nullable, and First also reads m_dictFirst while FindFirstAndFollow
 * is still growing it. The first clash in the table ends the analysis with
 * GrammarAmbiguousException.
 */
#region USINGS
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using CodeGeneratorInterfaces;

#endregion

namespace MasterCodeGenerators
{
    #region CLASS ContextFreeGrammar
    /// <summary>
    /// Reads a CFG file and checks that a recursive descent parser can
    /// be written for it: no left recursion and an LL(1) parse table.
    /// </summary>
    internal class ContextFreeGrammar
    {
        #region VARIABLES
        /// <summary>
        /// Names an empty alternative; it must be the only symbol of that alternative.
        /// </summary>
        private static readonly string EPSILON = "EPSILON";

        /// <summary>
        /// Only a rule's left side must match this; right-hand symbols are any text between spaces,
        /// so terminals such as "+" are allowed.
        /// </summary>
        private static readonly Regex m_regexName =
            new Regex("^[A-Za-z_][A-Za-z0-9_]*$");

        private readonly RDPGrammar m_grammar = new RDPGrammar();

        /// <summary>
        /// Holds the same objects as m_grammar.nonterminals; its keys alone decide which symbols
        /// are nonterminals.
        /// </summary>
        private readonly Dictionary<string, RDPNonterminal>
            m_dictNonterminals = new Dictionary<string, RDPNonterminal>();

        /// <summary>
        /// Names of nonterminals that can derive nothing, filled by FindNullable.
        /// </summary>
        private readonly HashSet<string> m_nullable = new HashSet<string>();

        /// <summary>
        /// ReadRule adds an empty set here, and in m_dictFollow, the first time a nonterminal is
        /// seen, so every defined name has an entry.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> m_dictFirst
            = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// FOLLOW sets may hold RDPGrammar.END_OF_INPUT as well as terminal names.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> m_dictFollow
            = new Dictionary<string, HashSet<string>>();
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Reads the CFG: one rule a line, "Name -> alternative | ...".
        /// </summary>
        /// <exceptions>
        /// ParseErrorException for a line that breaks the format or a
        /// file with no rule. MasterCodeGeneratorException, with the
        /// cause inside, for a file that cannot be read.
        /// </exceptions>
        public ContextFreeGrammar(string strCFGFilePath)
        {
            string[] lines;
            try
            {
                // Any read failure is wrapped so callers see one exception type with the cause
                // inside.
                lines = File.ReadAllLines(strCFGFilePath);
            }
            catch (Exception e)
            {
                throw new MasterCodeGeneratorException(
                    "Unable to read CFG file " + strCFGFilePath, e);
            }

            // index + 1 makes the reported line numbers start at 1.
            for (int index = 0; index < lines.Length; index++)
            {
                string strLine = lines[index].Trim();
                // Lines that are blank or begin with '#' after trimming are skipped.
                if (strLine.Length == 0 || strLine.StartsWith("#"))
                {
                    continue;
                }
                ReadRule(index + 1, strLine);
            }
            if (m_grammar.nonterminals.Count == 0)
            {
                throw new ParseErrorException(lines.Length,
                    "The CFG holds no rule");
            }

            // The first rule's left side is the start symbol.
            m_grammar.strStartSymbol = m_grammar.nonterminals[0].strName;
            // Terminal status is set only after all lines are read, because a nonterminal may be
            // used before its rule: in "S -> a T" then "T -> b", T is known only after the second
            // line.
            foreach (RDPSymbol x in m_grammar.nonterminals.SelectMany(
                x => x.alternatives).SelectMany(x => x.symbols))
            {
                x.bTerminal = !m_dictNonterminals.ContainsKey(x.strName);
            }
        }
        #endregion

        #region METHODS
        private void ReadRule(int iLineNo, string strLine)
        {
            // The first "->" splits the rule, so any later "->" stays on the right side.
            int iArrow = strLine.IndexOf("->");
            if (iArrow < 0)
            {
                throw new ParseErrorException(iLineNo, "'->' is missing");
            }
            string strName = strLine.Substring(0, iArrow).Trim();
            if (!m_regexName.IsMatch(strName))
            {
                throw new ParseErrorException(iLineNo, "'" + strName
                    + "' is not one identifier");
            }

            // A name given again adds its alternatives to the same nonterminal: "A -> x" then "A
            // -> y" give A the alternatives x and y, in that order.
            if (!m_dictNonterminals.TryGetValue(strName,
                out RDPNonterminal objNonterminal))
            {
                objNonterminal = new RDPNonterminal { strName = strName };
                m_dictNonterminals.Add(strName, objNonterminal);
                m_grammar.nonterminals.Add(objNonterminal);
                m_dictFirst.Add(strName, new HashSet<string>());
                m_dictFollow.Add(strName, new HashSet<string>());
            }

            // A trailing or doubled '|', as in "A -> x |", leaves an empty piece that is rejected
            // below.
            foreach (string x in strLine.Substring(iArrow + 2).Split('|'))
            {
                // A null separator array splits on whitespace, and empty entries are dropped.
                string[] symbols = x.Split((char[])null,
                    StringSplitOptions.RemoveEmptyEntries);
                if (symbols.Length == 0)
                {
                    throw new ParseErrorException(iLineNo,
                        "An alternative of " + strName + " is empty");
                }
                if (symbols.Length > 1 && symbols.Contains(EPSILON))
                {
                    throw new ParseErrorException(iLineNo, EPSILON
                        + " stands beside other symbols in an alternative "
                        + "of " + strName);
                }

                RDPAlternative objAlternative = new RDPAlternative();
                // EPSILON can only be first here when it stands alone, so the alternative keeps
                // its empty symbol list.
                if (symbols[0] != EPSILON)
                {
                    objAlternative.symbols = symbols.Select(
                        y => new RDPSymbol { strName = y }).ToList();
                }
                objNonterminal.alternatives.Add(objAlternative);
            }
        }

        /// <summary>
        /// Checks the grammar, fills the parse table and sets on each
        /// alternative the lookaheads that the table chooses it by.
        /// </summary>
        /// <exceptions>
        /// LeftRecursionErrorException, GrammarAmbiguousException.
        /// </exceptions>
        public RDPGrammar Analyse()
        {
            // FindNullable must come first, since the left-corner walk passes over nullable
            // nonterminals and First relies on m_nullable.
            FindNullable();
            CheckLeftRecursion();
            FindFirstAndFollow();

            ParseTable objParseTable = new ParseTable();
            foreach (RDPNonterminal x in m_grammar.nonterminals)
            {
                foreach (RDPAlternative y in x.alternatives)
                {
                    // An alternative is chosen by its FIRST set, plus FOLLOW of its nonterminal
                    // when it can derive nothing. For "A -> B c | EPSILON" with B nullable,
                    // FIRST(B) = {b} and FOLLOW(A) = {d}, the first alternative gets {b, c} and
                    // EPSILON gets {d}; a shared lookahead would make Add throw.
                    HashSet<string> lookaheads = First(y.symbols, 0,
                        out bool bNullable);
                    if (bNullable)
                    {
                        lookaheads.UnionWith(m_dictFollow[x.strName]);
                    }
                    foreach (string z in lookaheads)
                    {
                        objParseTable.Add(x.strName, z, y);
                    }
                }
            }

            // Runs only after the whole table is filled, so lookaheads are set only on a grammar
            // that passed. Add rejects duplicates, so each lookahead lands on one alternative of
            // its nonterminal, and Lookup finds every pair because the pairs come from the table
            // itself.
            foreach (var x in objParseTable.FilledPairs)
            {
                objParseTable.Lookup(x.strNonterminal, x.strLookahead).
                    lookaheads.Add(x.strLookahead);
            }
            return m_grammar;
        }

        private bool IsNullable(RDPSymbol objSymbol)
        {
            // Terminals are never nullable. An EPSILON alternative has no symbols, so All is true
            // for it and its nonterminal counts as nullable.
            return !objSymbol.bTerminal
                && m_nullable.Contains(objSymbol.strName);
        }

        private void FindNullable()
        {
            // Repeats until a full pass adds no name. With "A -> B" listed before "B -> EPSILON",
            // pass one adds only B, pass two adds A, and pass three changes nothing and stops.
            bool bChanged = true;
            while (bChanged)
            {
                bChanged = false;
                foreach (RDPNonterminal x in m_grammar.nonterminals)
                {
                    if (x.alternatives.Any(y => y.symbols.All(IsNullable)))
                    {
                        // HashSet.Add returns false for a name already present, so only a new name
                        // forces another pass.
                        bChanged |= m_nullable.Add(x.strName);
                    }
                }
            }
        }

        /// <summary>
        /// Follows, from each nonterminal, the nonterminals that can
        /// begin one of its alternatives, nullable ones passed over.
        /// Reaching a nonterminal already on the route is left
        /// recursion.
        /// </summary>
        private void CheckLeftRecursion()
        {
            // Shared by all starting points, so each nonterminal's alternatives are walked at most
            // once in all.
            HashSet<string> done = new HashSet<string>();
            foreach (RDPNonterminal x in m_grammar.nonterminals)
            {
                VisitLeftCorners(x.strName, new List<string>(), done);
            }
        }

        private void VisitLeftCorners(string strName, List<string> route,
            HashSet<string> done)
        {
            // Checked before done, so a name already on the route is reported even though it is in
            // done. With route [Expr, Term] and strName Expr, the route shown is "Expr -> Term ->
            // Expr".
            int iStart = route.IndexOf(strName);
            if (iStart >= 0)
            {
                throw new LeftRecursionErrorException("Nonterminal "
                    + strName + " is left recursive", string.Join(" -> ",
                        route.Skip(iStart).Concat(new[] { strName })));
            }
            // A nonterminal already explored and no longer on the route needs no second walk.
            if (!done.Add(strName))
            {
                return;
            }

            // The name stays on the route only while its left corners are walked; the removal
            // below keeps route equal to the current path.
            route.Add(strName);
            foreach (RDPAlternative x in
                m_dictNonterminals[strName].alternatives)
            {
                // Left corners stop at the first terminal or after the first non-nullable
                // nonterminal: in "A -> B C x" with only B nullable, both B and C are visited and
                // x is not.
                foreach (RDPSymbol y in x.symbols.TakeWhile(
                    y => !y.bTerminal))
                {
                    VisitLeftCorners(y.strName, route, done);
                    if (!IsNullable(y))
                    {
                        break;
                    }
                }
            }
            route.RemoveAt(route.Count - 1);
        }

        /// <summary>
        /// The terminals that can begin the symbols from iStart on;
        /// bNullable tells whether all of them can derive nothing.
        /// </summary>
        private HashSet<string> First(List<RDPSymbol> symbols, int iStart,
            out bool bNullable)
        {
            // For "B c" with B nullable and FIRST(B) = {b}, the loop adds {b}, goes on past B,
            // adds c and returns {b, c} with bNullable false.
            HashSet<string> first = new HashSet<string>();
            bNullable = false;
            for (int index = iStart; index < symbols.Count; index++)
            {
                if (symbols[index].bTerminal)
                {
                    first.Add(symbols[index].strName);
                    return first;
                }
                first.UnionWith(m_dictFirst[symbols[index].strName]);
                if (!IsNullable(symbols[index]))
                {
                    return first;
                }
            }
            // Reached when every symbol from iStart on is nullable, or when there are none, as for
            // EPSILON or the end of an alternative; the set may then be empty.
            bNullable = true;
            return first;
        }

        /// <summary>
        /// FIRST and FOLLOW sets of the nonterminals, grown until they
        /// stay the same; the start symbol is followed by the end of
        /// the input.
        /// </summary>
        private void FindFirstAndFollow()
        {
            // Added before the loop so the end of input reaches, through the FOLLOW rule below,
            // every nonterminal that can end the start symbol.
            m_dictFollow[m_grammar.strStartSymbol].Add(
                RDPGrammar.END_OF_INPUT);
            bool bChanged = true;
            while (bChanged)
            {
                bChanged = false;
                foreach (RDPNonterminal x in m_grammar.nonterminals)
                {
                    foreach (RDPAlternative y in x.alternatives)
                    {
                        // UnionWith returns nothing, so growth is found by comparing counts; sets
                        // only grow and only by names from the grammar, so the loop ends.
                        int iCount = m_dictFirst[x.strName].Count;
                        m_dictFirst[x.strName].UnionWith(
                            First(y.symbols, 0, out bool bNullable));
                        bChanged |= iCount != m_dictFirst[x.strName].Count;

                        for (int index = 0; index < y.symbols.Count;
                            index++)
                        {
                            if (y.symbols[index].bTerminal)
                            {
                                continue;
                            }
                            // For "A -> B C" with C nullable, FOLLOW(B) gets FIRST(C) and then
                            // FOLLOW(A); a nonterminal at the end of an alternative gets FOLLOW(A)
                            // alone.
                            HashSet<string> follow = m_dictFollow[
                                y.symbols[index].strName];
                            iCount = follow.Count;
                            follow.UnionWith(First(y.symbols, index + 1,
                                out bool bRestNullable));
                            if (bRestNullable)
                            {
                                follow.UnionWith(m_dictFollow[x.strName]);
                            }
                            bChanged |= iCount != follow.Count;
                        }
                    }
                }
            }
        }
        #endregion
    }
    #endregion
}
