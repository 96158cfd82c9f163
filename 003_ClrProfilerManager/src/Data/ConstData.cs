using ClrProfilerManager.Kernel;

namespace ClrProfilerManager.Data {
	//Available methods flags online
	[System.Flags]
	public enum EMethodFlags {
		/// <summary>
		/// Flag bits may be combined; each method state uses its own bit.
		/// </summary>
		PROTECTABLE = 0x01,
		PROFILED = 0x02,
		PROFILER_SELECTED = 0x04,
		USER_SELECTED = 0x08
	}

	//Available profiler modes those are indicate process of the collecting statistics for profiled application
	[System.Flags]
	public enum EProfilerMode {
		MEMORY = 0x01,
		FIRST_CALL = 0x02,
		FULL_CALL = 0x04,
		FUNCTION_TIME = 0x08,
		/// <summary>
		/// Sum of all four mode bits.
		/// </summary>
		FULL_MODE = 0x0F
	}

	//Internal file read modes
	internal enum EReadMode {
		FILL, CREATE
	}

	//Snapshot Units available
	internal enum ESnapShotUnitType {
		/// <summary>
		/// Unit tags number one to six and are not bit flags.
		/// </summary>
		PROJECT_DATA = 0x01,
		ASSEMBLY_DATA = 0x02,
		MODULE_DATA = 0x03,
		METHOD_DATA = 0x04,
		TYPE_DATA = 0x05,
		METHOD_GRAPH = 0x06
	}

	//Type flags
	internal enum ETypeFlags {
		PROTECTABLE = 0x01,
		PROFILED = 0x02
	}

	public enum EApplicationType {
		DESKTOP_APP,
		WEB_APP,
		WIN_SERVICE
	}
}



namespace ClrProfilerManager.Data {
 

 


	public interface IAssemblyData : ISelectable {
		string FullName { get; }
		string FileRoute { get; }
		string FileName { get; }
		MethodData[] AllMethods { get; }
		TypeData[] AllTypes { get; }

		int GetProtectedMethodPercent();
		int GetProfiledMethodPercent();
	}


	public interface IMethodData : ISelectable {
		TypeData OwnerType { get; }

		string Signature { get; }
		string ShortSignature { get; }

		string Name { get; }

		string FullName { get; }

		string ShortFullName { get; }

		bool IsProfiled { get; }

		bool IsProfilerSelected { get; }
	}

	/// <summary>
	/// Type object structure.
	/// Includes:
	/// - type reference;
	/// - type name;
	/// - method and subtype collections.
	/// </summary>
	public interface ITypeData : ISelectable {
		AssemblyData OwnerAssembly { get; }
		TypeData OwnerType { get; }

		string FullName { get; }
		string Name { get; }
		string Namespace { get; }
		string ShortName { get; }

		MethodData[] Methods { get; }
	}
}
