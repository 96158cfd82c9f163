using System.Collections.Generic;
using System;
using System.Resources;
using System.Windows.Forms;
using ExclusionUtility.Properties;

namespace ExclusionUtility
{
    /// <summary>
    /// Reads the command line one token per Parse call. Tokens are split on ' ' only, except inside
    /// double quotes.
    /// </summary>
    class CmdArgumentsParser
    {
        private bool m_bQuotesRead;
        private char[] m_arrayChars;
        private int m_uiCharIterator;
        private System.Text.StringBuilder m_stringBuilder;
        private ParamData m_paramData;

        public CmdArgumentsParser(String stringToParse)
        {
            m_arrayChars = stringToParse.ToCharArray();
            m_uiCharIterator = 0;
            m_bQuotesRead = false;
            m_stringBuilder = new System.Text.StringBuilder();
            m_paramData = new ParamData();
        }

        /// <summary>
        /// The read position is kept between calls, so each call returns the next token, and END
        /// once input runs out. The same ParamData instance is overwritten on every call, so
        /// callers must copy its fields first.
        /// </summary>
        public ParamData Parse()
        {
            skipSpacesSequence();
            extractNextParam();
            return m_paramData;
        }

        private void skipSpacesSequence()
        {
            while (m_uiCharIterator < m_arrayChars.Length
                && isSpaceChar(m_arrayChars[m_uiCharIterator]))
            {
                m_uiCharIterator++;
            }
        }

        /// <summary>
        /// Reads up to the next unquoted space, keeping the quote characters. A closing quote ends
        /// the token at once, so "a b"c gives "a b" and c becomes the next token. An unclosed quote
        /// reads to the end of input. The builder is cleared so it can be reused.
        /// </summary>
        private string extractScreenedString()
        {
            string result = null;
            while (m_uiCharIterator < m_arrayChars.Length)
            {
                if (!m_bQuotesRead)
                {
                    if (isSpaceChar(m_arrayChars[m_uiCharIterator]))
                        break;
                    else if (isQuote(m_arrayChars[m_uiCharIterator]))
                    {
                        m_stringBuilder.Append(m_arrayChars[m_uiCharIterator]);
                        m_bQuotesRead = true;
                    }
                    else
                    {
                        m_stringBuilder.Append(m_arrayChars[m_uiCharIterator]);
                    }
                }
                else
                {
                    if (isQuote(m_arrayChars[m_uiCharIterator]))
                    {
                        m_stringBuilder.Append(m_arrayChars[m_uiCharIterator]);
                        m_bQuotesRead = false;
                        m_uiCharIterator++;
                        break;
                    }
                    else
                    {
                        m_stringBuilder.Append(m_arrayChars[m_uiCharIterator]);
                    }
                }
                m_uiCharIterator++;
            }
            result = m_stringBuilder.ToString();
            m_stringBuilder.Remove(0, m_stringBuilder.Length);
            return result;
        }

        private void next()
        {
            if (m_uiCharIterator < m_arrayChars.Length)
                m_uiCharIterator++;
        }

        private void extractNextParam()
        {
            string str = extractScreenedString();
            // Leading spaces are skipped first, so an empty token happens only at end of input.
            if (!(str.Length == 0))
            {
                // DeleteBrackets is applied only when the token both starts and ends with a quote.
                if (str.StartsWith("\"") &&
                    str.EndsWith("\""))
                {
                    str = StringUtils.DeleteBrackets(str);
                }
                addParam(str);
            }
            else
            {
                m_paramData.param = null;
                m_paramData.paramArgument = null;
                m_paramData.paramType = EParamType.END;
            }
        }

        private void addParam(string stringParam)
        {
            String paramName = extractParamName(stringParam);
            String paramArgument = null;
            EParamType paramType = EParamType.END;
            // Matching ignores case, so /prtin and /PRTIN are the same. The name stops at '=' or a
            // space, so "/PRTIN=x" matches /PRTIN and "=x" is dropped.
            paramName = paramName.ToUpper();
            switch(paramName)
            {
                case "/PRTIN":
                    paramType = EParamType.PRT_IN;
                    break;
                case "/PRTEX":
                    paramType = EParamType.PRT_EX;
                    break;
                case "/OBFEX":
                    paramType = EParamType.OBF_EX;
                    break;
                case "/CODE_OBF_EXC":
                    paramType = EParamType.CODE_OBF_EXC;
                    break;
                case "/CODE_OBF_INC":
                    paramType = EParamType.CODE_OBF_INC;
                    break;
                case "/RESULTROUTE":
                    paramType = EParamType.RESULT_ROUTE;
                    // Only /RESULTROUTE takes an argument, and it is required.
                    paramArgument = extractParamArgument(stringParam);
                    break;
                default:
                    // Unknown switches are rejected. Other text is kept as NOT_PARAM in its
                    // original case.
                    if (paramName.StartsWith("/"))
                        throw new ParserExceptionInvalidParam(paramName);

                    paramType = EParamType.NOT_PARAM;
                    paramName = stringParam;
                    break;
            }

            m_paramData.param = paramName;
            m_paramData.paramArgument = paramArgument;
            m_paramData.paramType = paramType;
        }

        private bool isQuote(char c)
        {
            if (c == '"')
                return true;
            return false;
        }

        private bool isSpaceChar(char c)
        {
            if (c == ' ')
                return true;
            return false;
        }

        private bool isEqualSignChar(char c)
        {
            if (c == '=')
                return true;
            return false;
        }

        private bool isSeparationChar(char c)
        {
            return isSpaceChar(c);
        }

        private String extractParamArgument(String str)
        {
            return extractParamArgument(str, true);
        }

        /// <summary>
        /// Returns the text after the first '=', with leading spaces removed, so "/RESULTROUTE=
        /// C:\out" gives "C:\out". It returns an empty string when only spaces follow '='. With no
        /// '=', or '=' as the last character, it returns null, or throws when fRequired is set.
        /// </summary>
        private String extractParamArgument(String str, bool fRequired)
        {
            String param = null;
            int index = 0;
            int beginIndex = 0;
            //searching the '='
            for (index = beginIndex ; index < str.Length ; index++)
            {
                if (isEqualSignChar(str[index]))
                    break;
            }
            beginIndex = index;
            //there are something after param name
            if (beginIndex < str.Length - 1)
            {
                beginIndex = ++index;
                //skipping spaces in the beginning of string
                for (index = beginIndex; index < str.Length; index++)
                {
                    if (!isSpaceChar(str[index]))
                        break;
                }
                beginIndex = index;
                param = str.Substring(beginIndex);
            }
            else if (fRequired)
            {
                throw new ParameterParserException("Param '" + extractParamName(str) + "' must have argument.");
            }
            return param;
        }

        /// <summary>
        /// Returns the text from the first '/' up to '=' or a space, so "/RESULTROUTE=x" gives
        /// "/RESULTROUTE". It returns an empty string when there is no '/'.
        /// </summary>
        private String extractParamName(String str)
        {
            int index = 0;
            int beginIndex = 0;
            //searching the '/'
            for (index = beginIndex ; index < str.Length ; index++)
            {
                if (str[index] == '/')
                    break;
            }
            beginIndex = index;
            //searching the end of name
            for (index = beginIndex ; index < str.Length ; index++)
            {
                if (isEqualSignChar(str[index])
                    || isSpaceChar(str[index]))
                    break;
            }
            int endIndex = index;
            return str.Substring(beginIndex, endIndex - beginIndex);
        }
    }
}
