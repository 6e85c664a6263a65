using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Logging
{
	/// <summary>
	/// This class is used to create output logs. 
	/// </summary>
	internal static class Logger
	{
		#region Class Variables

		/// <summary>
		/// File name where logs will go  
		/// </summary>
		private static string m_StrLogFileName;
        
        /// <summary>
        /// One lock guards both the file name and every write. Lines logged from parallel generator
        /// tasks are written whole, one after another, and never interleave.
        /// </summary>
        private static object m_ObjSync = new object();
		#endregion Class Variables
        
        /// <summary>
        /// This is the native thread id, so log lines can be matched with OS-level tools, unlike
        /// the managed thread id.
        /// </summary>
        [DllImport("Kernel32.dll", 
                                 EntryPoint = "GetCurrentThreadId",
                                 CallingConvention = CallingConvention.StdCall)]
        public static extern uint GetCurrentThreadId();
        
        /// <summary>
        /// Set log file name. 
        /// </summary>
        public static void  SetLogFileName( in string strLogFileName)
        {
			lock (m_ObjSync)
			{
				m_StrLogFileName = strLogFileName; 
			}
        }

        /// <summary>
        /// Output logs independent of the level of logging. 
        /// </summary>
        public static void OutputLog( in string strCurrentMethod,
                                            in string strLogOutput)
        {
			lock (m_ObjSync)
			{
				string timestamp = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

                string strLog = timestamp + " " 
                        + "[Thread " 
                        + GetCurrentThreadId().ToString() 
                        + "] "
                        + "[" + strCurrentMethod + "] "
                        + strLogOutput;

				WriteToFile( in strLog );
			}
        }
        
        /// <summary>
        /// This function writes the log to a file. It is thread safe as well. 
        /// If the file does not exsist it creates a file and writes the log.
        /// Otherwise it just appends the log in the file. 
        /// </summary>
		/// <exceptions>
		/// Catches Exceptions of all types that are derived from 
		/// System.Exception.
		/// </exceptions>
        private static void WriteToFile(in string strLogOutput)
        {
            try
            {
                // If SetLogFileName was never called, the name is null, and the failed write ends
                // up in the catch below.
                string sFile = m_StrLogFileName;
                //if file with this filename does not exsist then create it. 
                StreamWriter stWriter;
                // The exists check and the create or append that follows are only consistent
                // because callers hold m_ObjSync.
                if (!File.Exists(sFile))
                {
                    stWriter = File.CreateText(sFile);
                }
                else
                {
                    stWriter = File.AppendText(sFile);
                }
                //append the text to file. 
                stWriter.Write(strLogOutput);
				// Make sure that all buffered data is cascaded to the 
				// underlying file.
                stWriter.Close(); 

            }
            catch (Exception e)
            {
                // Write failures go only to the console and are never rethrown, so a logging
                // problem cannot stop code generation.
                Console.WriteLine("Exception in Logger.cs : "
                        + "File write failed. Exception : "
                        + "{0:S}.", e.Message);
            }
        }
	}
}
