/*
 * Turns a CFG file path given on the command line into generated code, in four steps run from Main
 * and logged through Logger. CreateConfigFile reads the codeGeneratorTypesSection of the
 * application config and asks on the console which generators to use and which options to set. It
 * then writes a filled-in copy of ConfigTemplate.xml to a timestamped file and keeps that path in
 * m_strConfigFileLocation. ReadConfigSettings opens that file, reads its
 * masterCodeGeneratorSettings section and records each resolvable type in
 * m_masterCodeGeneratorItems. CreateMasterCodeGenerators constructs one IMasterCodeGenerator per
 * item, and Main runs each one on its own Task and waits for all of them. The steps share static
 * state, so they must run in this order, and a failure in any of the first three is logged and
 * ends the run.
 */
#region USINGS
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Xml;
using System.IO;
using System.Configuration;
using System.Collections.Generic;
using System.Reflection;
using CodeGeneratorInterfaces;
using Logging;

#endregion

namespace RDPGeneratorConsole
{
    #region CLASS masterCodeGeneratorSettingsSection
	// to help deserialize section 
    // "masterCodeGeneratorSettings" of updated application
    // config file
    public class masterCodeGeneratorSettingsSection : ConfigurationSection 
    {
		/// <summary>
		/// Exposes the name-keyed collection that ReadConfigSettings walks; each entry names one
		/// master code generator and the type to construct for it.
		/// </summary>
		[ConfigurationProperty("masterCodeGenerators", 
								IsDefaultCollection = true)]
		public masterCodeGeneratorElementCollection masterCodeGenerators
		{
			get 
			{
                // The base indexer returns the collection that the configuration system built from
                // the section's items, cast to its declared property type.
                return (masterCodeGeneratorElementCollection)this
                    ["masterCodeGenerators"];
			}
			set { this["masterCodeGenerators"] = value; }
		}
		
		#region CONSTRUCTOR
		
		/// <summary>
		/// A public parameterless constructor lets the configuration system create the section from
		/// the type declared for it.
		/// </summary>
		public masterCodeGeneratorSettingsSection() {}
		
		#endregion
		
		#region CLASS masterCodeGeneratorElementCollection
		// this is a collection of masterCodeGeneratorElement
		// elements, which are held in the masterCodeGenerators
		// property of the containing class above
		[ConfigurationCollection(typeof(masterCodeGeneratorElement),
             AddItemName = "masterCodeGenerator" )]
		public class masterCodeGeneratorElementCollection :
			ConfigurationElementCollection 
		{
			/// <summary>
			/// Called by the configuration system once for each masterCodeGenerator item it reads;
			/// the empty element returned here is then filled from that item's attributes.
			/// </summary>
			protected override ConfigurationElement CreateNewElement() 
			{
				return new masterCodeGeneratorElement();
			}

			/// <summary>
			/// The collection identifies each entry by its name attribute, and ReadConfigSettings
			/// later stores the same name as MasterCodeGeneratorItem.strName.
			/// </summary>
			protected override Object GetElementKey(ConfigurationElement 
                element) 
			{
				return ((masterCodeGeneratorElement)element).name;
			}
		}
		#endregion
		
		#region CLASS masterCodeGeneratorElement
		/// <summary>
		/// One masterCodeGenerator item; both attributes are required, and type is later passed to
		/// Type.GetType, so it must be a name that method can resolve.
		/// </summary>
		public class masterCodeGeneratorElement : 
			ConfigurationElement 
		{
			#region PUBLIC PROPERTIES
            /// <summary>
            /// Name of the masterCodeGenerator.
            /// </summary>
			[ConfigurationProperty("name", DefaultValue = "",
												 IsKey = true,
												 IsRequired = true)]
			public string name
			{
				get
				{
                    return (string)this["name"];
				}
				set { this["name"] = value; }
			}
            /// <summary>
            /// Type name of the masterCodeGenerator.
            /// </summary>
			[ConfigurationProperty("type", DefaultValue = "",
												 IsKey = false,
												 IsRequired = true)]
			public string type
			{
				get
				{
                    // The type name is returned exactly as written; nothing is resolved here, and
                    // an unresolvable name is only detected in ReadConfigSettings.
                    return (string)this["type"];
				}
				set { this["type"] = value; }
			}
			#endregion
		}
		#endregion
	}
	#endregion
	
	#region CLASS codeGeneratorTypesSection
	// to help deserialize section 
    // "codeGeneratorTypesSection" of original
    // application config file
    public class codeGeneratorTypesSection : ConfigurationSection 
    {
		/// <summary>
		/// Holds the codeGeneratorType items of the running application's own config, which
		/// CreateConfigFile reads through ConfigurationManager.GetSection.
		/// </summary>
		[ConfigurationProperty("codeGeneratorTypes", 
								IsDefaultCollection = true)]
		public codeGeneratorTypeElementCollection codeGeneratorTypes
		{
			get 
			{
                // CreateConfigFile enumerates this collection to ask the user about each generator
                // in turn.
                return (codeGeneratorTypeElementCollection)this
                    ["codeGeneratorTypes"];
			}
			set { this["codeGeneratorTypes"] = value; }
		}
		
