using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// The program names its log and config files by the second, so runs go one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RDPGeneratorConsole.Tests
{
    /// <summary>
    /// Starts the built program under Mono as a user would, and finds what
    /// it wrote.
    /// </summary>
    internal static class ConsoleRun
    {
        private static readonly DirectoryInfo m_testDir =
            new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);

        public static readonly string RepositoryDir =
            m_testDir.Parent.Parent.Parent.Parent.Parent.FullName;

        public static readonly string ExeDir = Path.Combine(RepositoryDir,
            "src", "RDPGeneratorConsole", "bin", m_testDir.Parent.Name,
            m_testDir.Name);

        /// <summary>
        /// Runs the program with the given arguments, typing the answers
        /// at its prompts, and returns what it printed.
        /// </summary>
        public static string Run(string strInput, params string[] args)
        {
            // A new second, so the run gets log and config files of its own.
            Thread.Sleep(1000);
            return Command(ExeDir, "mono", "\"" + Path.Combine(ExeDir,
                "RDPGeneratorConsole.exe") + "\" " + string.Join(" ",
                    args.Select(x => "\"" + x + "\"")), strInput);
        }

        /// <summary>
        /// The text of the newest file in the folder beside the exe.
        /// </summary>
        public static string Newest(string strFolder)
        {
            return File.ReadAllText(new DirectoryInfo(Path.Combine(ExeDir,
                strFolder)).GetFiles().OrderBy(x => x.LastWriteTimeUtc)
                .Last().FullName);
        }

        /// <summary>
        /// A new folder holding a copy of the example grammar.
        /// </summary>
        public static string CopyExample()
        {
            string strDir = Path.Combine(Path.GetTempPath(),
                Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strDir);
            File.Copy(Path.Combine(RepositoryDir, "examples",
                "Expression.cfg"), Path.Combine(strDir, "Expression.cfg"));
            return strDir;
        }

        /// <summary>
        /// Runs a command in a folder, typing the input, and returns what
        /// it printed; fails the test when the command fails.
        /// </summary>
        public static string Command(string strDir, string strFile,
            string strArguments, string strInput = "")
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(strFile,
                strArguments)
            {
                WorkingDirectory = strDir,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(startInfo))
            {
                process.StandardInput.Write(strInput);
                process.StandardInput.Close();
                string strError = "";
                Thread errorReader = new Thread(
                    () => strError = process.StandardError.ReadToEnd());
                errorReader.Start();
                string strOutput = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                errorReader.Join();
                Assert.True(process.ExitCode == 0, strFile + " : " + strError);
                return strOutput;
            }
        }
    }
}
