/*
 * Builds the master code generator by reflection from ConfigTemplate.xml, with one code generator
 * entry added, and checks how it refuses bad input. CFGs that break the format, are left-recursive
 * or have LL(1) conflicts must pass Initialize and then throw a specific exception from
 * GenerateCode carrying a line number, a route or a description. Bad generator entries or a
 * missing CFG file instead show up as a MasterCodeGeneratorException, or as a false return from
 * Initialize when no generator is selected.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CodeGeneratorInterfaces;
using Xunit;

namespace RDPGeneratorConsole.Tests
{
    /// <summary>
    /// The master code generator named by ConfigTemplate.xml, created and
    /// driven as Program does, on CFGs that it must refuse.
    /// </summary>
    public class MasterCodeGeneratorTests
    {
        /// <summary>
        /// An assembly-qualified name, so Type.GetType can load it from the RDPCodeGenerators
        /// assembly.
        /// </summary>
        private const string CPP_TYPE =
            "RDPCodeGenerators.CPPCodeGenerator, RDPCodeGenerators";

        /// <summary>
        /// Writes the CFG, unless it is null, and a config file made from
        /// the template with one code generator selected, unless its type
        /// is null, and creates the master code generator.
        /// </summary>
        private static IMasterCodeGenerator Create(string strCFG,
            string strType = CPP_TYPE, string strName = "CPPCodeGenerator")
        {
            string strDir = ConsoleRun.CopyExample();
            string strCFGPath = Path.Combine(strDir, "Grammar.cfg");
            string strConfigPath = Path.Combine(strDir, "Grammar.config");
            // A null CFG leaves Grammar.cfg absent, so reading it later fails.
            if (strCFG != null)
            {
                File.WriteAllText(strCFGPath, strCFG);
            }

            XDocument config = XDocument.Load(Path.Combine(ConsoleRun.ExeDir,
                "ConfigTemplate.xml"));
            if (strType != null)
            {
                // Adding the entry is what selects a generator; Single requires the template to
                // hold exactly one codeGenerators element.
                config.Descendants("codeGenerators").Single().Add(
                    new XElement("codeGenerator", new XAttribute("name",
                        strName), new XAttribute("type", strType)));
            }
            // A non-empty class name keeps GenerateCode from failing on the name, so only the CFG
            // can cause the expected exception.
            config.Descendants("CPPCodeGenerator").Descendants("className")
                .Single().SetAttributeValue("value", "P");
            config.Save(strConfigPath);

            XElement master = config.Descendants("masterCodeGenerator")
                .Single();
            // The constructor takes the config path, the master generator's name and the CFG path,
            // in that order.
            return (IMasterCodeGenerator)Activator.CreateInstance(
                Type.GetType(master.Attribute("type").Value), new object[] {
                    strConfigPath, master.Attribute("name").Value,
                    strCFGPath });
        }

        private static T Generate<T>(string strCFG) where T : Exception
        {
            IMasterCodeGenerator master = Create(strCFG);
            Assert.True(master.Initialize());
            // Initialize must succeed first, so the exception is known to come from GenerateCode.
            return Assert.Throws<T>(() => master.GenerateCode());
        }

        [Theory]
        [InlineData("# comment\nS -> a\nS a b\n", 3, "'->' is missing")]
        [InlineData("S -> a\n\n1S -> b\n", 3, "'1S' is not one identifier")]
        [InlineData("S -> a | | b\n", 1, "An alternative of S is empty")]
        [InlineData("S -> a EPSILON\n", 1, "EPSILON stands beside")]
        [InlineData("# no rule\n\n", 2, "The CFG holds no rule")]
        public void LineBreakingTheFormatIsAParseError(string strCFG,
            int iLineNo, string strDescription)
        {
            ParseErrorException e = Generate<ParseErrorException>(strCFG);

            Assert.Equal(iLineNo, e.LineNo);
            Assert.StartsWith(strDescription, e.ErrorDescription);
        }

        /// <summary>
        /// In the third case A can derive EPSILON, so S -&gt; A S x reaches S directly and the
        /// route is just S -&gt; S.
        /// </summary>
        [Theory]
        [InlineData("E -> E + n | n\n", "E -> E")]
        [InlineData("E -> T x\nT -> y | E y\n", "E -> T -> E")]
        [InlineData("S -> A S x | y\nA -> EPSILON | a\n", "S -> S")]
        public void LeftRecursionGivesItsRoute(string strCFG, string strRoute)
        {
            Assert.Equal(strRoute,
                Generate<LeftRecursionErrorException>(strCFG).LRRoute);
        }

        /// <summary>
        /// In the second case A takes EPSILON on what follows A in S -&gt; A b, which is b, the
        /// same lookahead as its alternative b.
        /// </summary>
        [Theory]
        [InlineData("S -> x y | x z\n",
            "Nonterminal S chooses both 'x y' and 'x z' on lookahead 'x'")]
        [InlineData("S -> A b\nA -> b | EPSILON\n",
            "Nonterminal A chooses both 'b' and 'EPSILON' on lookahead 'b'")]
        [InlineData("S -> EPSILON | B\nB -> EPSILON\n", "Nonterminal S "
            + "chooses both 'EPSILON' and 'B' on lookahead end of input")]
        public void LL1ConflictIsAmbiguity(string strCFG, string strDescription)
        {
            Assert.Equal(strDescription,
                Generate<GrammarAmbiguousException>(strCFG).ErrorDescription);
        }

        [Fact]
        public void UnreadableCFGFileKeepsTheIOException()
        {
            MasterCodeGeneratorException e =
                Generate<MasterCodeGeneratorException>(null);

            // The FileNotFoundException from reading the missing CFG is kept as the inner
            // exception.
            Assert.IsType<FileNotFoundException>(e.InnerException);
        }

        /// <summary>
        /// A type that cannot load, a type that is not a code generator, and a name with no
        /// settings section each fail Initialize; the last case expects no inner exception.
        /// </summary>
        [Theory]
        [InlineData("RDPCodeGenerators.None, RDPCodeGenerators",
            "CPPCodeGenerator", typeof(TypeLoadException))]
        [InlineData("System.Object", "CPPCodeGenerator",
            typeof(InvalidCastException))]
        [InlineData(CPP_TYPE, "NoSuchSettings", null)]
        public void BadCodeGeneratorEntryFailsInitialize(string strType,
            string strName, Type innerType)
        {
            IMasterCodeGenerator master = Create("S -> a\n", strType, strName);

            Exception e = Assert.Throws<MasterCodeGeneratorException>(
                () => master.Initialize());
            Assert.Equal(innerType, e.InnerException?.GetType());
        }

        [Fact]
        public void NoCodeGeneratorSelectedFailsInitialize()
        {
            // With no generator selected, Initialize returns false rather than throwing.
            Assert.False(Create("S -> a\n", null).Initialize());
        }
    }
}
