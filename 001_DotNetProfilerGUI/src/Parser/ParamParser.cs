/*
 * Splits the argument string into parameters one at a time, keeping a cursor, an in-quote flag and
 * a StringBuilder between calls. Each GetNextParam skips spaces, reads a token up to an unquoted
 * space, and removes quotes that wrap the whole token. It then classifies the token as a
 * /RESULTROUTE option, a bare path, or END at the end of input. The same Param object is returned
 * on every call with its fields overwritten, so the caller must use it before asking for the next
 * one.
 */
using System;
using System.Text;

using DotNetProfilerGUI.Properties;

namespace DotNetProfilerGUI.Parser {
    class ParamParser {
        public ParamParser(string stringToParse) {
            _paramString = stringToParse.ToCharArray();
            _i = 0;
            _isInQuota = false;
            _strBuild = new StringBuilder();
            _curParam = new Param();
        }

        public Param GetNextParam() {
            MissSeparators();
            ParseParam();
            return _curParam;
        }

        private void MissSeparators() {
            while (_i < _paramString.Length && IsSeparator(_paramString[_i])) {
                _i++;
            }
        }

        /// <summary>
        /// Quote characters stay in the token, and spaces between quotes do not end it. A closing
        /// quote ends the token at once, so "C:\a b\x.dll" is read whole with its quotes, while an
        /// unclosed quote runs to the end of input.
        /// </summary>
        private string GetNextToken() {
            string retStr = null;
            while (_i < _paramString.Length) {
                if (!_isInQuota) {
                    if (IsSpecial(_paramString[_i])) {
                        break;
                    } else {
                        if (IsQuota(_paramString[_i])) {
                            _strBuild.Append(_paramString[_i]);
                            _isInQuota = true;
                        } else {
                            _strBuild.Append(_paramString[_i]);
                        }
                    }
                } else {
                    if (IsQuota(_paramString[_i])) {
                        _strBuild.Append(_paramString[_i]);
                        _isInQuota = false;
                        _i++;
                        break;
                    } else {
                        _strBuild.Append(_paramString[_i]);
                    }
                }
                _i++;
            }

            retStr = _strBuild.ToString();
            // Clears the shared builder for the next token.
            _strBuild.Remove(0, _strBuild.Length);
            return retStr;
        }

        private void NextSymbol() {
            if (_i < _paramString.Length) _i++;
        }

        private void ParseParam() {
            // assume it is the begin of new param
            string param = GetNextToken();
            
            // After MissSeparators any character left is not a space, so an empty token happens
            // only at the end of input.
            if (param.Length != 0) {
                // quotes are stripped only when they enclose the whole param
                if (param.StartsWith(QUOTA_STRING) && param.EndsWith(QUOTA_STRING)) {
                    param = param.Substring(1, param.Length - 2);
                }
                FillParam(param);
            } else {
                _curParam.paramString = null;
                _curParam.paramArg = null;
                _curParam.paramType = Param.EParamType.END;
            }
        }

        private void FillParam(string fullString) {
            string param = GetParamValue(fullString);
            string paramArg = null;

            Param.EParamType type = Param.EParamType.END;

            // The name is uppercased so /resultroute also matches. A token with no '/' gives an
            // empty name and is stored whole as NOT_PARAM, and any other name starting with '/'
            // throws.
            param = param.ToUpper();
            if (param == RESULT_ROUTE) {
                type = Param.EParamType.RESULT_ROUTE;
                paramArg = GetParamArg(fullString);
            } else if (!param.StartsWith("/")) {
                type = Param.EParamType.NOT_PARAM;
                param = fullString;
            } else {
                throw new Exception(string.Format(Resources.IDS_ER_PARSER_PARAM_FORMAT,param));
            }

            _curParam.paramString = param;
            _curParam.paramArg = paramArg;
            _curParam.paramType = type;
        }

        private bool IsQuota(char symbol) {
            if (symbol == QUOTA_SYMBOL) return true;
            return false;
        }

        private bool IsSeparator(char symbol) {
            if (symbol == SEPARATE_SYBMOL) return true;
            return false;
        }

        private bool IsEqual(char symbol) {
            if (symbol == EQUAL_SYMBOL) return true;
            return false;
        }

        private bool IsSpecial(char symbol) {
            return IsSeparator(symbol);
        }

        private string GetParamArg(string paramName) {
            return GetParamArg(paramName, true);
        }
        /// <summary>
        /// Takes the text after the first '=' and skips spaces after it. In /RESULTROUTE=C:\r.xml
        /// the '=' sits at index 12 of 21 characters, so C:\r.xml is returned. A missing '=', or
        /// nothing after it, throws when bMustHaveArg is true and returns null otherwise.
        /// </summary>
        private string GetParamArg(string fullString, bool bMustHaveArg) {
            string retStr = null;
            int index = 0;
            for (index = 0; index < fullString.Length; index++) {
                if (IsEqual(fullString[index])) break;
            }
            // if that '=' is not the last symbol in string
            if (index < fullString.Length - 1) {
                index++;
                // missing separators
                for (; index < fullString.Length; index++) {
                    if (!IsSeparator(fullString[index])) break;
                }
                retStr = fullString.Substring(index);
            } else if (bMustHaveArg) {
                // throw exception that - missed '=' or a value after it
                throw new Exception(string.Format(Resources.IDS_ER_PARSER_VALUE_MISSED,GetParamValue(fullString)));
            }

            return retStr;
        }

        /// <summary>
        /// Returns the text from the first '/' up to the next '=', space or end of string. With no
        /// '/', start equals the length and the result is empty.
        /// </summary>
        private string GetParamValue(string fullString) {
            int end = 0;
            int start = 0;
            for (start = 0; start < fullString.Length; start++) {
                if (fullString[start] == PARAM_START_SYMBOL) break;
            }
            for (end = start; end < fullString.Length; end++) {
                if (IsEqual(fullString[end]) || IsSeparator(fullString[end])) break;
            }
            return fullString.Substring(start, end - start);
        }

        private bool _isInQuota;
        private char[] _paramString;
        private int _i;
        private StringBuilder _strBuild;
        private Param _curParam;

        private const string RESULT_ROUTE = "/RESULTROUTE";
        private const string QUOTA_STRING = "\"";
        private const char QUOTA_SYMBOL = '"';
        private const char SEPARATE_SYBMOL = ' ';
        private const char EQUAL_SYMBOL = '=';
        private const char PARAM_START_SYMBOL = '/';
    }
}
