/*
 * Starts the built program as a user would, with answers typed at its prompts and paths given as
 * arguments, then checks its log, the config it saves and the files it writes into a temporary
 * copy of the example grammar's folder. The C++ and Java tests then compile the generated parser
 * with a small driver and feed it the same token lines, so both languages are held to one list of
 * verdicts.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace RDPGeneratorConsole.Tests
{
    /// <summary>
    /// The program started as a user starts it, from the prompts to the
    /// files it writes.
    /// </summary>
    public class ConsoleTests
    {
        /// <summary>
        /// Token lines fed to a compiled parser of the example grammar, and
        /// what it must say of each.
        /// </summary>
        private const string SENTENCES =
            "num + id * ( num - id )\n( num\nnum +\n\nid / id\nnum num\n";
        /// <summary>
        /// The verdicts pair with the sentences line by line; the empty fourth line gives the
        /// drivers an empty token list, which must be rejected, while "( num" and "num +" fail for
        /// lack of a closing token.
        /// </summary>
        private const string VERDICTS =
            "accept\nreject\nreject\nreject\naccept\nreject\n";

        /// <summary>
        /// Including Calc.cpp directly lets one g++ call build the driver whether or not a header
        /// was written; calc and Calc are the namespace and class answers typed in the C++ test.
        /// </summary>
        private const string CPP_DRIVER = @"#include ""Calc.cpp""
#include <iostream>
#include <sstream>
int main()
{
    for (std::string line; std::getline(std::cin, line);)
    {
        std::istringstream in(line);
        std::vector<std::string> tokens;
        for (std::string token; in >> token;) tokens.push_back(token);
        std::cout << (calc::Calc(tokens).Parse() ? ""accept"" : ""reject"")
            << ""\n"";
    }
}
";

        /// <summary>
        /// Splitting on runs of spaces and dropping empty tokens makes a blank line an empty list,
        /// as in the C++ driver.
        /// </summary>
        private const string JAVA_DRIVER = @"import java.io.*;
import java.util.*;
import org.example.CalcParser;
public class Main
{
    public static void main(String[] args) throws IOException
    {
        BufferedReader in = new BufferedReader(new InputStreamReader(System.in));
        for (String line; (line = in.readLine()) != null;)
        {
            List<String> tokens = new ArrayList<>();
            for (String token : line.trim().split("" +""))
                if (!token.isEmpty()) tokens.add(token);
            System.out.println(new CalcParser(tokens).parse() ? ""accept"" : ""reject"");
        }
    }
}
";

        [Fact]
        public void WithoutCFGFileLogsItAndWritesNoConfigFile()
        {
            string strConfigDir = Path.Combine(ConsoleRun.ExeDir, "config");
            // The count taken before the run shows that it added no config file.
            int iConfigFiles = Directory.GetFiles(strConfigDir).Length;

            ConsoleRun.Run("");

            // The trailing $ makes this one timestamped line the whole log.
            Assert.Matches(@"^\d\d/\d\d/\d{4} \d\d:\d\d:\d\d \[Thread \d+\] "
                + @"\[Program\.Main\(\)\] CFG files not specified\. Unable to "
                + @"begin Code Generation\.\n$", ConsoleRun.Newest("logs"));
            Assert.Equal(iConfigFiles, Directory.GetFiles(strConfigDir).Length);
        }

        /// <summary>
        /// The comments stand in the last file before the CFG: the header
        /// when there is one.
        /// </summary>
        [Theory]
        [InlineData("yes", new[] { "Calc.cpp", "Calc.h", "Expression.cfg" })]
        [InlineData("no", new[] { "Calc.cpp", "Expression.cfg" })]
        public void CPPAnswersGiveACompilingParser(string strHeader,
            string[] files)
        {
            // A fresh folder per run lets the file list below be compared exactly.
            string strDir = ConsoleRun.CopyExample();

            // The header answer is saved upper-cased as createHeaderFile, and the last answer
            // becomes namespaceName.
            string strOutput = ConsoleRun.Run("yes\nno\nyes\n" + strHeader
                + "\nCalc\ncalc\n", Path.Combine(strDir, "Expression.cfg"));

            Assert.Contains("CPPCodeGenerator : Namespace Name?", strOutput);
            string strConfig = ConsoleRun.Newest("config");
            Assert.Contains("<codeGenerator name=\"CPPCodeGenerator\"", strConfig);
            Assert.DoesNotContain("\"JavaCodeGenerator\"", strConfig);
            Assert.Contains("<createHeaderFile value=\"" + strHeader.ToUpper()
                + "\" />", strConfig);
            Assert.Contains("<namespaceName value=\"calc\" />", strConfig);
            Assert.Equal(files, Directory.GetFiles(strDir)
                .Select(Path.GetFileName).OrderBy(x => x));
            // The sorted file just before Expression.cfg is Calc.h with a header and Calc.cpp
            // without; each rule line is " * " plus INDENT plus the rule.
            Assert.Contains(" *     Factor -> num\n", File.ReadAllText(
                Path.Combine(strDir, files[files.Length - 2])));

            File.WriteAllText(Path.Combine(strDir, "driver.cpp"), CPP_DRIVER);
            // A failed compile fails the test through the exit-code check in Command.
            ConsoleRun.Command(strDir, "g++", "-std=c++17 -o driver driver.cpp");
            Assert.Equal(VERDICTS, ConsoleRun.Command(strDir,
                Path.Combine(strDir, "driver"), "", SENTENCES));
        }

        [Fact]
        public void EmptyCPPClassNameWritesNoFile()
        {
            string strDir = ConsoleRun.CopyExample();

            // The C++ class-name answer is left empty, so GenerateCode throws before writing
            // anything and only the copied CFG stays in the folder.
            ConsoleRun.Run("yes\nno\nno\nno\n\n\n",
                Path.Combine(strDir, "Expression.cfg"));

            Assert.Single(Directory.GetFiles(strDir));
            // The generator's own message, prefixed with its type name, is logged inside the
            // master generator's report.
            Assert.Contains("RDPCodeGeneratorException occurred during Code "
                + "Generation for MasterCodeGenerator [MasterCodeGenerator] : "
                + "CPPCodeGenerator : the class name is empty.",
                ConsoleRun.Newest("logs"));
        }

        [Fact]
        public void JavaAnswersBesideCPPGiveACompilingParser()
        {
            string strDir = ConsoleRun.CopyExample();

            // The C++ answers come first with class Calc, then Java's package org.example and
            // class CalcParser.
            ConsoleRun.Run("yes\nyes\nno\nno\nCalc\n\nyes\norg.example\n"
                + "CalcParser\n", Path.Combine(strDir, "Expression.cfg"));

            Assert.Contains("<packageName value=\"org.example\" />",
                ConsoleRun.Newest("config"));
            Assert.True(File.Exists(Path.Combine(strDir, "Calc.cpp")));
            string strJava = File.ReadAllText(Path.Combine(strDir,
                "CalcParser.java"));
            Assert.StartsWith("package org.example;\n", strJava);
            // The five leading spaces are INDENT plus " *", so rule comments sit at member depth
            // in the Java class.
            Assert.Contains("     *     ExprTail -> EPSILON\n", strJava);

            File.WriteAllText(Path.Combine(strDir, "Main.java"), JAVA_DRIVER);
            // With -d . the class lands under org/example, where -cp . finds it.
            ConsoleRun.Command(strDir, "javac",
                "-d . CalcParser.java Main.java");
            Assert.Equal(VERDICTS, ConsoleRun.Command(strDir, "java",
                "-cp . Main", SENTENCES));
        }
    }
}