		#region CONSTRUCTOR
		
		public codeGeneratorTypesSection() {}
		
		#endregion
		
		#region CLASS codeGeneratorTypeElementCollection
		// this is a collection of codeGeneratorTypeElement 
		// elements, which are held in the codeGeneratorTypes
		// property of the containing class above
		[ConfigurationCollection(typeof(codeGeneratorTypeElement),
             AddItemName = "codeGeneratorType" )]
		public class codeGeneratorTypeElementCollection :
			ConfigurationElementCollection 
		{
			/// <summary>
			/// Created once for each codeGeneratorType item read from the section.
			/// </summary>
			protected override ConfigurationElement CreateNewElement() 
			{
				return new codeGeneratorTypeElement();
			}

			/// <summary>
			/// Entries are identified by name, which is also the label shown in the console prompt
			/// in CreateConfigFile.
			/// </summary>
			protected override Object GetElementKey(ConfigurationElement 
                element) 
			{
				return ((codeGeneratorTypeElement)element).name;
			}
		}
		#endregion
		
		#region CLASS codeGeneratorTypeElement
		/// <summary>
		/// One codeGeneratorType item: CreateConfigFile uses name for the prompt and type to check
		/// that the type resolves and to write the type attribute. It uses classname both as the
		/// written name attribute and as the tag it looks up in the template.
		/// </summary>
		public class codeGeneratorTypeElement : 
			ConfigurationElement 
		{
			#region PUBLIC PROPERTIES
			[ConfigurationProperty("name", DefaultValue = "",
												 IsKey = true,
												 IsRequired = true)]
			public string name
			{
				get
				{
                    return (string)this["name"];
				}
				set { this["name"] = value; }
			}
			/// <summary>
			/// classname must equal the tag of an element in ConfigTemplate.xml, because
			/// CreateConfigFile finds that generator's settings by this tag.
			/// </summary>
			[ConfigurationProperty("classname", DefaultValue = "",
												 IsKey = false,
												 IsRequired = true)]
			public string classname
			{
				get
				{
                    return (string)this["classname"];
				}
				set { this["classname"] = value; }
			}
			[ConfigurationProperty("type", DefaultValue = "",
												 IsKey = false,
												 IsRequired = true)]
			public string type
			{
				get
				{
                    return (string)this["type"];
				}
				set { this["type"] = value; }
			}
			#endregion
		}
		#endregion
	}
	#endregion
	
    #region CLASS Program
    class Program
    {
        #region VARIABLES
        private static readonly string CLASS_NAME = "Program";
        /// <summary>
        /// Combined with CLASS_NAME this gives log prefixes such as "Program.Main()"; the S
        /// specifier has no effect, since strings take no format specifier.
        /// </summary>
        private static readonly string FUNCTION_NAME_FORMAT =
      "{0:S}.{1:S}()";

        /// <summary>
        /// Set by CreateConfigFile to the path of the file it saves, then read by
        /// ReadConfigSettings and passed to each generator's constructor; it stays null until
        /// CreateConfigFile reaches that point.
        /// </summary>
        private static string m_strConfigFileLocation;
        
        private static Dictionary<string, string>
			m_dictCodeGeneratorTypeNames
			= new Dictionary<string, string>();

        private static IRDPCodeGenerator[] m_CodeGeneratorsArray
            = new IRDPCodeGenerator[0]{};

        /// <summary>
        /// Carries one generator through the run: ReadConfigSettings sets strName and type,
        /// CreateMasterCodeGenerators sets masterCodeGenerator, and a task hands the item to
        /// CallMasterCodeGeneratorFunctions.
        /// </summary>
        internal class MasterCodeGeneratorItem
        {
            public string strName;
            public Type type;
            public IMasterCodeGenerator masterCodeGenerator;
        }

        /// <summary>
        /// Grown one slot at a time by ReadConfigSettings; its length decides how many tasks Main
        /// starts.
        /// </summary>
        private static MasterCodeGeneratorItem[]
            m_masterCodeGeneratorItems
            = new MasterCodeGeneratorItem[0];

        /// <summary>
        /// Main replaces this with an array holding one slot per generator, and
        /// InvokeMasterCodeGenerators fills the slots before Task.WaitAll.
        /// </summary>
        private static Task[] m_tasks = new Task[0];
        #endregion
        
