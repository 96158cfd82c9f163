using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Class with search dongle functions
    /// </summary>
    static class DongleSearchEngine
    {
        // Import dll function for sending search status to a window.
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        // Initialization vector for CBC decoding\encoding for testing signed algorithm on reversibility
        static readonly byte[] _initVector = new byte[] { 0x6e, 0x6f, 0x73, 0x6d, 0x6d, 0x69, 0x44, 0x49, 0x56, 0x6e, 0x6f, 0x73, 0x6d, 0x6d, 0x69, 0x44, 0x49, 0x56, 0x6e, 0x6f, 0x73, 0x6d, 0x6d, 0x69, 0x44, 0x49, 0x56, 0x6e, 0x6f, 0x73, 0x6d, 0x6d, 0x69, 0x44, 0x49, 0x56, 0x6e, 0x6f, 0x73, 0x6d, 0x6d, 0x69, 0x44, 0x49, 0x56, 0x6e, 0x6f, 0x73, 0x6d, 0x6d, 0x69, 0x44, 0x49, 0x56, 0x6e, 0x6f, 0x73, 0x6d, 0x6d, 0x69, 0x44, 0x49, 0x56, 0x6e, 0x6f, 0x73, 0x6d, 0x6d, 0x69, 0x44, 0x49, 0x56 };

        // The fields of LMS (License Module Structure)
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private struct Stealth3LMSHeader
        {
            /// <summary>
            /// Field order and Pack = 1 must match the on-dongle layout, because PtrToStructure
            /// maps the first 16 bytes of the table onto these fields in sequence.
            /// </summary>
            public UInt16 wSignature;
            public UInt16 wVersion;
            public UInt32 dwCRC;
            public UInt16 wFlags;
            public byte byLicensesCount;
            public UInt16 wLicensesCount;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] byReserved;
        };

        /// <summary>
        /// Both Stealth 2 and Stealth 3 tables are read as this many bytes, so header plus entries
        /// have to fit in 256 bytes.
        /// </summary>
        private static readonly int cLMSTableSize = 0x100;
        /// <summary>
        /// Only this many leading bytes of the table buffer are copied into unmanaged memory before
        /// they are marshalled into Stealth3LMSHeader.
        /// </summary>
        private static readonly int cLMSSt3HeaderSize = 16;
        /// <summary>
        /// In a Stealth 2 table, license entries start right after these two bytes.
        /// </summary>
        private static readonly int cLMSSt2HeaderSize = 2; // stealth 2 header only has dyLicensesCount
        
        private static readonly Int16 LMS_FLAG_2BYTES_LICENCE_LEN = 0x1;
        private static readonly Int16 LMS_FLAG_LICENCE_MODULES_32K = 0x2;
        private static readonly Int16 LMS_SIGNATURE_LT = 0x4C54;
        /// <summary>
        /// The header is accepted only when its wVersion is at most this value.
        /// </summary>
        private static readonly Int16 LMS_TABLE_VERSION = 1296; // Minimum LMS table version
        /// <summary>
        /// The main module is added first under this id, and the real modules are numbered from 0
        /// after it.
        /// </summary>
        private static readonly Int16 LMS_MAIN_MODULE_NUMBER = -1; // -1 stay for main module number of stealth license structure, not real one!

        /// <summary>
        /// Start quick find dongle (just for checking)
        /// </summary>
        /// <returns>True if dongle connected, false - otherwise</returns>
        public static bool FindAnyDongle()
        {
            bool ret = false;
            Torlavik.Handle apiHandle = new Torlavik.Handle();
            try
            {
                // If startup, handle creation or access codes fail, ErrorHandling closes the
                // handle and throws, and the catch below wraps that in the search error message.
                SetGeneralProperties(ref apiHandle);
                Torlavik.GrdE defaultErrorState = Torlavik.GrdE.OK;
                Torlavik.FindInfo info = new Torlavik.FindInfo();
                defaultErrorState = PerformFind(ref apiHandle, ref info, true);
                // Any result other than OK, such as no dongle found, gives false rather than an
                // exception.
                ret = (Torlavik.GrdE.OK == defaultErrorState) ? true : false;
                Torlavik.GrdApi.GrdCloseHandle(apiHandle);
                Torlavik.GrdApi.GrdCleanup();
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(Properties.Resources.IDS_ER_ENGINE_DONGLES_SEARCH_ERROR, Environment.NewLine + ex.Message));
            }
            return ret;
        }
        /// <summary>
        /// Start find dongles on complete search
        /// </summary>
        /// <param name="hWnd">Window handle to send results while perform search and get them in worker thread</param>
        /// <param name="msg">Custom message to send to window. wParam is zero while searching and points to 1 when the search is complete. lParam is set to zero</param>
        /// <returns>Collection of found dongles</returns>
        public static FoundDonglesList StartFindDongles(IntPtr hWnd, uint msg, bool bPerformLogin = false)
        {
            Torlavik.Handle apiHandle = new Torlavik.Handle();
            FoundDonglesList donglesCol = new FoundDonglesList();

            try
            {
                // setting initial state
                SetGeneralProperties(ref apiHandle);

                // performing find
                Torlavik.GrdE defaultErrorState = Torlavik.GrdE.OK;
                Torlavik.FindInfo info = new Torlavik.FindInfo();
                defaultErrorState = PerformFind(ref apiHandle, ref info, true);
                // sending search status
                SendMessage(hWnd, msg, IntPtr.Zero, IntPtr.Zero);

                // The loop ends on the first find result that is not OK, and that is also the
                // normal way a search finishes.
                while (defaultErrorState == Torlavik.GrdE.OK)
                {
                    // getting dongle data
                    Dongle dongle = SetDongleDataParameters(ref info);

                    // Models this tool does not support give null, so they are skipped without
                    // being added to the list.
                    if (null == dongle)
                    {
                        // just calling search next
                        defaultErrorState = PerformFind(ref apiHandle, ref info);
                        
                        // sending search status
                        SendMessage(hWnd, msg, IntPtr.Zero, IntPtr.Zero);

                        continue;
                    }

                    if (bPerformLogin)
                    {
                        // trying to login
                        defaultErrorState = Torlavik.GrdApi.GrdSetFindMode(apiHandle,
                                                                   Torlavik.GrdFMR.AnySave,
                                                                   Torlavik.GrdFM.SerialAndModel,
                                                                   0,
                                                                   info.dwID,
                                                                   0,
                                                                   0,
                                                                   0,
                                                                   Torlavik.GrdDT.Sup,
                                                                   Torlavik.GrdFMM.FindHasp,
                                                                   Torlavik.GrdFMI.DefaultCompatibility);
                        // A failure here throws and ends the whole search, while a failed login
                        // below only skips that one dongle.
                        ErrorHandling(ref apiHandle, defaultErrorState, Properties.Resources.IDS_ER_ENGINE_GRDAPI_GENERAL);
                        // is local dongle - performing login to it
                        defaultErrorState = Torlavik.GrdApi.GrdLogin(apiHandle, Torlavik.GrdLM.SuperLogin);
                        // sending search status
                        SendMessage(hWnd, msg, IntPtr.Zero, IntPtr.Zero);

                        // i.e. dongle is busy
                        if (defaultErrorState != Torlavik.GrdE.OK)
                        {
                            // next search
                            defaultErrorState = PerformFind(ref apiHandle, ref info);
                            // sending search status
                            SendMessage(hWnd, msg, IntPtr.Zero, IntPtr.Zero);

                            // skipping busy dongle
                            continue;
                        }

                        // is LAN dongle - performing read LAN resources information from memory
                        if (EDongleModelHelper.NetUsed(dongle.DongleModelType))
                        {
                            byte[] lmsTableBuff = new byte[cLMSTableSize];
                            int lmsHeaderSize = 0;
                            UInt32 lics = 0;
                            bool bLM2B = false;
                            byte lmsTableNum;
                            // This reads the number of the LMS table, and 0 means the dongle has
                            // no table, so only the main module may be recorded.
                            defaultErrorState = Torlavik.GrdApi.GrdRead(apiHandle, Torlavik.GrdSAM.TableLMS, out lmsTableNum);
                            ErrorHandling(ref apiHandle, defaultErrorState, Properties.Resources.IDS_ER_ENGINE_GRDAPI_GENERAL);
                            if (lmsTableNum != 0)
                            {
                                if (EDongleModel.eNet2LPT == dongle.DongleModelType || EDongleModel.eNet2USB == dongle.DongleModelType)
                                {
                                    // Net2 dongles keep the table in user memory at an address
                                    // taken from the table number, so table 20 gives offset 10.
                                    defaultErrorState = Torlavik.GrdApi.GrdRead(apiHandle, (Torlavik.GrdUAM)(lmsTableNum * 2 - 30), (uint)cLMSTableSize, out lmsTableBuff);
                                    ErrorHandling(ref apiHandle, defaultErrorState, Properties.Resources.IDS_ER_ENGINE_GRDAPI_GENERAL);
                                    // In the first byte, the low 7 bits hold the license count and
                                    // bit 7 says the entries are two bytes wide. For example, 0x83
                                    // means 3 two-byte entries.
                                    lics = (uint)(lmsTableBuff[0] & 0x7F);
                                    bLM2B = ((lmsTableBuff[0] & 0x80) != 0);
                                    if (0 != lics)
                                    {
                                        lmsHeaderSize = cLMSSt2HeaderSize;
                                    }
                                }
                                else
                                {
                                    // Stealth 3 dongles keep the table in a protected item, whose
                                    // number is the table number.
                                    defaultErrorState = Torlavik.GrdApi.GrdPI_Read(apiHandle, (Torlavik.GrdAlgNum)lmsTableNum, 0, (uint)cLMSTableSize, out lmsTableBuff, (Torlavik.GrdPswd)0);
                                    ErrorHandling(ref apiHandle, defaultErrorState, Properties.Resources.IDS_ER_ENGINE_GRDAPI_GENERAL);
                                    Stealth3LMSHeader lmsHeader = new Stealth3LMSHeader();
                                    IntPtr tmpBuffPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(cLMSSt3HeaderSize);
                                    System.Runtime.InteropServices.Marshal.Copy(lmsTableBuff, 0, tmpBuffPtr, cLMSSt3HeaderSize);
                                    lmsHeader = (Stealth3LMSHeader)System.Runtime.InteropServices.Marshal.PtrToStructure(tmpBuffPtr, lmsHeader.GetType());
                                    System.Runtime.InteropServices.Marshal.FreeHGlobal(tmpBuffPtr);
                                    // validity checking
                                    lics = ((lmsHeader.wFlags & LMS_FLAG_LICENCE_MODULES_32K) != 0) ? lmsHeader.wLicensesCount : lmsHeader.byLicensesCount;
                                    bLM2B = ((lmsHeader.wFlags & LMS_FLAG_2BYTES_LICENCE_LEN) != 0);
                                    // A header with the wrong signature, no licenses or a newer
                                    // version leaves lmsHeaderSize at 0, so no modules are added.
                                    if (LMS_SIGNATURE_LT == lmsHeader.wSignature && 0 != lics && LMS_TABLE_VERSION >= lmsHeader.wVersion)
                                    {
                                        lmsHeaderSize = cLMSSt3HeaderSize;
                                    }
                                }
                            }
                            if (0 != lmsHeaderSize)
                            {
                                // The main module gets the network resource reported by the find
                                // call, not a value taken from the table.
                                UInt32 tmpItemRes = GetRealLANResource(info.byMaxNetRes, info.wRealNetRes);
                                dongle.AddLMSModule(LMS_MAIN_MODULE_NUMBER, tmpItemRes);

                                for (int i = 0; i < lics; ++i)
                                {
                                    // Two-byte entries are little endian, so bytes 0x34 and 0x12
                                    // give 0x1234.
                                    tmpItemRes = bLM2B ? (UInt32)lmsTableBuff[lmsHeaderSize + i * 2] | (UInt32)(lmsTableBuff[lmsHeaderSize + 1 + i * 2] << 8) : lmsTableBuff[lmsHeaderSize + i];
                                    // On models that are not obsolete, entry 0 repeats the main
                                    // module already added above, so it is skipped and the later
                                    // entries are shifted down by one, making entry 1 module 0.
                                    if (0 != i || EDongleModelHelper.Obsolete(dongle.DongleModelType))
                                    {
                                        int iLMSID = i;
                                        if (false == EDongleModelHelper.Obsolete(dongle.DongleModelType)) // -1 stay for main module number of stealth license structure, not real one!
                                        {
                                            --iLMSID;
                                        }
                                        dongle.AddLMSModule(iLMSID, tmpItemRes);
                                    }
                                }
                            }
                        }

                        // closing opened session
                        defaultErrorState = Torlavik.GrdApi.GrdLogout(apiHandle);
                        // sending search status
                        SendMessage(hWnd, msg, IntPtr.Zero, IntPtr.Zero);
                        // The status message is sent before the logout error check, so the window
                        // still gets a tick when the check throws.
                        ErrorHandling(ref apiHandle, defaultErrorState, Properties.Resources.IDS_ER_ENGINE_GRDAPI_GENERAL);
                    }
                    //Storing this
                    donglesCol.Add(dongle);
                    // finding next dongle
                    defaultErrorState = PerformFind(ref apiHandle, ref info);
                    // sending search status
                    SendMessage(hWnd, msg, IntPtr.Zero, IntPtr.Zero);
                }

                // no more dongles found
                try { Torlavik.GrdApi.GrdCloseHandle(apiHandle); } catch (Exception) { }
                Torlavik.GrdApi.GrdCleanup();

                // send success search status
                IntPtr LPIa = System.Runtime.InteropServices.Marshal.AllocHGlobal(4);
                System.Runtime.InteropServices.Marshal.WriteInt32(LPIa, 1);
                SendMessage(hWnd, msg, LPIa, IntPtr.Zero);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(LPIa);
                System.Threading.Thread.Sleep(200);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(Properties.Resources.IDS_ER_ENGINE_DONGLES_SEARCH_ERROR, Environment.NewLine + ex.Message));
            }
            return donglesCol;
        }

        /// <summary>
        /// Return an indicator of the stealth maximum network resources of a product
        /// </summary>
        /// <param name="byMaxNetRes">byMaxNetRes field from FindInfo structure</param>
        /// <returns>Indicator of the stealth maximum network resources of a product. 0 in invalid case</returns>
        private static uint GetMaxLANResource(byte byMaxNetRes)
        {
            uint maxLANUsers = 0;

            // The codes 0xFD to 0xFF stand for large limits, and any other byte is the user count
            // itself.
            switch (byMaxNetRes)
            {
                case 0xFD:
                    maxLANUsers = 500; break;
                case 0xFE:
                    maxLANUsers = 1000; break;
                case 0xFF:
                    maxLANUsers = 0x0000FFFF; break;

                default:
                    maxLANUsers = byMaxNetRes; break;
            }

            return maxLANUsers;
        }

        /// <summary>
        /// Gets actual LAN resource.
        /// Trying to use maximum stealth network resources indicator first, because a dongle can have different values.
        /// </summary>
        /// <param name="byMaxNetRes">byMaxNetRes field from FindInfo structure</param>
        /// <param name="wRealNetRes">wRealNetRes field from FindInfo structure. 0xFFFF if invalid</param>
        /// <returns>LAN resources. 0 if invalid</returns>
        private static uint GetRealLANResource(byte byMaxNetRes, ushort wRealNetRes)
        {
            uint maxLANUsers = GetMaxLANResource(byMaxNetRes);

            // A uint is never negative, so this branch is always taken and wRealNetRes caps the
            // maximum. For example, max 1000 with real 50 gives 50.
            if (maxLANUsers >= 0)
            {
                if (wRealNetRes < maxLANUsers)
                {
                    maxLANUsers = wRealNetRes;
                }
            }
            else
            {
                if (wRealNetRes != 0xFFFF)
                {
                    maxLANUsers = wRealNetRes;
                }
            }

            return maxLANUsers;
        }

        /// <summary>
        /// Just handling of error from Torlavik API calls
        /// </summary>
        /// <param name="apiHandle">Handle used for closing Torlavik API login</param>
        /// <param name="nRet">Return from API</param>
        /// <param name="strCaption">Error context</param>
        private static void ErrorHandling(ref Torlavik.Handle apiHandle, Torlavik.GrdE nRet, string strCaption)
        {
            // Each failure closes the handle and cleans up the API before it throws, so callers
            // must not use the handle again after a throw.
            if (nRet != Torlavik.GrdE.OK)
            {
                Torlavik.GrdApi.GrdCloseHandle(apiHandle);
                Torlavik.GrdApi.GrdCleanup();
                throw new Exception(strCaption);
            }
        }

        /// <summary>
        /// Set basic settings in Torlavik API (startup, init handle, set access codes)
        /// </summary>
        /// <param name="apiHandle">Output - api handle to use</param>
        private static void SetGeneralProperties(ref Torlavik.Handle apiHandle)
        {
            Torlavik.GrdE defaultErrorState = Torlavik.GrdE.OK;
            // api startup
            defaultErrorState = Torlavik.GrdApi.GrdStartup(Torlavik.GrdFMR.AnySave);
            ErrorHandling(ref apiHandle, defaultErrorState, Properties.Resources.IDS_ER_ENGINE_GRDAPI_GENERAL);
            // creating handle
            apiHandle = Torlavik.GrdApi.GrdCreateHandle(Torlavik.GrdCHM.Local);
            // This checks the startup result again, not the handle that was just created.
            ErrorHandling(ref apiHandle, defaultErrorState, Properties.Resources.IDS_ER_ENGINE_GRDAPI_GENERAL);
            // set access codes to handle
            DecryptCodesEngine.AccessCodes userCodes = DecryptCodesEngine.GetAccessCodes();
            defaultErrorState = Torlavik.GrdApi.GrdSetAccessCodes(apiHandle, userCodes.dongleCodePublic, userCodes.dongleCodeRead, userCodes.dongleCodeWright, userCodes.dongleCodeMaster);
            ErrorHandling(ref apiHandle, defaultErrorState, Properties.Resources.IDS_ER_ENGINE_GRDAPI_GENERAL);
        }

        /// <summary>
        /// Check all algiritms on selected dongle. It`s time-consuming operation
        /// </summary>
        /// <param name="apiHandle">Torlavik API handle</param>
        /// <param name="algCount">Quantity of algorithms in current dongle</param>
        /// <param name="ddata">Selected dongle</param>
        /// <param name="hWnd">Home window handle to use it in SendMessage</param>
        /// <param name="msg">Message may come from caller (it`s SendMessage functionality)</param>
        static void CheckEveryDongleAlgo(ref Torlavik.Handle apiHandle, uint algCount, Dongle ddata, IntPtr hWnd, uint msg)
        {
            // Algorithms that fail the 16-byte test are skipped without the 8-byte test being run.
            // All failures are swallowed, so this method never reports a result.
            for (uint j = 0; j < algCount; ++j)
            {
                // sending search status
                SendMessage(hWnd, msg, IntPtr.Zero, IntPtr.Zero);
                try 
                { 
                    // first checking algorithm for 16 len
                    TestAlgorithm(ref apiHandle, new Torlavik.GrdAlgNum((int)j), 16);
                    try { TestAlgorithm(ref apiHandle, new Torlavik.GrdAlgNum((int)j), 8); }
                    catch (Exception) { }
                }
                catch (Exception) { }
            }
            
        }

        /// <summary>
        /// Logs in with SuperLogin to the dongle with this ID and tests the single algorithm named
        /// by algNum on a block of (int)sz bytes. Any failure throws, and the finally block always
        /// closes the handle and cleans up the API.
        /// </summary>
        public static void CheckDongleAlgorithm(Dongle dongle, uint algNum, EQuestionSize sz)
        {
            Torlavik.Handle apiHandle = new Torlavik.Handle();
            try 
            {
                SetGeneralProperties(ref apiHandle);
                // null out supper login on selected
                Torlavik.GrdE defaultErrorState = Torlavik.GrdApi.GrdSetFindMode(apiHandle,
                                                                   Torlavik.GrdFMR.AnySave,
                                                                   Torlavik.GrdFM.SerialAndModel,
                                                                   0,
                                                                   dongle.DongleNumericID,
                                                                   0,
                                                                   0,
                                                                   0,
                                                                   Torlavik.GrdDT.Sup,
                                                                   Torlavik.GrdFMM.FindHasp,
                                                                   Torlavik.GrdFMI.UHASPSRM_14h);
                ErrorHandling(ref apiHandle, defaultErrorState, Properties.Resources.IDS_ER_ENGINE_GRDAPI_GENERAL);

                defaultErrorState = Torlavik.GrdApi.GrdLogin(apiHandle, Torlavik.GrdLM.SuperLogin);
                ErrorHandling(ref apiHandle, defaultErrorState, Properties.Resources.IDS_ER_ENGINE_GRDAPI_GENERAL);
                TestAlgorithm(ref apiHandle, new Torlavik.GrdAlgNum((int)algNum), (int)sz);
                defaultErrorState = Torlavik.GrdApi.GrdLogout(apiHandle);
                ErrorHandling(ref apiHandle, defaultErrorState, Properties.Resources.IDS_ER_ENGINE_GRDAPI_GENERAL);
            }
            finally 
            {
                Torlavik.GrdApi.GrdCloseHandle(apiHandle);
                Torlavik.GrdApi.GrdCleanup();
            }
            
        }

        /// <summary>
        /// Generate random data, encrypt it, than decrypt algoritm result and check if its okay
        /// </summary>
        /// <param name="apiHandle">Torlavik API handle</param>
        /// <param name="algNum">Algoritm number to test</param>
        /// <param name="qLen">Algorhitm length - 8, or 16 routines</param>
        static void TestAlgorithm(ref Torlavik.Handle apiHandle, Torlavik.GrdAlgNum algNum, int qLen)
        {
            // generate early check CRC
            byte[] q = new byte[qLen];
            // The seed comes from the current time, so two calls made within the same clock tick
            // can produce the same test data.
            Random rnd = new Random((int)DateTime.Now.ToBinary());
            rnd.NextBytes(q);
            uint crcBefore = Torlavik.GrdApi.GrdCRC(q);

            // generate initial vector
            byte[] iv1 = new byte[_initVector.Length];
            // Encode and decode each need their own copy of the same IV, since the transform call
            // is passed the array and the constant array must not be handed to it.
            byte[] iv2 = new byte[_initVector.Length];
            _initVector.CopyTo(iv1, 0);
            _initVector.CopyTo(iv2, 0);

            // Encode flags
            Torlavik.GrdAM fEncode = Torlavik.GrdAM.Encode | Torlavik.GrdAM.CBC;


            // Decode flags
            Torlavik.GrdAM fDecode = Torlavik.GrdAM.Decode | Torlavik.GrdAM.CBC;

            // Encode corrupted data
            if (Torlavik.GrdApi.GrdTransform(apiHandle, algNum, q, fEncode, iv1) != Torlavik.GrdE.OK)
                throw new Exception(Properties.Resources.IDS_ER_ENGINE_CHECK_REVERSIBILITY);
            
            // Check for encoding indeed done
            uint crcAfter = Torlavik.GrdApi.GrdCRC(q);
            // If the CRC does not change after encoding, the algorithm is treated as not
            // transforming the data.
            if( crcAfter == crcBefore ) // equal data after encoding - algorithm bad
                throw new Exception(Properties.Resources.IDS_ER_ENGINE_CHECK_REVERSIBILITY);
            
            // Decode corrupted data
            if(Torlavik.GrdApi.GrdTransform(apiHandle, algNum, q, fDecode, iv2) != Torlavik.GrdE.OK)
                throw new Exception(Properties.Resources.IDS_ER_ENGINE_CHECK_REVERSIBILITY);
           
            // Check algorithm reversibility
            uint crcAfterTransform = Torlavik.GrdApi.GrdCRC(q);
            // Decoding must bring back the CRC of the original data, or the algorithm is not
            // reversible.
            if( crcAfterTransform != crcBefore ) // changed data after reverse - algorithm bad
                throw new Exception(Properties.Resources.IDS_ER_ENGINE_CHECK_REVERSIBILITY);
        }

        /// <summary>
        /// Trying to find dongle:
        /// Calling setup and enumerate all dongles in the cycle
        /// </summary>
        /// <param name="apiHandle">Torlavik API handle</param>
        /// <param name="findInfo">This info about dongle</param>
        /// <param name="bFirst">Find behaviour - i.e. should we perform setup</param>
        /// <returns></returns>
        private static Torlavik.GrdE PerformFind(ref Torlavik.Handle apiHandle,
                                                       ref Torlavik.FindInfo findInfo, bool bFirst = false)
        {
            Torlavik.GrdE defaultErrorState = Torlavik.GrdE.OK;
            // settings
            defaultErrorState = Torlavik.GrdApi.GrdSetFindMode(apiHandle,
                                                               Torlavik.GrdFMR.AnySave,
                                                               Torlavik.GrdFM.AnyDongle,
                                                               0,
                                                               0,
                                                               0,
                                                               0,
                                                               0,
                                                               Torlavik.GrdDT.Sup,
                                                               Torlavik.GrdFMM.FindHasp,
                                                               Torlavik.GrdFMI.UHASPSRM_14h);
            // Find mode is set again on every call because the login path in StartFindDongles sets
            // a serial-and-model mode on the same handle.
            ErrorHandling(ref apiHandle, defaultErrorState, Properties.Resources.IDS_ER_ENGINE_GRDAPI_GENERAL);
            uint dwNumberOfFound = 0;
            // find next
            defaultErrorState = Torlavik.GrdApi.GrdFind(apiHandle,
                                                       bFirst ? Torlavik.GrdF.FirstProg : Torlavik.GrdF.NextProg,
                                                       out dwNumberOfFound,
                                                       out findInfo);
            return defaultErrorState;
        }


        /// <summary>
        /// Create dongle data from the information about a found dongle
        /// </summary>
        /// <param name="findInfo">Information about the found dongle</param>
        /// <returns>Created Dongle class. Null in invalid cases: invalid dongle model or invalid protocole</returns>
        private static Dongle SetDongleDataParameters(ref Torlavik.FindInfo findInfo)
        {
            EDongleModel model = EDongleModel.eNone;
            DongleGVDFields swpdata = new DongleGVDFields();
            switch ((Torlavik.GrdDM)findInfo.dwModel)
            {
                case Torlavik.GrdDM.Net2LPT:
                    // Bit 0 of wType marks the network version of each model family.
                    if (0 != (1 & findInfo.wType))
                    {
                        model = EDongleModel.eNet2LPT;
                    }
                    else
                    {
                        model = EDongleModel.eStealth2LPT;
                    }
                    break;
                case Torlavik.GrdDM.Net2USB:
                    if (0 != (1 & findInfo.wType))
                    {
                        model = EDongleModel.eNet2USB;
                    }
                    else
                    {
                        model = EDongleModel.eStealth2USB;
                    }
                    break;
                case Torlavik.GrdDM.Net3USB:
                    if (0 != (1 & findInfo.wType))
                    {
                        model = EDongleModel.eNet3USB;
                    }
                    else
                    {
                        model = EDongleModel.eStealth3USB;
                    }
                    break;
                case Torlavik.GrdDM.Sign:
                    {
                        // For Sign and SP dongles, the time flag 0x40 is checked before the
                        // network bit.
                        if (0 != (64 & findInfo.wType)) // if eTime - time flag is 0x40
                        {
                            if (0 != (1 & findInfo.wType))
                            {
                                model = EDongleModel.eTimeNetUSB;
                            }
                            else
                            {
                                model = EDongleModel.eTimeUSB;
                            }
                        }
                        else
                        {
                            if (0 != (1 & findInfo.wType))
                            {
                                model = EDongleModel.eSignNetUSB;
                            }
                            else
                            {
                                model = EDongleModel.eSignUSB;
                            }
                        }
                    }
                    break;
                case Torlavik.GrdDM.Code:
                    {
                        // For Code dongles the network bit is checked first, so a dongle with both
                        // bits set counts as network.
                        if (0 != (1 & findInfo.wType))
                        {
                            model = EDongleModel.eCodeNetUSB;
                        }
                        else if (0 != (64 & findInfo.wType)) // if eCodeT
                        {
                            model = EDongleModel.eCodeTimeUSB;
                        }
                        else
                        {
                            model = EDongleModel.eCodeUSB;
                        }
                        break;
                    }
                case Torlavik.GrdDM.SP:
                    {
                        if (0 != (64 & findInfo.wType)) // if eTime - time flag is 0x40
                        {
                            if (0 != (1 & findInfo.wType)) // if eNetSPT
                            {
                                model = EDongleModel.eSPNetDongle;
                            }
                            else
                            {
                                model = EDongleModel.eSPTimeDongle;
                            }
                        }
                        else
                        {
                            model = EDongleModel.eSPDongle;
                        }

                        // getting vendor codes in any case (too time-consuming operation)
                        swpdata = VirtualDongleEngine.GetDongleGVDFieldsByID(findInfo.dwID);
                        break;
                    }
                //no support of other types
                case Torlavik.GrdDM.EPSS:
                case Torlavik.GrdDM.Win32:
                case Torlavik.GrdDM.Software:
                default:
                    break;
            }

            // setting dongle data
            Dongle dongleData = null;
            if (EDongleModel.eNone != model)
            {
                GeneralFields fWInfo = new GeneralFields(findInfo.dwID, findInfo.wSN, findInfo.byVer, findInfo.wMask, findInfo.byNProg);
                uint lanRes = GetMaxLANResource(findInfo.byMaxNetRes);
                // If the Dongle constructor throws, the result is null, so the caller skips that
                // dongle instead of stopping the search.
                try
                {
                    Dongle nextDongle = new Dongle(model, new DongleID(fWInfo.Id),
                                                   new DongleSerial(fWInfo.Serial),
                                                   new DongleVersion(fWInfo.Version),
                                                   new DongleMask(fWInfo.Mask),
                                                   new DongleApplicationNumber(fWInfo.AppNumber), 
                                                   lanRes, 
                                                   fWInfo, 
                                                   swpdata,
                                                   findInfo.bFeatureFlags);
                    dongleData = nextDongle;
                }
                catch (Exception)
                {
                    //just ignore this
                }
            }

            return dongleData;
        }
    }
}
