/*
 * Wraps one type definition from a module and builds its tree of method and nested-type wrappers.
 * LoadMetadata reads the metadata token and asks the project's root context whether the type
 * passes the Evaluating check. It then creates and loads a MethodData per method and, recursively,
 * a TypeData per nested type. Profiling results arrive later through StatData, which also marks
 * the type as profiled. Selection is pushed down to this type's own methods.
 */
using ProjectModel.BL;
using ProjectModel.EL;
using ProjectModel.TypeSystem;
using System.Collections.Generic;

namespace ClrProfilerManager.Data {
	public class TypeData : ITypeData, Kernel.ISelectable {
		private ModuleData _ownerModule;
		private TypeData _ownerType;
		private ETypeFlags _typeFlags;
		private ITypeDef _type;
		private int _mid;
		private string _typeName;
		private STypeData _typeStatData;
		private List<TypeData> _nestedTypes;
		private List<MethodData> _typeMethods;

		#region Private Methods

		internal TypeData(ModuleData ownerModule, ITypeDef type)
			:this(ownerModule, null, type) {
		}

		/// <summary>
		/// Only stores references and empty lists; the method and nested-type lists stay empty
		/// until LoadMetadata runs.
		/// </summary>
		internal TypeData(ModuleData ownerModule, TypeData ownerType, ITypeDef type) {
			_ownerModule = ownerModule;
			_ownerType = ownerType;
			_type = type;
			_typeName = _type.Name;
			_typeStatData = null;
			_nestedTypes = new List<TypeData>();
			_typeMethods = new List<MethodData>();
		}

		/// <summary>
		/// Appends to the lists without clearing them, so calling it twice on one instance
		/// duplicates every method and nested type.
		/// </summary>
		internal void LoadMetadata() {
			_typeName = _type.Name;
			_mid = (int)_type.MetadataToken;

			if (CheckType()) {
				_typeFlags |= ETypeFlags.PROTECTABLE;
			}

			//// Second stage: creating method and type metadatas.

			IMethodDef[] methods = _type.AllMethods;

			MethodData methodData = null;

			foreach (IMethodDef method in methods) {
				methodData = new MethodData(this, method);
				methodData.LoadMetadata();
				_typeMethods.Add(methodData);
			}

			ITypeDef[] nestedTypes = _type.AllNestedTypes;

			TypeData nestedTypeData = null;

			foreach (ITypeDef nestedType in nestedTypes) {
				nestedTypeData = new TypeData(_ownerModule, this, nestedType);
				nestedTypeData.LoadMetadata();
				_nestedTypes.Add(nestedTypeData);
			}
		}

		/// <summary>
		/// Defaults to true, so when the root element has no context every type counts as
		/// protectable.
		/// </summary>
		internal bool CheckType() {
			bool checkFlag = true;

			IProtectionProjectApi projectContext = OwnerAssembly.OwnerSession.Project;
			IContext bAContext = projectContext.RootElement.Context;

			if (bAContext != null) {
				checkFlag = bAContext.Check(_type, EObjectStatus.Evaluating);
			}

			return checkFlag;
		}

		#endregion



		#region Internal Properties

		internal int Mid {
			get {
				return _mid;
			}
		}

		internal ITypeDef UnderlyingObject {
			get {
				return _type;
			}
		}

		internal STypeData StatData {
			get {
				return _typeStatData;
			}
			// The PROFILED flag is set on every assignment and not cleared here; IsProfiled reads
			// the stat data itself instead of the flag.
			set {
				_typeStatData = value;
				_typeFlags |= ETypeFlags.PROFILED;
			}
		}

		internal ModuleData OwnerModule {
			get {
				return _ownerModule;
			}
		}

		internal List<TypeData> NestedTypes {
			get {
				return _nestedTypes;
			}
		}

		internal List<MethodData> TypeMethods {
			get {
				return _typeMethods;
			}
		}

		internal bool IsProfiled {
			get {
				return !(_typeStatData == null);
			}
		}

		internal bool IsProtectable {
			get {
				return !((_typeFlags & ETypeFlags.PROTECTABLE) == 0);
			}
		}

		/// <summary>
		/// Builds the filtered Methods array on each call; the result is true when at least one
		/// method is protectable.
		/// </summary>
		internal bool HasProtectableMethods {
			get {
				bool result = true;

				if (Methods.Length == 0) {
					result = false;
				}

				return result;
			}
		}

		#endregion



		#region ITypeData Members


		public AssemblyData OwnerAssembly {
			get { return _ownerModule.OwnerAssembly; }
		}

		public TypeData OwnerType {
			get { return _ownerType; }
		}

		public string FullName {
			get { return _type.FullName; }
		}

		public string Name {
			get { return _type.Name; }
		}

		public string Namespace {
			get { return _type.Name; }
		}

		public string ShortName {
			get { return _type.ShortName; }
		}


		/// <summary>
		/// Nested types are not visited, so their methods keep their previous selection state.
		/// </summary>
		public void Select() {
			foreach (MethodData method in _typeMethods) {
				method.Select();
			}
		}

		public void Unselect() {
			foreach (MethodData method in _typeMethods) {
				method.Unselect();
			}
		}

		/// <summary>
		/// Returns a new array per call holding only methods whose IsProtectable is true, while the
		/// internal list keeps all of them.
		/// </summary>
		public MethodData[] Methods {
			get {
				List<MethodData> result = new List<MethodData>();

				foreach (MethodData method in _typeMethods) {
					if (method.IsProtectable) {
						result.Add(method);
					}
				}

				return result.ToArray();
			}
		}

		#endregion
	}
}
