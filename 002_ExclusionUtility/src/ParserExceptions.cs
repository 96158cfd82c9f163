using System;

namespace ExclusionUtility
{
    /// <summary>
    /// A command line that cannot be read. GetMessage gives the text shown after the resource
    /// message.
    /// </summary>
    class ParameterParserException : Exception
    {
        public ParameterParserException(string message)
            : base(message)
        {
        }

        public string GetMessage()
        {
            return Message;
        }
    }

    /// <summary>
    /// A switch that the parser does not know; the message is the switch.
    /// </summary>
    class ParserExceptionInvalidParam : ParameterParserException
    {
        public ParserExceptionInvalidParam(string paramName)
            : base(paramName)
        {
        }
    }

    /// <summary>
    /// A required parameter that the command line lacks; the message is its name.
    /// </summary>
    class ParserExceptionParamMissing : ParameterParserException
    {
        public ParserExceptionParamMissing(string paramName)
            : base(paramName)
        {
        }
    }
}
