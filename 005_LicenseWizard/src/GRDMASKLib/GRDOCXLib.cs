/*
 * Declares COM interfaces for building and inspecting a mask. ITorlavikMaskEngine2 creates a blank
 * mask or one from a byte dump, inserts and reads fields, and exports dumps. Fields come back as
 * ITorlavikMemDump pointers, which a caller may cast to ITorlavikMemNumber, ITorlavikMemString or
 * ITorlavikMemAlgorithm to set typed content; each cast performs a QueryInterface and throws
 * InvalidCastException if the object lacks that interface. Byte data crosses the boundary as a
 * SAFEARRAY of VT_UI1, seen in .NET as System.Array. TypeIdentifier makes each interface
 * type-equivalent to any other .NET declaration with the same GUID.
 */
namespace GRDMASKLib {
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("77E4AA5A-3767-4056-B858-76A6F8C2C5E1")]
    public interface ITorlavikMaskEngine2 : ITorlavikMaskEngine {
        
        /// <summary>
        /// The four position, type, size and parameter values are plain 32-bit ints passed by
        /// value; the result comes back through an out interface pointer wrapped in a runtime
        /// callable wrapper.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        void InsertFieldAt([System.Runtime.InteropServices.InAttribute()] int lPosition, [System.Runtime.InteropServices.InAttribute()] int lType, [System.Runtime.InteropServices.InAttribute()] int lDataSize, [System.Runtime.InteropServices.InAttribute()] int lParam, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] out ITorlavikMemDump ppITorlavikMemDump);
        
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        void GetField([System.Runtime.InteropServices.InAttribute()] int lPosition, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] out ITorlavikMemDump ppITorlavikMemDump);
        
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        int GetCount();
        
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        int GetFreeMemSize();
        
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        void CreateBlankMask([System.Runtime.InteropServices.InAttribute()] int lDongleModel, [System.Runtime.InteropServices.InAttribute()] int lGlobalFlags);
        
        /// <summary>
        /// Returns an int and also fills plParam through out, so the caller needs no initial value,
        /// unlike ITorlavikMemAlgorithm.GetOption, whose ref parameter must be assigned first.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        int GetMaskOption([System.Runtime.InteropServices.InAttribute()] int lOption, out int plParam);
        
        /// <summary>
        /// The dump arrives as a System.Array of bytes; copying it with Array.Copy into a byte[]
        /// avoids depending on the array's lower bound.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(30)]
        void GetMaskDump([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_UI1)] out System.Array lppMaskDump);
        
        /// <summary>
        /// Takes bytes in the same VT_UI1 SAFEARRAY form that GetMaskDump returns.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        void CreateFromMaskDump([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_UI1)] System.Array lpMaskDump);

        [System.Runtime.InteropServices.DispIdAttribute(32)]
        void GetRecommendedLocks(out int plWriteLock, out int plReadLock);
        
        [System.Runtime.InteropServices.DispIdAttribute(39)]
        void GetDongleDump([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_UI1)] out System.Array lppDongleDump);
        
        /// <summary>
        /// The getter and setter share DispId 56, as one COM property requires; WriteLock below
        /// likewise shares 57.
        /// </summary>
        int ReadLock {
            [System.Runtime.InteropServices.DispIdAttribute(56)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(56)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        int WriteLock {
            [System.Runtime.InteropServices.DispIdAttribute(57)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(57)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(63)]
        void SetSPParameter([System.Runtime.InteropServices.InAttribute()] int lParamType, [System.Runtime.InteropServices.InAttribute()] int lParameter);
    }

    /// <summary>
    /// IUnknown-based, so vtable order counts: the methods below must keep their declared order and
    /// follow the ITorlavikMemDump methods.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.Guid("470CEE3B-3973-4612-B584-D2B03E742CA0")]
    public interface ITorlavikMemAlgorithm : ITorlavikMemDump {
        void SetName([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string newVal);
        void SetKeyOrData([System.Runtime.InteropServices.In()] int lStartAddress, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_UI1)] System.Array psaKeyOrData);
        void GetKeyOrData([System.Runtime.InteropServices.In()] int lStartAddress, [System.Runtime.InteropServices.In()] int lLength, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_UI1)] out System.Array ppsaKeyOrData);
        void SetKeyOrDataSize([System.Runtime.InteropServices.In()] int lKeyOrDataSize);
        void SetOption([System.Runtime.InteropServices.In()] int lOption, [System.Runtime.InteropServices.In()] int lParam, [System.Runtime.InteropServices.In()] int bEnable);
        /// <summary>
        /// plParam is ref with In and Out, so its current value is sent and the server's value is
        /// copied back; C# requires assigning it before the call.
        /// </summary>
        int GetOption([System.Runtime.InteropServices.In()] int lOption, [System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.Out()] ref int plParam);
        void SetQuestionSize([System.Runtime.InteropServices.In()] int lQuestionSize);
        void GenerateNewPasswords(int bOnlyRandom);
    }

    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.Guid("D0840412-B26E-4CCB-945D-727D5D1C8AFD")]
    public interface ITorlavikMemDump {
        /// <summary>
        /// Through a variable typed as this interface, GetType() binds to this COM method returning
        /// int; through an object reference it resolves to Object.GetType instead.
        /// </summary>
        int GetType();
        /// <summary>
        /// GetData and SetData exchange the contents as a VT_UI1 SAFEARRAY, the same form the
        /// engine uses for dumps.
        /// </summary>
        void GetData([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_UI1)] out System.Array ppData);
        void SetData([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.SafeArray, SafeArraySubType=System.Runtime.InteropServices.VarEnum.VT_UI1)] System.Array pData);
        int GetTechNum();
    }

    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    [System.Runtime.InteropServices.Guid("FEC308F3-0FB8-4D68-BA6A-8E77C4FA514B")]
    public interface ITorlavikMemNumber : ITorlavikMemDump {
        /// <summary>
        /// Takes two 32-bit ints; if they are the high and low halves of one 64-bit number,
        /// 0x0000000100000002 is passed as (1, 2), using unchecked casts for halves above
        /// int.MaxValue.
        /// </summary>
        void SetNumber([System.Runtime.InteropServices.In()] int lHighLONG, [System.Runtime.InteropServices.In()] int lLowLONG);
    }

    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.Guid("97184C91-7738-40DB-ACE8-A33C8738D077")]
    [System.Runtime.InteropServices.TypeIdentifier()]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface ITorlavikMemString : ITorlavikMemDump {
        /// <summary>
        /// The managed string is marshaled to a BSTR for the server.
        /// </summary>
        void SetString([System.Runtime.InteropServices.In()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pbstr);
    }
}
