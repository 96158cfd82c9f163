#region

using System;

#endregion

namespace ClrProfilerManager.Data
{
    /// <summary>
    /// Thrown when a token is not in a module's type map.
    /// </summary>
    internal class TypeNotFoundException : Exception
    {
        #region Class members

        private int _mdToken;

        #endregion

        internal TypeNotFoundException(int mdToken)
        {
            _mdToken = mdToken;
        }
    }
}
