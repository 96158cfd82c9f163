#region

using ClrProfilerManager.Kernel;
using Mono.Cecil;
using ProjectModel;
using ProjectModel.BL;
using ProjectModel.TypeSystem;

#endregion

/// <summary>
/// Tree object implementation
/// </summary>
namespace ClrProfilerManager.Data
{
    /// <summary>
    /// Managed application method data class.
    /// </summary>
    public class MethodData : IMethodData, ISelectable, System.IComparable<MethodData>
    {
        #region Class members

        private TypeData _ownerType;

        // Can be null
        private IMethodDef _method;

        private string _methodName;
        private int _mid;
        private string _methodFullName;
        private string _methodSign;
        private int _weight;
        private int _moduleId;
        private SMethodData _statData;
        private EMethodFlags _methodFlags;

        #endregion

        #region Constuctors

        internal MethodData(TypeData ownerType, IMethodDef method)
        {
            _ownerType = ownerType;
            _method = method;
            _moduleId = ownerType.OwnerModule.OwnerAssembly.Index;
            _methodName = null;
            _statData = null;
        }

        #endregion

        #region IComparable methods

        /// <summary>
        /// Orders by weight only, so methods sort by the last weight a slice list gave them.
        /// </summary>
        public int CompareTo(MethodData other)
        {
            return _weight.CompareTo(other._weight);
        }

        #endregion

        #region IMethodData methods

        /// <summary>
        /// Marks the method in the protection project context and sets the profiler-selected flag.
        /// </summary>
        public void Select()
        {
            // Needs a non-null project context, unlike CheckMethod which tolerates a null one.
            IProtectionProjectApi prAPI = _ownerType.OwnerAssembly.OwnerSession.Project;
            IContext ctx = prAPI.RootElement.Context;

            ctx.Select(_method, EObjectStatus.EXCLUDED);

            // Change flags
            _methodFlags |= EMethodFlags.PROFILER_SELECTED;
        }

        public void Unselect()
        {
            IProtectionProjectApi prAPI = _ownerType.OwnerAssembly.OwnerSession.Project;
            IContext ctx = prAPI.RootElement.Context;

            ctx.UnSelect(_method, EObjectStatus.EXCLUDED);

            // Clear flag
            _methodFlags &= ~EMethodFlags.PROFILER_SELECTED;
        }

        #endregion

        public bool IsProfiled
        {
            get
            {
                return _statData != null;
            }
        }

        public bool IsProfilerSelected
        {
            get
            {
                return (_methodFlags & EMethodFlags.PROFILER_SELECTED) != 0;
            }
        }

        public string Name
        {
            get
            {
                return _methodName;
            }
        }

        /// <summary>
        /// Built from values cached by LoadMetadata; before that the name part is null.
        /// </summary>
        public string FullName
        {
            get
            {
                return _methodName + " " + _methodSign;
            }
        }

        /// <summary>
        /// Reads the signature from the underlying method each time, so it throws when that method
        /// is null.
        /// </summary>
        public string ShortFullName
        {
            get
            {
                return _methodName + " " + _method.Signature;
            }
        }

        public string ShortSignature
        {
            get
            {
                return _method.Signature;
            }
        }

        public string Signature
        {
            get
            {
                return _methodSign;
            }
        }

        public EMethodFlags MethodFlags
        {
            get
            {
                return _methodFlags;
            }
        }

        public TypeData OwnerType
        {
            get
            {
                return _ownerType;
            }
        }

        internal void LoadMetadata()
        {
            _methodName = _method.Name;
            _methodSign = _method.Signature;
            // The metadata token is the key used in the module's type and method maps.
            _mid = (int) _method.MetadataToken;
            _methodFullName = _method.ToString();

            if (CheckMethod())
            {
                _methodFlags |= EMethodFlags.PROTECTABLE;
            }
        }

        /// <summary>
        /// With no project context every method counts as passing.
        /// </summary>
        public bool CheckMethod()
        {
            bool checkResult = true;
            IProtectionProjectApi prAPI = _ownerType.OwnerAssembly.OwnerSession.Project;
            IContext prCtx = prAPI.RootElement.Context;

            if (prCtx != null)
            {
                checkResult = prCtx.Check(_method, EObjectStatus.IN_ASSEMBLY);
            }

            return checkResult;
        }

        internal SMethodData StatData
        {
            get
            {
                return _statData;
            }
            // Any assignment, even null, sets the profiled flag, while IsProfiled checks for
            // non-null.
            set
            {
                _statData = value;

                // Indicate that this method was profiled
                _methodFlags |= EMethodFlags.PROFILED;
            }
        }

        internal IMethodDef UnderlyingObject
        {
            get
            {
                return _method;
            }
        }

        internal int Mid
        {
            get
            {
                return _mid;
            }
        }

        internal int Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                _weight = value;
            }
        }

        internal int ModuleID
        {
            get
            {
                return _moduleId;
            }
        }

        internal bool IsProtectable
        {
            get
            {
                return (_methodFlags & EMethodFlags.PROTECTABLE) != 0;
            }
        }
    }
}
