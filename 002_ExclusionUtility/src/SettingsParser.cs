namespace ExclusionUtility
{
    /// <summary>
    /// Turns the whole command line, program path first, into Settings.
    /// </summary>
    class SettingsParser
    {
        private string m_stringCommand;
        private Settings m_settings;

        public SettingsParser(string stringCommand)
        {
            m_stringCommand = stringCommand;
        }

        /// <summary>
        /// Throws ParserExceptionInvalidParam for an unknown switch and
        /// ParserExceptionParamMissing when the mode, /RESULTROUTE or the file to open is
        /// missing. The last mode switch given wins.
        /// </summary>
        public void Parse()
        {
            Settings settings = new Settings();
            CmdArgumentsParser parser = new CmdArgumentsParser(skipProgramPath(m_stringCommand));
            for (ParamData paramData = parser.Parse(); paramData.paramType != EParamType.END;
                paramData = parser.Parse())
            {
                switch (paramData.paramType)
                {
                    case EParamType.PRT_IN:
                        settings.ModeType = EModeType.Protector_Inclusion;
                        break;
                    case EParamType.PRT_EX:
                        settings.ModeType = EModeType.Protector_Exclusion;
                        break;
                    case EParamType.OBF_EX:
                        settings.ModeType = EModeType.Obfuscator;
                        break;
                    case EParamType.CODE_OBF_EXC:
                        settings.ModeType = EModeType.CodeObfuscator_Exclusion;
                        break;
                    case EParamType.CODE_OBF_INC:
                        settings.ModeType = EModeType.CodeObfuscator_Inclusion;
                        break;
                    case EParamType.RESULT_ROUTE:
                        string route = paramData.paramArgument;
                        if (route.StartsWith("\"") && route.EndsWith("\""))
                            route = StringUtils.DeleteBrackets(route);
                        settings.ResultRoute = route;
                        break;
                    default:
                        settings.Files.Add(paramData.param);
                        break;
                }
            }
            if (settings.ModeType == EModeType.NotSelected)
                throw new ParserExceptionParamMissing("/PRTIN | /PRTEX | /OBFEX | /CODE_OBF_EXC | /CODE_OBF_INC");
            if (string.IsNullOrEmpty(settings.ResultRoute))
                throw new ParserExceptionParamMissing("/RESULTROUTE");
            if (settings.Files.Count == 0)
                throw new ParserExceptionParamMissing("<assembly or project file>");
            m_settings = settings;
        }

        public Settings GetSettings()
        {
            return m_settings;
        }

        /// <summary>
        /// The program's own path comes first, quoted or up to the first space. It is cut off
        /// here because on Mono it holds '/', which the argument parser reads as a switch.
        /// </summary>
        private static string skipProgramPath(string stringCommand)
        {
            string str = stringCommand.TrimStart(' ');
            int end = str.StartsWith("\"") ? str.IndexOf('"', 1) : str.IndexOf(' ');
            return end < 0 ? string.Empty : str.Substring(end + 1);
        }
    }
}
