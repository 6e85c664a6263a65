#region USINGS
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using CodeGeneratorInterfaces;

#endregion

namespace MasterCodeGenerators
{
    #region CLASS MasterCodeGenerator
    /// <summary>
    /// Creates the RDP code generators that its element of the config
    /// file names, checks the CFG and hands them the analysed grammar.
    /// </summary>
    public class MasterCodeGenerator : IMasterCodeGenerator
    {
        #region VARIABLES
        private readonly string m_strConfigFilePath;

        /// <summary>
        /// The tag of this generator's element in the config file.
        /// </summary>
        private readonly string m_strName;

        private readonly string m_strCFGFilePath;

        private List<IRDPCodeGenerator> m_codeGenerators
            = new List<IRDPCodeGenerator>();
        #endregion

        #region CONSTRUCTOR
        public MasterCodeGenerator(string strConfigFilePath,
            string strName, string strCFGFilePath)
        {
            m_strConfigFilePath = strConfigFilePath;
            m_strName = strName;
            m_strCFGFilePath = strCFGFilePath;
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Creates each code generator listed under codeGenerators and
        /// hands it the values of the settings element tagged with its
        /// name. Returns false when none is listed.
        /// </summary>
        /// <exceptions>
        /// MasterCodeGeneratorException, with the cause inside, when the
        /// config file cannot be read, an element is missing, or a type
        /// does not resolve to an IRDPCodeGenerator.
        /// </exceptions>
        public bool Initialize()
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(m_strConfigFilePath);
                XmlElement masterElement =
                    GetElement(xmlDoc.DocumentElement, m_strName);
                foreach (XmlElement x in
                    masterElement.GetElementsByTagName("codeGenerator"))
                {
                    IRDPCodeGenerator objCodeGenerator =
                        (IRDPCodeGenerator)Activator.CreateInstance(
                            Type.GetType(x.GetAttribute("type"), true));

                    Dictionary<string, string> dictSettings =
                        new Dictionary<string, string>();
                    foreach (XmlNode setting in GetElement(masterElement,
                        x.GetAttribute("name")).ChildNodes)
                    {
                        if (setting is XmlElement settingElement)
                        {
                            dictSettings[settingElement.Name] =
                                settingElement.GetAttribute("value");
                        }
                    }
                    objCodeGenerator.Initialize(dictSettings);
                    m_codeGenerators.Add(objCodeGenerator);
                }
            }
            catch (Exception e) when (!(e is MasterCodeGeneratorException))
            {
                throw new MasterCodeGeneratorException(
                    "Unable to create the code generators from Config "
                    + "file " + m_strConfigFilePath, e);
            }
            return m_codeGenerators.Count > 0;
        }

        /// <summary>
        /// Reads and analyses the CFG, then has each code generator
        /// write its parser into the CFG file's folder.
        /// </summary>
        public void GenerateCode()
        {
            RDPGrammar objGrammar =
                new ContextFreeGrammar(m_strCFGFilePath).Analyse();
            objGrammar.strOutputFolder = Path.GetDirectoryName(
                Path.GetFullPath(m_strCFGFilePath));
            foreach (IRDPCodeGenerator x in m_codeGenerators)
            {
                x.GenerateCode(objGrammar);
            }
        }

        public void Uninitialize()
        {
            foreach (IRDPCodeGenerator x in m_codeGenerators)
            {
                x.Uninitialize();
            }
            m_codeGenerators.Clear();
        }

        /// <summary>
        /// The first element below parent with the given tag.
        /// </summary>
        private static XmlElement GetElement(XmlElement parent,
            string strTag)
        {
            XmlElement element =
                (XmlElement)parent.GetElementsByTagName(strTag).Item(0);
            if (element == null)
            {
                throw new MasterCodeGeneratorException("Element <"
                    + strTag + "> is missing in the Config file");
            }
            return element;
        }
        #endregion
    }
    #endregion
}
