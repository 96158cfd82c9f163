#region

using System;

#endregion

namespace ClrProfilerManager.Data
{
    /// <summary>
    /// Thrown when a token is not in a module's method map.
    /// </summary>
    internal class MethodNotFoundException : Exception
    {
        #region Class members

        internal int _mdToken;

        #endregion

        internal MethodNotFoundException(int mdToken)
        {
            _mdToken = mdToken;
        }
    }
}
