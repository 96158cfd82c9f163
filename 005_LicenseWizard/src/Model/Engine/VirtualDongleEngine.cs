/*
 * Wraps two native libraries, one for virtual dongle containers and one for the activation agent,
 * and turns every nonzero status into an exception carrying a resource message. The public methods
 * can create a template from a dongle dump plus license text, check a serial number, delete a
 * dongle, activate, and read license fields back by id. Activation always runs three private steps
 * in order: build a request, send it through the agent, then hand the response to the native
 * activate call, which yields the dongle id. Each native buffer is allocated with AllocHGlobal,
 * copied to or from a managed byte array, and freed on both the success and failure paths.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

using LicenseWizard.Properties;
using LicenseWizard.Model;
using LicenseWizard.Model.Option;


namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// внутренний класс обертка для дллки GrdVDAPI.dll
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1300:ElementMustBeginWithUpperCaseLetter", Justification = "Reviewed.")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "Reviewed.")]
    internal class VirtualDongleEngine
    {
        /// <summary>
        /// Sequential ANSI layout that the native calls receive by reference: two 64-bit times,
        /// seven fixed 256-byte text fields, then two 32-bit values. With these member sizes
        /// Marshal.SizeOf gives 8 + 8 + 7 × 256 + 4 + 4 = 1816 bytes, which is passed as the info
        /// size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct GrdVD_LicenseInfo
        {
        public UInt64 OrderTime;
        public UInt64 ActivationTime;

       [MarshalAs(UnmanagedType.ByValArray, SizeConst = cGVDSpecialFieldLength)]
        public Byte[] UserCompanyName;

       [MarshalAs(UnmanagedType.ByValArray, SizeConst = cGVDSpecialFieldLength)]
        public Byte[] UserName;

       [MarshalAs(UnmanagedType.ByValArray, SizeConst = cGVDSpecialFieldLength)]
       public Byte[] UserProgramName;

       [MarshalAs(UnmanagedType.ByValArray, SizeConst = cGVDSpecialFieldLength)]
       public Byte[] EndUserCompanyName;

       [MarshalAs(UnmanagedType.ByValArray, SizeConst = cGVDSpecialFieldLength)]
        public Byte[] EndUserName;

       [MarshalAs(UnmanagedType.ByValArray, SizeConst = cGVDSpecialFieldLength)]
        public Byte[] ActivationServiceURL;

       [MarshalAs(UnmanagedType.ByValArray, SizeConst = cGVDSpecialFieldLength)]
        public Byte[] UserEMailAddress;

        public UInt32 MaxActivationTry;

        public UInt32 LevelProtection;

            /// <summary>
            /// Returns a zeroed record whose seven byte arrays already have the full field length,
            /// so GetBytes can write into them and unwritten bytes stay zero.
            /// </summary>
            public static GrdVD_LicenseInfo DefaultLicenseInfo
            {
                get
                {
                    return new GrdVD_LicenseInfo()
                                          {
                                              OrderTime = (UInt64)0,
                                              ActivationTime = (UInt64)0,
                                              UserCompanyName = new Byte[cGVDSpecialFieldLength],
                                              UserName = new Byte[cGVDSpecialFieldLength],
                                              UserProgramName = new Byte[cGVDSpecialFieldLength],
                                              EndUserCompanyName = new Byte[cGVDSpecialFieldLength],
                                              EndUserName = new Byte[cGVDSpecialFieldLength],
                                              ActivationServiceURL = new Byte[cGVDSpecialFieldLength],
                                              UserEMailAddress = new Byte[cGVDSpecialFieldLength],
                                              MaxActivationTry = (UInt32)0,
                                              LevelProtection = (UInt32)0
                                          };
                }
            }
        };

        private const string cVirtualDongleDllName = "GrdVDAPI.dll";
        private const string cActivationAgentDllName = "ActivationAgent.dll";

        /// <summary>
        /// Passed as the serial-number size to every native call that takes a serial, whatever the
        /// actual string length.
        /// </summary>
        public const UInt32 cSerialNumberSize = 70;
        /// <summary>
        /// Capacity of the unmanaged request and response buffers; the native call replaces it with
        /// the number of bytes it actually wrote.
        /// </summary>
        public const int cDefaultRequestSize = 200000;

        /// <summary>
        /// Length of each fixed text field in the license record, used both in the marshaling
        /// attributes and for truncating input.
        /// </summary>
        private const int cGVDSpecialFieldLength = 256;
        /// <summary>
        /// Code page 1251, used to turn the license text fields into bytes and back.
        /// </summary>
        private const int cWin1251Encoding = 1251;
        private const int cUTF16Encoding = 1200;

        /// <summary>
        /// Максимальное количество параметров для кода защиты - 16
        /// </summary>
        public const int GRDVD_MAX_NUMBER_OF_PARAMETERS = 0x010;

        /// <summary>
        /// Sends the request container to the activation URL, optionally through a proxy. It writes
        /// the response into pActivatedContainer and its length into activatedContainerSize, and
        /// returns a status compared against AA_STATUS.
        /// </summary>
        [DllImport(cActivationAgentDllName, CharSet = CharSet.Ansi)]
        private static extern UInt32 GrdVDAgent_Activate(
                                    String url,
                                    String proxyAddress,
                                    String proxyLogin,
                                    String proxyPassword,
                                    UInt32 containerSize,
                                    IntPtr pContainer,
                                    ref UInt32 activatedContainerSize,
                                    IntPtr pActivatedContainer,
                                    ref UInt32 lastInternalError);

#pragma warning disable 618
        /// <summary>
        /// Writes a new template container at path from the dump in mem_buff, the binding settings
        /// and the license record; a GrdVD_STATUS code is returned.
        /// </summary>
        [DllImport(cVirtualDongleDllName, CharSet = CharSet.Ansi)]
#pragma warning restore 618
        private static extern Int32 GrdVD_CreateTemplate(
          String path
        , String vendor_path
            , UInt32 flags
        , UInt32 mem_size
        , IntPtr mem_buff
        , UInt32 hardware_bind_mask
        , Byte max_hardware_change_number
        , UInt32 info_size
        , ref GrdVD_LicenseInfo info_buff
        , UInt16 write_protectS3
        , UInt16 read_protectS3
        , Byte algo_count
        , Byte lms_addr);

#pragma warning disable 618
        /// <summary>
        /// Validates the container at path; it returns GRDVD_OK when the container is accepted.
        /// </summary>
        [DllImport(cVirtualDongleDllName, CharSet = CharSet.Ansi)]
#pragma warning restore 618
        private static extern Int32 GrdVD_CheckContainer(String path);

#pragma warning disable 618
        [DllImport(cVirtualDongleDllName, CharSet = CharSet.Ansi)]
#pragma warning restore 618
        private static extern Int32 GrdVD_CheckSerialNumber(
                      UInt32 sn_size
                    , String sn_buff);

#pragma warning disable 618
        [DllImport(cVirtualDongleDllName, CharSet = CharSet.Ansi)]
#pragma warning restore 618
        private static extern Int32 GrdVD_DeleteDongle(UInt32 id);

#pragma warning disable 618
        /// <summary>
        /// Consumes the activation response and returns the new dongle's id through the out
        /// parameter.
        /// </summary>
        [DllImport(cVirtualDongleDllName, CharSet = CharSet.Ansi)]
#pragma warning restore 618
        private static extern Int32 GrdVD_Activate(
                      UInt32 response_size
                    , IntPtr response_buff
                    , out UInt32 id);

#pragma warning disable 618
/// <summary>
/// Builds the activation request for the template and serial; request_size goes in as the buffer
/// capacity and comes back as the bytes written.
/// </summary>
[DllImport(cVirtualDongleDllName, CharSet = CharSet.Ansi)]
#pragma warning restore 618
        private static extern Int32 GrdVD_MakeCustomer2Vendor(
                                String path
                                , UInt32 sn_size
                                , String sn_buff
                                , ref UInt32 request_size
                                , IntPtr request_buff
                                , IntPtr reserved);

#pragma warning disable 618
/// <summary>
/// Fills the serial buffer, program number, public code, license record and first activation time
/// for the container at path.
/// </summary>
[DllImport(cVirtualDongleDllName, CharSet = CharSet.Ansi)]
#pragma warning restore 618
        private static extern Int32 GrdVD_EndUserGetInfo(
                                String path
                                , UInt32 sn_size
                                , StringBuilder sn_buff
                                , ref UInt32 prog_num
                                , ref UInt32 public_code
                                , UInt32 info_size
                                , ref GrdVD_LicenseInfo info_buff
                                , ref UInt64 firstActivationTime);

        /// <summary>
        /// Capacity of the StringBuilder that receives a container path, also passed as route_size
        /// so the native side knows the limit.
        /// </summary>
        private const int cRouteBufferSize = 5000; 
#pragma warning disable 618
[DllImport(cVirtualDongleDllName, CharSet = CharSet.Ansi)]
#pragma warning restore 618
        private static extern Int32 GrdVD_GetFileNameByID(
                               UInt32 id
                               , UInt32 route_size
                               , StringBuilder route_buff);

        /// <summary>
        /// Создание шаблона Virtual Dongle
        /// </summary>
        public static void CreateTemplate(string templateRoute, System.Array dongleDump, UInt32 hardwareBindMask, byte maxHardwareChangeNumber, 
            UInt32 flags, string userCompanyName, string userName, string userProgramName, string endUserCompanyName, string endUserName, string activationServiceURL, string userEMailAddress, uint writeLock, uint readLock, uint algoNum, uint lmsAddr)
        {
            // The vendor path handed to the native call is the Route of FileBinCompulsory built
            // from the resource-named file.
            string vendorRoute = (new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_NVCODES_DAT)).Route;

            Int32 iRes = Int32.MaxValue;

            // dongleDump must actually be a byte[]; otherwise the as-cast yields null and
            // Marshal.Copy throws before the native call.
            Int32 memSize = dongleDump.Length;
            IntPtr ptr = Marshal.AllocHGlobal(memSize);
            Marshal.Copy(dongleDump as byte[], 0, ptr, memSize);

            GrdVD_LicenseInfo licInfo = GrdVD_LicenseInfo.DefaultLicenseInfo;

            Encoding winApiEncoding = Encoding.GetEncoding(cWin1251Encoding);

            // Each string must be non-null because its Length is read, and it is cut to at most
            // 256 characters: a 300-character company name keeps only its first 256. Code page
            // 1251 is single-byte, so 256 characters fill the 256-byte field.
            winApiEncoding.GetBytes(userCompanyName, 0
                , userCompanyName.Length < cGVDSpecialFieldLength ? userCompanyName.Length : cGVDSpecialFieldLength
                , licInfo.UserCompanyName, 0);
            winApiEncoding.GetBytes(userName, 0
                , userName.Length < cGVDSpecialFieldLength ? userName.Length : cGVDSpecialFieldLength
                , licInfo.UserName, 0);
            winApiEncoding.GetBytes(userProgramName, 0
                , userProgramName.Length < cGVDSpecialFieldLength ? userProgramName.Length : cGVDSpecialFieldLength
                , licInfo.UserProgramName, 0);
            winApiEncoding.GetBytes(endUserCompanyName, 0
                , endUserCompanyName.Length < cGVDSpecialFieldLength ? endUserCompanyName.Length : cGVDSpecialFieldLength
                , licInfo.EndUserCompanyName, 0);
            winApiEncoding.GetBytes(endUserName, 0
                , endUserName.Length < cGVDSpecialFieldLength ? endUserName.Length : cGVDSpecialFieldLength
                , licInfo.EndUserName, 0);
            winApiEncoding.GetBytes(activationServiceURL, 0
                , activationServiceURL.Length < cGVDSpecialFieldLength ? activationServiceURL.Length : cGVDSpecialFieldLength
                , licInfo.ActivationServiceURL, 0);
            winApiEncoding.GetBytes(userEMailAddress, 0
                , userEMailAddress.Length < cGVDSpecialFieldLength ? userEMailAddress.Length : cGVDSpecialFieldLength
                , licInfo.UserEMailAddress, 0);

            // Passes the marshaled record size, 1816 bytes, so the native side can check it
            // against the layout it expects.
            Int32 licInfoSize = Marshal.SizeOf(licInfo);

            // The uint arguments are narrowed by plain casts, so in an unchecked context only the
            // low bits survive: algoNum 300 reaches the native side as 44, and writeLock 70000 as
            // 4464.
            iRes = GrdVD_CreateTemplate(templateRoute, vendorRoute, flags, (UInt32)memSize, ptr, hardwareBindMask, maxHardwareChangeNumber, (UInt32)licInfoSize, ref licInfo, (UInt16)writeLock, (UInt16)readLock, (Byte)algoNum, (Byte)lmsAddr);
            // Frees the dump buffer before the status check, so it is released on both the success
            // and failure paths.
            Marshal.FreeHGlobal(ptr);
            if (iRes != (Int32)GrdVD_STATUS.GRDVD_OK)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_VD_TEMPLATE_CREATION);
            }

            // A template that was created is validated again, and either failure raises the same
            // template-creation message.
            iRes = GrdVD_CheckContainer(templateRoute);
            if (iRes != (Int32)GrdVD_STATUS.GRDVD_OK)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_VD_TEMPLATE_CREATION);
            }
        }

        public static void CheckSerialNumber(string serialWithSeparators)
        {
            // A serial the native check rejects becomes an exception; a valid serial returns
            // normally.
            Int32 iRes = GrdVD_CheckSerialNumber(cSerialNumberSize, serialWithSeparators);
            if (iRes != (Int32)GrdVD_STATUS.GRDVD_OK)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_VD_SERIAL_NUMBER_INVALID);
            }
        }

        /// <summary>
        /// Удаление дампа Virtual Dongle
        /// </summary>
        /// <param name="id"></param>
        public static void DeleteSPDongle(UInt32 id)
        {
            // Any status other than GRDVD_OK, for example for an unknown id, becomes a deletion
            // exception.
            Int32 iRes = GrdVD_DeleteDongle(id);
            if (iRes != (Int32)GrdVD_STATUS.GRDVD_OK)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_VD_DONGLE_DELETION);
            }
        }

        /// <summary>
        /// Активация SP Dongle
        /// </summary>
        public static UInt32 Activate(string templateRoute, string serialNumber, string url, string proxyAddress, string proxyLogin, string proxyPassword)
        {
            // Each step feeds the next and any step's exception propagates unchanged, so no later
            // step runs once one fails.
            System.Array request = MakeCustomerToVendor(templateRoute, serialNumber);
            System.Array responseContainer = AgentActivate(url, proxyAddress, proxyLogin, proxyPassword, request);
            return FinalizeActivation(responseContainer);
        }

        /// <summary>
        /// Формирование запроса Customer-to-Vendor
        /// </summary>
        private static System.Array MakeCustomerToVendor(string templateRoute, string serialNumber)
        {
            // requestSize is in/out: it starts at 200000 and the call overwrites it with the real
            // request length.
            UInt32 requestSize = cDefaultRequestSize;
            IntPtr request = Marshal.AllocHGlobal(cDefaultRequestSize);

            Int32 iRes = GrdVD_MakeCustomer2Vendor(templateRoute, cSerialNumberSize, serialNumber, ref requestSize, request, IntPtr.Zero);
            if (iRes != (Int32)GrdVD_STATUS.GRDVD_OK)
            {
                // The buffer is freed before throwing because nothing else holds the pointer.
                Marshal.FreeHGlobal(request);
                throw new Exception(Resources.IDS_ER_ENGINE_VD_ACTIVATION_REQUEST_CREATING);
            }

            // The managed copy is sized to the returned length: if the native side reports 1234
            // bytes, only those 1234 of the 200000 are copied.
            System.Array result = new byte[requestSize];
            Marshal.Copy(request, result as byte[], 0, (int)requestSize);

            Marshal.FreeHGlobal(request);

            return result;
        }

        /// <summary>
        /// Передача запроса на сервер и ,если необходимо, получение из сети ответа
        /// </summary>
        /// <param name="url">Ссылка на сервер активации</param>
        /// <param name="proxyAddress">Адрес прокси сервера</param>
        /// <param name="proxyLogin">Логин для авторизации на прокси сервере</param>
        /// <param name="proxyPassword">Пароль для авторизации на прокси сервере</param>
        /// <param name="container">Массив байтов для запроса</param>
        /// <returns>Возвращает массив байтов с ответом</returns>
        private static System.Array AgentActivate(string url, string proxyAddress, string proxyLogin, string proxyPassword, System.Array container)
        {
            // The request bytes are copied into unmanaged memory, and a separate 200000-byte
            // buffer is reserved for the response.
            int containerSize = container.Length;
            IntPtr customerToVendor = Marshal.AllocHGlobal(containerSize);
            Marshal.Copy(container as byte[], 0, customerToVendor, containerSize);

            UInt32 activatedContainerSize = cDefaultRequestSize;
            IntPtr vendorToCustomer = Marshal.AllocHGlobal(cDefaultRequestSize);

            UInt32 lastInternalError = 0;

            //и запрос передается aa_activate:
            UInt32 error = GrdVDAgent_Activate
                (url, proxyAddress, proxyLogin, proxyPassword, (uint)containerSize, customerToVendor, ref activatedContainerSize, vendorToCustomer, ref lastInternalError);

            // Если запрос обработан ошибкой, то мы освобождаем память
            if (error != (Int32)AA_STATUS.AA_NO_ERROR)
            {
                // Both buffers are freed before any exception in the switch below is thrown.
                Marshal.FreeHGlobal(customerToVendor);
                Marshal.FreeHGlobal(vendorToCustomer);
                // Known agent codes get their own messages; any other code is formatted into the
                // generic message so its number is still shown.
                switch (error)
                {
                    case (Int32)AA_STATUS.AA_ERR_DEVELOPER_INFO:
                        {
                            throw new Exception(Resources.IDS_ER_ENGINE_VD_ACTIVATION_AGENT_2);
                        }

                    case (Int32)AA_STATUS.AA_ERR_CIPHER_DATA_SIGN:
                        {
                            throw new Exception(Resources.IDS_ER_ENGINE_VD_ACTIVATION_AGENT_6);
                        }

                    case (Int32)AA_STATUS.AA_ERR_PROXY_1:
                        {
                            throw new Exception(Resources.IDS_ER_ENGINE_VD_ACTIVATION_AGENT_112);
                        }
                    case (Int32)AA_STATUS.AA_ERR_PROXY_2:
                        {
                            throw new Exception(Resources.IDS_ER_ENGINE_VD_ACTIVATION_AGENT_120);
                        }
                    case (Int32)AA_STATUS.AA_ERR_PROXY_3:
                        {
                            throw new Exception(Resources.IDS_ER_ENGINE_VD_ACTIVATION_AGENT_122);
                        }
                    case (Int32)AA_STATUS.AA_ERR_NETWORK:
                        {
                            throw new Exception(Resources.IDS_ER_ENGINE_VD_ACTIVATION_AGENT_201);
                        }
                    default:
                        {
                            throw new Exception(String.Format(Resources.IDS_ER_ENGINE_VD_ACTIVATION_AGENT, error));
                        }
                }
            }

            // Only the response length the agent reported is copied back, then both buffers are
            // released.
            System.Array activationData = new byte[activatedContainerSize];
            Marshal.Copy(vendorToCustomer, activationData as byte[], 0, (int)activatedContainerSize);

            Marshal.FreeHGlobal(customerToVendor);
            Marshal.FreeHGlobal(vendorToCustomer);

            return activationData;
        }

        

        /// <summary>
        /// Завершение активации SP Dongle
        /// </summary>
        /// <param name="activatedContainer"></param>
        private static System.UInt32 FinalizeActivation(System.Array activatedContainer)
        {
            // The response is copied into unmanaged memory and freed right after the call, before
            // the status check, so no failure path keeps it.
            Int32 containerSize = activatedContainer.Length;
            IntPtr container = Marshal.AllocHGlobal(containerSize);
            Marshal.Copy(activatedContainer as byte[], 0, container, containerSize);

            UInt32 id;
            Int32 iRes = GrdVD_Activate((UInt32)containerSize, container, out id);
            Marshal.FreeHGlobal(container);
            if (iRes != (Int32)GrdVD_STATUS.GRDVD_OK)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_VD_ACTIVATION_FINALIZING);
            }

            return id;
        }

        /// <summary>
        /// Zeroes every byte after the first zero, so text past a terminator does not survive
        /// decoding. For [65, 0, 66, 67] the result is [65, 0, 0, 0], which later decodes and trims
        /// to "A". An array with no zero byte is left as it is.
        /// </summary>
        public static void ZeroTrailingCharacters(Byte[] str)
        {
            Boolean isTrailing = false;
            for (int i = 0; i < str.Length; i++)
            {
                if (isTrailing)
                {
                    str[i] = 0;
                }
                else
                {
                    if (str[i] == 0)
                    {
                        isTrailing = true;
                    }
                }
            }
        }

        /// <summary>
        /// Считывание из контейнера параметров информации об использовании того или иного токена. Обращение происходит по ID токена.
        /// </summary>
        public static DongleGVDFields GetDongleGVDFieldsByID(UInt32 id)
        {
            // получение маршрута файла по ID
            StringBuilder filePath = new StringBuilder(cRouteBufferSize);
            // The container's file path is looked up by id first, because the info call takes a
            // path, not an id.
            Int32 iRes = GrdVD_GetFileNameByID(id, cRouteBufferSize, filePath);
            if (iRes != (Int32)GrdVD_STATUS.GRDVD_OK)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_VD_SEARCH);
            }

            // здесь будет записанный серийный номер диска
            StringBuilder serialNumberBuffer = new StringBuilder((Int32)cSerialNumberSize);

            UInt32 programNumber = 0;
            UInt32 publicCode = 0;

            GrdVD_LicenseInfo info = GrdVD_LicenseInfo.DefaultLicenseInfo;
            // The record size comes from the default record, so it matches the layout the
            // marshaler will fill.
            UInt32 licInfoSize = (UInt32)Marshal.SizeOf(info);

            UInt64 firstActivationTime = 0;

            // The serial, program number and public code are filled here too, but only the license
            // record and first activation time go into the result.
            iRes = GrdVD_EndUserGetInfo(filePath.ToString(), cSerialNumberSize, serialNumberBuffer, ref programNumber,
                ref  publicCode, licInfoSize, ref info, ref firstActivationTime);
            if (iRes != (Int32)GrdVD_STATUS.GRDVD_OK)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_VD_SEARCH);
            }

            // Run before decoding so that TrimEnd('\0') below removes everything after the first
            // terminator, not just trailing zeros.
            ZeroTrailingCharacters(info.UserName);
            ZeroTrailingCharacters(info.UserCompanyName);
            ZeroTrailingCharacters(info.UserProgramName);
            ZeroTrailingCharacters(info.UserEMailAddress);

            ZeroTrailingCharacters(info.EndUserName);
            ZeroTrailingCharacters(info.EndUserCompanyName);
            ZeroTrailingCharacters(info.ActivationServiceURL);

            // FirstActivationTime reads the native value as a UTC FILETIME, so a zero value maps
            // to the FILETIME epoch rather than failing.
            return new DongleGVDFields()
            {
                DeveloperName = Encoding.GetEncoding(cWin1251Encoding).GetString(info.UserName).TrimEnd('\0'),
                DeveloperCompany = Encoding.GetEncoding(cWin1251Encoding).GetString(info.UserCompanyName).TrimEnd('\0'),
                DeveloperProductName = Encoding.GetEncoding(cWin1251Encoding).GetString(info.UserProgramName).TrimEnd('\0'),
                DeveloperEMail = Encoding.GetEncoding(cWin1251Encoding).GetString(info.UserEMailAddress).TrimEnd('\0'),
                UserName = Encoding.GetEncoding(cWin1251Encoding).GetString(info.EndUserName).TrimEnd('\0'),
                UserCompany = Encoding.GetEncoding(cWin1251Encoding).GetString(info.EndUserCompanyName).TrimEnd('\0'),
                ActivationServerURL = Encoding.GetEncoding(cWin1251Encoding).GetString(info.ActivationServiceURL).TrimEnd('\0'),
                FirstActivationTime = DateTime.FromFileTimeUtc((long)firstActivationTime)
            };
        }
    }
}