        # region METHODS
        /// <summary>
        /// Derives the log path from the running assembly: a logs folder next to it, a file named
        /// after the assembly without its extension, then a yyyyMMdd.HHmmss stamp and .log. Runs
        /// started within the same second get the same name, and Logger then appends to the
        /// existing file.
        /// </summary>
        private static void ConfigureLogger()
        {
            string currentfilelocation =
                       Path.GetDirectoryName(Assembly.GetExecutingAssembly
                                    ().Location);
            string currentfilename =
                Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly
                    ().Location);
            string timestamp = DateTime.Now.ToString("yyyyMMdd.HHmmss");
            // Logger does not create the logs folder; if it is missing, every write fails inside
            // Logger, which prints the error to the console instead of throwing.
            string logfilename =  currentfilelocation + "\\logs\\" 
                + currentfilename + "." + timestamp
                + ".log";
            Logger.SetLogFileName(in logfilename);
        }
        /// <summary>
        /// Reads the App.config file, finds all available code
        /// generators, asks user for each one whether it should
        /// be used, constructs an output .config file with the
        /// user selection and all the available configurations
        /// in Config template, and names the output .config file 
        /// based on yyyyMMdd.HHmmss. </summary>
        /// <exceptions>
        /// Exceptions of type ConfigurationErrorsException are
        /// from System.Configuration. Exceptions of type
        /// System.Exception are any other type of exception.
		/// </exceptions>
        private static void CreateConfigFile()
        {
            string strCurrentMethod
              = String.Format(FUNCTION_NAME_FORMAT, CLASS_NAME, 
                    nameof(CreateConfigFile));

            // building arrays of code generator names and type names.
            string[] generatorNamesArray = new string[0];
            // Kept parallel with generatorNamesArray: both arrays are resized together, so index i
            // in each describes the same accepted generator.
            string[] generatorTypeNameArray = new string[0]; 

            // to store user input.
            string userInput;

            // read App.config
            try
            {
                // GetSection reads the running application's own config file, not the file this
                // method writes later.
                codeGeneratorTypesSection codeGeneratorTypesSectionObj
                    = (codeGeneratorTypesSection)ConfigurationManager.
                    GetSection("codeGeneratorTypesSection");

                foreach (codeGeneratorTypesSection.codeGeneratorTypeElement 
                         x in codeGeneratorTypesSectionObj.codeGeneratorTypes)
                {
                    // To check if type name is valid.
                    Type CodeGenType = Type.GetType(x.type);
                    // Type.GetType returns null instead of throwing when the name cannot be
                    // resolved, so such entries are logged, skipped and never offered to the user.
                    // A name without an assembly part is looked up only in the calling assembly
                    // and the core library.
                    if (CodeGenType == null)
                    {
                        string strLogOutput = 
                            "CodeGenerator of CodeGeneratorTypeElement "
                                + x.name + " is invalid.\n";                           
                        // Logger writes the text unchanged and adds no line break of its own,
                        // which is why every message here ends with \n.
                        Logger.OutputLog(in strCurrentMethod, 
                                                in strLogOutput);
                    }
                    else
                    {
                        Console.WriteLine(
                        "Generate {0:S} RDP Code?", x.name);
                        // ReadLine returns null once standard input is closed; ToUpper then
                        // throws, and the catch below turns that into a
                        // ConfigurationErrorsException.
                        userInput = Console.ReadLine();
                        
                        // Identify which code generators to be used.
                        if (userInput.ToUpper().Equals("YES"))
                        {
                            // The answer is compared after ToUpper, so "yes" or "Yes" selects the
                            // generator, while "y", an empty line or any other text skips it. Each
                            // accepted entry grows both arrays by one and writes at the old
                            // length, so the first acceptance resizes from 0 to 1 and fills index
                            // 0.
                            int index = generatorNamesArray.Length;
                            Array.Resize(ref generatorNamesArray, index + 1);
                            Array.Resize(ref generatorTypeNameArray, 
                                            index + 1);

                            // classname is stored rather than name, because it becomes both the
                            // template tag that is looked up and the written name attribute.
                            generatorNamesArray[index] = x.classname;
                            generatorTypeNameArray[index] = x.type;                         
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Every failure in this block is wrapped in one ConfigurationErrorsException with
                // the cause as the inner exception. That includes a missing section, where the
                // cast yields null and the foreach throws.
                throw new ConfigurationErrorsException(
                    "An exception occurred while reading section " +
                    "codeGeneratorTypesSection from local App.config.", 
                    e);
            }

            // Load MasterCodeGenerator Config template.
            string directory = Path.GetDirectoryName 
                (Assembly.GetExecutingAssembly().Location);
            XmlDocument xmlDoc;
            
            try
            {
                xmlDoc = new XmlDocument();
                // ConfigTemplate.xml must sit next to the executable; a missing or malformed file
                // is rethrown as a ConfigurationErrorsException.
                xmlDoc.Load(directory + "\\ConfigTemplate.xml");
            }
            catch (Exception e)
            {
                throw new ConfigurationErrorsException(
                    "An exception occurred while attempting" +
                    " to load Config file template.", e);
            }

            try
            {
                // copy code generators to config file template
                XmlNodeList masterCodeGeneratorNode =
                            xmlDoc.GetElementsByTagName("MasterCodeGenerator");
                // Only the first MasterCodeGenerator element, and the first codeGenerators element
                // inside it, are used. If either is absent, Item(0) is null and the next member
                // access throws, which the catch below wraps.
                XmlElement masterCodeGeneratorElement =
                            (XmlElement)masterCodeGeneratorNode.Item(0);
                XmlNodeList codeGeneratorsNode =
                            masterCodeGeneratorElement.
                            GetElementsByTagName("codeGenerators");
                XmlElement codeGeneratorsElement =
                            (XmlElement)codeGeneratorsNode.Item(0);
                for (int index = 0; index < generatorNamesArray.Length; index
                    ++)
                {
                    // Appends one codeGenerator element per accepted generator, in the order they
                    // were accepted; two accepted entries add two children after any the template
                    // already holds.
                    XmlElement child = xmlDoc.CreateElement("codeGenerator");
                    child.SetAttribute("name", generatorNamesArray[index]);
                    child.SetAttribute("type", generatorTypeNameArray[index]);
                    codeGeneratorsElement.AppendChild(child);
                }

                // generate output file name.
                string currentfilename =
                    Path.GetFileNameWithoutExtension(Assembly.
                        GetExecutingAssembly().Location);
                // Uses the same yyyyMMdd.HHmmss format as the log name but is taken at this
                // moment, so the config stamp and the log stamp can differ.
                string timestamp = DateTime.Now.ToString("yyyyMMdd."
                    + "HHmmss");
                // The file goes into a config folder next to the executable, and XmlDocument.Save
                // does not create that folder. Two runs within the same second produce the same
                // path, and the later save replaces the earlier file.
                m_strConfigFileLocation =
                    directory + "\\config\\" + currentfilename + "." +
                    timestamp + ".config";

                // Fill in code generators' settings in Config template.
                for (int index = 0; index < generatorNamesArray.Length; index
                    ++)
                {
                    // Each accepted generator's settings live in the template under an element
                    // whose tag is its classname; the first element with that tag anywhere in the
                    // document is used.
                    string nodeName = generatorNamesArray[index];
                    XmlNodeList codeGeneratorNode =
                        xmlDoc.GetElementsByTagName(nodeName);

                    XmlElement codeGeneratorElement =
				                    (XmlElement)codeGeneratorNode.Item(0);
                    // includeDoxygenComments is required under every selected generator's element,
                    // while the settings after it are optional and are only asked about when Count
                    // shows they exist.
                    XmlNodeList docCommentNode =
                        codeGeneratorElement.
                        GetElementsByTagName("includeDoxygenComments");
                    XmlElement docCmtElement =
                        (XmlElement)docCommentNode.Item(0);
                    Console.WriteLine("{0:S} : Include Doxygen "
                        + "Comments?", nodeName);
                    userInput = Console.ReadLine();
                    // Anything other than a case-insensitive YES, including an empty line, stores
                    // NO.
                    if (userInput.ToUpper().Equals("YES"))
                    {
                        docCmtElement.SetAttribute("value", "YES");
                    }
                    else
                    {
                        docCmtElement.SetAttribute("value", "NO");
                    }

                    // check for CreateHeaderFile.
                    XmlNodeList createHeaderFileNode =
                        codeGeneratorElement.
                        GetElementsByTagName("createHeaderFile");
                    // The header-file question is asked only when the element exists, and the
                    // reply is stored as YES or NO in the same way as the Doxygen setting.
                    if (createHeaderFileNode.Count > 0)
                    {
                        XmlElement createHeaderFileElement =
                            (XmlElement)createHeaderFileNode.Item(0);
                        Console.WriteLine("{0:S} : Include Header File?",
                            nodeName);
                        userInput = Console.ReadLine();
                        if (userInput.ToUpper().Equals("YES"))
                        {
                            createHeaderFileElement.
                                SetAttribute("value", "YES");
                        }
                        else
                        {
                            createHeaderFileElement.
                                SetAttribute("value", "NO");
                        }
                    }

                    // check for PackageName.
                    XmlNodeList packageNode =
                        codeGeneratorElement.
                        GetElementsByTagName("packageName");
                    // Package, class and namespace names are stored exactly as typed, with no
                    // trimming or checks, so an empty line stores an empty value.
                    if (packageNode.Count > 0)
                    {
                        XmlElement packageElement =
                            (XmlElement)packageNode.Item(0);
                        Console.WriteLine("{0:S} : Package Name?", nodeName);
                        userInput = Console.ReadLine();
                        packageElement.
                            SetAttribute("value", userInput);
                    }

                    // check for ClassName
                    XmlNodeList classNode =
                        codeGeneratorElement.
                        GetElementsByTagName("className");
                    // Follows the same pattern as packageName: the question is asked only when the
                    // element exists.
                    if (classNode.Count > 0)
                    {
                        XmlElement classElement =
                            (XmlElement)classNode.Item(0);
                        Console.WriteLine("{0:S} : Class Name?", nodeName);
                        userInput = Console.ReadLine();
                        classElement.
                            SetAttribute("value", userInput);
                    }

                    // check for NamespaceName
                    XmlNodeList namespaceNode =
                        codeGeneratorElement.
                        GetElementsByTagName("namespaceName");
                    if (namespaceNode.Count > 0)
                    {
                        XmlElement namespaceElement =
                            (XmlElement)namespaceNode.Item(0);
                        Console.WriteLine("{0:S} : Namespace Name?", nodeName);
                        userInput = Console.ReadLine();
                        namespaceElement.
                            SetAttribute("value", userInput);
                    }
                }

                // Saving the whole document, including the untouched parts of the template,
                // produces the file that ReadConfigSettings opens next.
                xmlDoc.Save(m_strConfigFileLocation);

                string strLogOutput = 
                    "Successfully created custom Config file : "
                       + m_strConfigFileLocation + "\n"; 
                // The log records the full saved path, which is the file the remaining steps read.
                Logger.OutputLog(in strCurrentMethod, in strLogOutput);  
            }
            catch (Exception e)
            {
                // Any failure while building or saving, such as a missing template element or a
                // missing config folder, reaches Main as a ConfigurationErrorsException with the
                // cause inside.
                throw new ConfigurationErrorsException(
                        "An exception occurred while creating "
                        + "custom Config file.", e);
            }
        }

        /// <summary>
        /// Reads the custom Config file created previously.
        /// Using the types provided in the Config file,
        /// constructs MasterCodeGenerator classes.
        /// </summary>
        /// <exceptions>
        /// Exceptions of type ConfigurationErrorsException are 
        /// from System.Configuration. Exceptions of type
        /// System.Exception are any other type of exception.
		/// </exceptions>
        private static void ReadConfigSettings()
        {

            string strCurrentMethod
              = String.Format(FUNCTION_NAME_FORMAT, CLASS_NAME, 
                  nameof(ReadConfigSettings));

            try
            {
                // Configures the file path for custom Config file.
                ExeConfigurationFileMap configFileMap = new 
                    ExeConfigurationFileMap();
                // The file map points the configuration system at the file just written instead of
                // the executable's own config, so m_strConfigFileLocation must already be set.
                configFileMap.ExeConfigFilename = m_strConfigFileLocation;
                // ConfigurationUserLevel.None opens just this file, with no per-user settings
                // merged in.
                System.Configuration.Configuration config =
                    ConfigurationManager.OpenMappedExeConfiguration(
                        configFileMap, ConfigurationUserLevel.None);
                
                // The cast works only if the file declares masterCodeGeneratorSettings with this
                // section type. If the section is absent, Sections returns null and the foreach
                // throws, which ends up wrapped by the catch below.
                masterCodeGeneratorSettingsSection section =
                    (masterCodeGeneratorSettingsSection)
                    config.Sections["masterCodeGeneratorSettings"];

                // Processes MasterCodeGenerators.
                foreach (masterCodeGeneratorSettingsSection.masterCodeGeneratorElement x
                                                              in section
                                                                 .masterCodeGenerators)
                {
                    // To check if type name is valid.
                    Type masterCodeGenType 
                              = Type.GetType(x.type);
                    // Unresolvable types are logged and skipped, so the item array can end up
                    // shorter than the section or empty, and an empty array means no tasks are
                    // started.
                    if (masterCodeGenType == null)
                    {
                        string strLogOutput = 
                            "MasterCodeGenerator type of "
                            + "MasterCodeGeneratorElement "
                                + x.name + " is invalid.\n";
                                    Logger.OutputLog(in strCurrentMethod, 
                                                in strLogOutput);
                    }
                    else
                    {    
                        // Array.Resize copies into a new array one slot longer, and the new item
                        // goes at the old length; with two items held, the array becomes length 3
                        // and index 2 is set.
                        int idx = m_masterCodeGeneratorItems.Length;
                        Array.Resize(ref m_masterCodeGeneratorItems,
                            idx + 1);
                        m_masterCodeGeneratorItems[idx]
                          = new MasterCodeGeneratorItem();
                        m_masterCodeGeneratorItems[idx].strName
                                                      = x.name;
                        m_masterCodeGeneratorItems[idx].type
                          = masterCodeGenType;
                    }
                }

                // This success message is logged even when every entry was skipped.
                string strLogOutput2 = "MasterCodeGeneratorSettings " +
				   "successfully read from Config file.\n"; 
                Logger.OutputLog(in strCurrentMethod, in strLogOutput2);
            }
            catch (Exception e)
            {
                throw new ConfigurationErrorsException(
                    "An exception occurred while reading " +
                    "Config file.", e);
            }
        }

        /// <summary>
        /// Creates MasterCodeGenerator each with the same CFG.
        /// </summary>
        /// <param name="strCFGFilepath">CFG filepath.</param>
        private static void 
            CreateMasterCodeGenerators(string strCFGFilepath)
        {
            // Only items whose type resolved were added to this array, so each x.type is non-null.
            foreach (var x in m_masterCodeGeneratorItems)
            {
                // Each generator is built through a public constructor that takes the custom
                // config path, the item's name and the CFG path, in that order. A type without
                // such a constructor, or one that does not implement IMasterCodeGenerator, throws
                // here. Items handled before the failure keep their instances, and Main then stops
                // the run.
                x.masterCodeGenerator =
                    (IMasterCodeGenerator)Activator.
                    CreateInstance(x.type, 
                        new Object[] {m_strConfigFileLocation,
                        x.strName,
                        strCFGFilepath});
      
                // Reserve a task slot for processing.
                int idx = m_tasks.Length;
                Array.Resize(
                    ref m_tasks, idx + 1);
            }
        }

        /// <summary>
        /// Initializes the given MasterCodeGenerator, generates
        /// its code and uninitializes it, logging any failure.
        /// </summary>
        /// <exceptions>
        /// Exceptions of type MasterCodeGeneratorException involve any
        /// type of exceptions thrown or broadcasted from MasterCodeGenerator
        /// functions.
        /// Exceptions of type RDPCodeGeneratorException involves any
        /// type of exceptions thrown, or broadcasted from RDPCodeGenerator
        /// functions.
        /// Exceptions of type ParseErrorException, GrammarAmbiguousException,
        /// ParseTableNonexistentEntryException, and LeftRecursionErrorException,
        /// are directly related to syntax analysis of CFG.
        /// Exceptions of type Exception are any other type of exceptions.
		/// </exceptions>
        private static void 
            CallMasterCodeGeneratorFunctions(object obj)
        {
            string strCurrentMethod
              = String.Format(FUNCTION_NAME_FORMAT, CLASS_NAME, 
                  nameof(CallMasterCodeGeneratorFunctions));

		    // A null argument, or any object that is not a MasterCodeGeneratorItem, is logged as
		    // invalid and the method returns without throwing.
		    if (! (obj is MasterCodeGeneratorItem) )
		    {       
                string strLogOutput = "Invalid object.\n"; 
                Logger.OutputLog(in strCurrentMethod, in strLogOutput);
			    return;
		    }
            MasterCodeGeneratorItem masterCodeGeneratorItem =
              (MasterCodeGeneratorItem)obj;

            try
            {
                // Initialize must return true before any code is generated; when it returns false
                // the failure is logged and neither GenerateCode nor Uninitialize is called.
                if (!masterCodeGeneratorItem.masterCodeGenerator.Initialize())
                {
                    string strLogOutput = "MasterCodeGenerator [" +
                       masterCodeGeneratorItem.strName + 
                       "] failed to Initialize.\n";     
                    Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                    return;
                }

                // Uninitialize runs only when GenerateCode returns normally, since an exception
                // jumps straight to a matching catch below.
                masterCodeGeneratorItem.
                     masterCodeGenerator.GenerateCode();
                masterCodeGeneratorItem.
                     masterCodeGenerator.Uninitialize();

                string strLogOutput2 = "MasterCodeGenerator [" +
                   masterCodeGeneratorItem.strName +
                   "] has finished generating RDP code.\n";
                // Logged only after both GenerateCode and Uninitialize have returned.
                Logger.OutputLog(in strCurrentMethod, in strLogOutput2);
            }
            catch (MasterCodeGeneratorException e)
            {
                // Each handler logs the exception, then follows the InnerException chain to its
                // end and logs one line per level; an exception that wraps one that wraps another
                // gives three log lines.
                string strLogOutput = 
                  "MasterCodeGeneratorException occurred during Code " +
                  "Generation for MasterCodeGenerator [" +
                   masterCodeGeneratorItem.strName + "] : "
                   + e.Message + ".\n";     
                Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                
                for (Exception inner = e.InnerException;
                     inner != null; inner = inner.InnerException)
                {
                    string strLogOutput2 = 
                        "Inner Exception : " + inner.Message + ".\n";  
                    Logger.OutputLog(in strCurrentMethod, 
                                                in strLogOutput2);
                }
            }
			catch (RDPCodeGeneratorException e)
            {
                // Handled like the MasterCodeGeneratorException case; only the message prefix
                // differs.
                string strLogOutput = 
                  "RDPCodeGeneratorException occurred during Code " 
                  + "Generation for MasterCodeGenerator [" +
                   masterCodeGeneratorItem.strName + "] : " +
                   e.Message + ".\n";     
                Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                for (Exception inner = e.InnerException;
                     inner != null; inner = inner.InnerException)
                {
                    string strLogOutput2 = 
                        "Inner Exception : " + inner.Message + ".\n";  
                    Logger.OutputLog(in strCurrentMethod, 
                                                in strLogOutput2);
                }
            }           
            catch (ParseErrorException e)
            {
                // CFG syntax errors also go to the console with the line number, so the user sees
                // where the grammar failed without opening the log.
                string strLogOutput = 
                  string.Format( 
                    "ParseErrorException occurred during Code " +
                    "Generation for MasterCodeGenerator [{0:S}]. "
                    + "Parse Error occurred at "
                    + "Line {1:D} of the "
                    + "CFG. Error Description : {2:S}\n", 
                        masterCodeGeneratorItem.strName, 
						e.LineNo, 
						e.ErrorDescription);

                Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                Console.WriteLine(
                    "Parse Error occurred at "
                    + "Line {0:D} of the "
                    + "CFG : {1:S}\n",
                    e.LineNo, e.ErrorDescription);

                for (Exception inner = e.InnerException;
                     inner != null; inner = inner.InnerException)
                {
                    string strLogOutput2 = 
                        "Inner Exception : " + inner.Message + ".\n";  
                    Logger.OutputLog(in strCurrentMethod, 
                                                in strLogOutput2);
                }	
            }
            catch (GrammarAmbiguousException e)
            {
                // Ambiguity is reported to the console with its description, as well as to the
                // log.
                string strLogOutput = 
                  string.Format( 
                    "GrammarAmbiguousException occurred during Code " +
                    "Generation for MasterCodeGenerator [{0:S}] : {1:S}"
                    + ".\n", 
                        masterCodeGeneratorItem.strName, 
						e.ErrorDescription);

                Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                
                Console.WriteLine(
                    "Error : Ambiguity "
                    + "in CFG detected. {0:S}.\n", 
                    e.ErrorDescription);

                for (Exception inner = e.InnerException;
                     inner != null; inner = inner.InnerException)
                {
                    string strLogOutput2 = 
                        "Inner Exception : " + inner.Message + ".\n";  
                    Logger.OutputLog(in strCurrentMethod, 
                                                in strLogOutput2);
                }	
            }
            catch (ParseTableNonexistentEntryException e)
            {
                // The console only gets a generic internal-error message here, while the details
                // go to the log.
                string strLogOutput = 
                  string.Format( 
                    "ParseTableNonexistentEntryException occurred " +
                    "during Code Generation for MasterCodeGenerator [{0:S}] "
                    + ": {1:D}.\n", 
                        masterCodeGeneratorItem.strName, 
						e.ErrorDescription);

                Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                
                Console.WriteLine(
                    "Internal Error occurred.\n");

                for (Exception inner = e.InnerException;
                     inner != null; inner = inner.InnerException)
                {
                    string strLogOutput2 = 
                        "Inner Exception : " + inner.Message + ".\n";  
                    Logger.OutputLog(in strCurrentMethod, 
                                                in strLogOutput2);
                }	
            }
            catch (LeftRecursionErrorException e)
            {
                // LRRoute is logged and shown on the console together with the description.
                string strLogOutput = 
                  string.Format( 
                    "LeftRecursionErrorException occurred during Code " +
                    "Generation for MasterCodeGenerator [{0:S}] : "
                    + "{1:D}. Route : {2:S}.\n", 
                        masterCodeGeneratorItem.strName, 
						e.ErrorDescription,
						e.LRRoute);

                Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                
                Console.WriteLine(
                    "Left Recursion detected in the CFG : {0:S}\n",
					    e.LRRoute);

                for (Exception inner = e.InnerException;
                     inner != null; inner = inner.InnerException)
                {
                    string strLogOutput2 = 
                        "Inner Exception : " + inner.Message + ".\n";  
                    Logger.OutputLog(in strCurrentMethod,
                                                in strLogOutput2);
                }	
            }
            catch (Exception e)
            {
                // Catches every remaining exception type, so a generator failure raised inside the
                // try is logged here instead of faulting the task that Main waits on.
                string strLogOutput = 
                  "Exception occurred during Code " +
                  "Generation for MasterCodeGenerator [" +
                   masterCodeGeneratorItem.strName +
                   "] : " + e.Message + ".\n";       
                Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                
                Console.WriteLine(
                    "Internal Error occurred.\n");

                for (Exception inner = e.InnerException;
                     inner != null; inner = inner.InnerException)
                {
                    string strLogOutput2 = 
                        "Inner Exception : " + inner.Message + ".\n";  
                    Logger.OutputLog(in strCurrentMethod, 
                                                in strLogOutput2);
                }	
            }	
        }
        #endregion

        #region MAIN METHOD
        /// <summary>
        /// The steps run strictly in order and each failing step returns early; ConfigureLogger
        /// runs first, so even the missing-argument case gets logged.
        /// </summary>
        static void Main(string[] args)
        {
            string strCurrentMethod
              = String.Format(FUNCTION_NAME_FORMAT, CLASS_NAME, 
                    nameof(Main));

            ConfigureLogger();

            // CFG not provided.
            if (args.Length == 0)
            {
                // Without a CFG path nothing is asked or written, and this message goes only to
                // the log, not to the console.
                string strLogOutput = 
                  "CFG files not specified. Unable to begin "
                  + "Code Generation.\n";         
	            Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                return;   
            }

            // Step 1 : Dynamically construct new app.config at config dir.
            try
            {
                // CreateConfigFile wraps failures inside its try blocks, so the
                // ConfigurationErrorsException handler is the one that normally runs; the general
                // handler covers anything raised outside those blocks.
                CreateConfigFile();
            }
            catch (ConfigurationErrorsException e)
            {
                string strLogOutput = 
                  "A ConfigurationErrorsException occurred while " +
                  "creating Config file : " + e.Message + ".\n";       
                Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                for (Exception inner = e.InnerException;
                     inner != null; inner = inner.InnerException)
                {
                    string strLogOutput2 = 
                        "Inner Exception : " + inner.Message + ".\n";  
                    Logger.OutputLog(in strCurrentMethod, 
                                                in strLogOutput2);
                }
                // Returning here skips every later step, since ReadConfigSettings needs the saved
                // file.
                return;
            }
            catch (Exception e)
            {
                string strLogOutput = 
                  "An Exception occurred while " +
                  "creating Config file : " + e.Message + ".\n";       
                Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                for (Exception inner = e.InnerException;
                     inner != null; inner = inner.InnerException)
                {
                    string strLogOutput2 = 
                        "Inner Exception : " + inner.Message + ".\n";  
                    Logger.OutputLog(in strCurrentMethod, 
                                                in strLogOutput2);
                }
                return;
            }

            // Step 2 : Reads the custom Config file.
            try
            {
                // Runs only after CreateConfigFile has succeeded, so m_strConfigFileLocation
                // points at the file just saved.
                ReadConfigSettings();   
            }
            catch (ConfigurationErrorsException e)
            {
                string strLogOutput = 
                  "A ConfigurationErrorsException occurred while reading " +
                  "Config file : " + e.Message + ".\n";       
                Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                for (Exception inner = e.InnerException;
                     inner != null; inner = inner.InnerException)
                {
                    string strLogOutput2 = 
                        "Inner Exception : " + inner.Message + ".\n";  
                    Logger.OutputLog(in strCurrentMethod, 
                                                in strLogOutput2);
                }
                return;
            }
            catch (Exception e)
            {
                string strLogOutput = 
                  "An Exception occurred while reading " +
                  "Config file : " + e.Message + ".\n";       
                Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                for (Exception inner = e.InnerException;
                     inner != null; inner = inner.InnerException)
                {
                    string strLogOutput2 = 
                        "Inner Exception : " + inner.Message + ".\n";  
                    Logger.OutputLog(in strCurrentMethod, 
                                                in strLogOutput2);
                }
                return;
            }

            // Logged only after ReadConfigSettings has returned without throwing.
            string strLogOutputRead = "Config settings successfully "
				               + "read.\n";       
            Logger.OutputLog(in strCurrentMethod, in strLogOutputRead);

            // Step 3 : Creates Master Code Generators.
            try
            {
                // Only args[0] is used as the CFG path, every generator gets that same path, and
                // further arguments are not read.
                CreateMasterCodeGenerators(args[0]);
            }
            catch (Exception e)
            {
                string strLogOutput = 
                  "Exception occurred while creating Master Code Generators : "
                    + e.Message + ".\n";       
                Logger.OutputLog(in strCurrentMethod, in strLogOutput);
                for (Exception inner = e.InnerException;
                     inner != null; inner = inner.InnerException)
                {
                    string strLogOutput2 = 
                        "Inner Exception : " + inner.Message + ".\n";  
                    Logger.OutputLog(in strCurrentMethod, 
                                                in strLogOutput2);
                }
                return;
            }

            string strLogOutputCreated = "MasterCodeGenerators "
				               + "successfully created.\n";       
            Logger.OutputLog(in strCurrentMethod, in strLogOutputCreated);

            // Step 4 : Call Master Code Generators.
            m_tasks = new Task[m_masterCodeGeneratorItems.Count()];
            // The task array was sized to the item count just above, so each index pairs one task
            // with one item, and zero items mean no tasks.
            for (int index = 0; index < m_tasks.Length; index++)
            {
                // Task creation goes through a separate method, so that each lambda captures that
                // method's own index parameter rather than the shared loop variable.
                InvokeMasterCodeGenerators(index);
            }
            
            // Blocks until every generator task has ended and returns at once for an empty array;
            // generator failures have already been logged inside the tasks.
            Task.WaitAll(m_tasks);
        }
        #endregion

        #region DELEGATE_OBJECTS
        /// <summary>
        /// Because index is a parameter, each lambda captures its own copy; a for-loop variable
        /// captured directly is one variable shared by all iterations and could already equal
        /// m_tasks.Length when a task reads it.
        /// </summary>
        private static void InvokeMasterCodeGenerators(
                        Int32 index)
        {
            // Task.Run queues the call on the thread pool, so generators run concurrently.
            // Logger's lock keeps whole log entries from interleaving, though their console output
            // may mix.
            m_tasks[index] = Task.Run(() => 
               // Pass MasterCodeGeneratorItem as parameter.
               // Delegate object, namely
               // CallMasterCodeGeneratorFunctions
               // calls corresponding MasterCodeGenerator's 
               // functions.
               CallMasterCodeGeneratorFunctions(
                   m_masterCodeGeneratorItems[index])
            );
        }
        #endregion
    }
    #endregion
}
