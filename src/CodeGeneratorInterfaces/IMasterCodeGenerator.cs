namespace CodeGeneratorInterfaces
{
    #region INTERFACE IMasterCodeGenerator
    /// <summary>
    /// Reads a CFG, checks it and drives the RDP code generators that
    /// its config element names. An implementation has a public
    /// constructor taking the config file path, its own element name
    /// and the CFG file path.
    /// </summary>
    public interface IMasterCodeGenerator
    {
        /// <summary>
        /// Creates the code generators; false when there is none.
        /// </summary>
        bool Initialize();

        /// <summary>
        /// Reads and analyses the CFG and has every code generator
        /// write its parser.
        /// </summary>
        void GenerateCode();

        /// <summary>
        /// Ends every code generator.
        /// </summary>
        void Uninitialize();
    }
    #endregion
}
