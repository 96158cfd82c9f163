namespace ExclusionUtility
{
    /// <summary>
    /// One token read by CmdArgumentsParser.Parse: its type, its name (or the text itself for
    /// NOT_PARAM) and the argument after '='.
    /// </summary>
    class ParamData
    {
        public string param;
        public string paramArgument;
        public EParamType paramType;
    }
}
