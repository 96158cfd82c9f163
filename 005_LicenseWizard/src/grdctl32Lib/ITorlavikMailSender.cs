/*
 * Declares a dual COM interface for mail: AddAttachment takes a file name and an attachment name,
 * SendMail takes a subject, body text and an int mode, and ReInitialize takes no arguments.
 * Because the interface is dual, calls may go through the vtable or through IDispatch by the
 * DispIds shown.
 */
namespace grdctl32Lib {
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsDual)]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("A14E2608-01D1-4148-90E9-EA56B79CED6C")]
    public interface ITorlavikMailSender {
        
        /// <summary>
        /// Both strings are marshaled as BSTR; DispIds 5, 6 and 7 must match the COM server's type
        /// library.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        void AddAttachment([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrFileName, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrAttachmentName);
        
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void SendMail([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrSubject, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrText, int lEditOrSendNow);

        [System.Runtime.InteropServices.DispIdAttribute(7)]
        void ReInitialize();
    }
}
