using System;

namespace CodeGeneratorInterfaces
{
    #region CLASS MasterCodeGeneratorException
    /// <summary>
    /// A master code generator failed outside the analysis of the CFG.
    /// </summary>
    public class MasterCodeGeneratorException : Exception
    {
        public MasterCodeGeneratorException(string strMessage,
            Exception innerException = null)
            : base(strMessage, innerException) {}
    }
    #endregion

    #region CLASS RDPCodeGeneratorException
    /// <summary>
    /// An RDP code generator failed to write its parser.
    /// </summary>
    public class RDPCodeGeneratorException : Exception
    {
        public RDPCodeGeneratorException(string strMessage,
            Exception innerException = null)
            : base(strMessage, innerException) {}
    }
    #endregion

    #region CLASS ParseErrorException
    /// <summary>
    /// A line of the CFG breaks its format.
    /// </summary>
    public class ParseErrorException : Exception
    {
        public int LineNo { get; }
        public string ErrorDescription { get; }

        public ParseErrorException(int iLineNo,
            string strErrorDescription, Exception innerException = null)
            : base("Parse error at line " + iLineNo + " of the CFG : "
                + strErrorDescription, innerException)
        {
            LineNo = iLineNo;
            ErrorDescription = strErrorDescription;
        }
    }
    #endregion

    #region CLASS GrammarAmbiguousException
    /// <summary>
    /// Two alternatives of a nonterminal are chosen by one lookahead,
    /// so the CFG is not LL(1).
    /// </summary>
    public class GrammarAmbiguousException : Exception
    {
        public string ErrorDescription { get; }

        public GrammarAmbiguousException(string strErrorDescription,
            Exception innerException = null)
            : base(strErrorDescription, innerException)
        {
            ErrorDescription = strErrorDescription;
        }
    }
    #endregion

    #region CLASS ParseTableNonexistentEntryException
    /// <summary>
    /// The parse table was asked for an entry that it does not hold.
    /// </summary>
    public class ParseTableNonexistentEntryException : Exception
    {
        public string ErrorDescription { get; }

        public ParseTableNonexistentEntryException(
            string strErrorDescription, Exception innerException = null)
            : base(strErrorDescription, innerException)
        {
            ErrorDescription = strErrorDescription;
        }
    }
    #endregion

    #region CLASS LeftRecursionErrorException
    /// <summary>
    /// A nonterminal derives a form that starts with itself.
    /// </summary>
    public class LeftRecursionErrorException : Exception
    {
        public string ErrorDescription { get; }

        /// <summary>
        /// The chain of nonterminals, such as "Expr -> Term -> Expr".
        /// </summary>
        public string LRRoute { get; }

        public LeftRecursionErrorException(string strErrorDescription,
            string strLRRoute, Exception innerException = null)
            : base(strErrorDescription + " Route : " + strLRRoute,
                innerException)
        {
            ErrorDescription = strErrorDescription;
            LRRoute = strLRRoute;
        }
    }
    #endregion
}
