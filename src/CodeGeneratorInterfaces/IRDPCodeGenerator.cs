using System.Collections.Generic;

namespace CodeGeneratorInterfaces
{
    #region INTERFACE IRDPCodeGenerator
    /// <summary>
    /// Writes a recursive descent parser in one target language. A
    /// master code generator creates it by its type name and drives
    /// it.
    /// </summary>
    public interface IRDPCodeGenerator
    {
        /// <summary>
        /// Takes the values of the generator's settings element, keyed
        /// by the tag of each child.
        /// </summary>
        void Initialize(Dictionary<string, string> dictSettings);

        /// <summary>
        /// Writes the parser of the analysed grammar into its output
        /// folder.
        /// </summary>
        void GenerateCode(RDPGrammar objGrammar);

        /// <summary>
        /// Drops the settings.
        /// </summary>
        void Uninitialize();
    }
    #endregion
}
