/*
 * Reads a 512-byte codes file, checks two CRC values in it, removes an XOR keystream from its
 * first 504 bytes and returns the four 32-bit codes found in the decoded record. GetAccessCodes
 * drives this: it views the same bytes as an int array and as the StealthPCodes layout through
 * unmanaged memory. It uses ComputeCRC32 for both checks and for the seed, and InitRand32_SPC and
 * GetRand32_SPC to produce the keystream words. PublicCode2String turns the public code into text,
 * either from four fixed table entries or by a base-40 encoding with a trailing check character.
 * The rotate and word helpers serve both paths.
 */
using System;
using System.Linq;
using LicenseWizard.Properties;
using System.Runtime.InteropServices;
using LicenseWizard.Model.Option;
using System.IO;

namespace LicenseWizard.Model.Engine
{
    static class DecryptCodesEngine
    {
        /// <summary>
        /// Returned by GetAccessCodes on success; each field is copied from the matching dw field
        /// of the decoded StealthPCodes.
        /// </summary>
        public struct AccessCodes
        {
            public uint dongleCodePublic;
            public uint dongleCodeRead;
            public uint dongleCodeWright;
            public uint dongleCodeMaster;
        }

        /// <summary>
        /// XORed into the CRC register in ComputeCRC32 whenever the register's top bit is set,
        /// before each one-bit rotate.
        /// </summary>
        static private readonly uint cgx_crc32 = 0x81507970;

        /// <summary>
        ///  First we have to get the file and decrypt the basic content
        /// </summary>
        static public AccessCodes GetAccessCodes()
        {
            AccessCodes returnCodes;
            returnCodes = new AccessCodes();
            // Any failure inside, whether a read error or a length, CRC or decode mismatch, is
            // rethrown as a plain Exception whose message is the resource text followed by the
            // inner message.
            try
            {
                // Get the route to the file with the public code
                String pathToFile = new FileBinCompulsory(Resources.IDS_MODEL_COMPULSORY_NAME_NVCODES_DAT).Route;

                // Read the bytes in the FileBin
                byte[] simpleCommonKey = File.ReadAllBytes(pathToFile);

                // We have to check lengths of the file
                if (simpleCommonKey.Length != cSPC_FullLength_Bytes)
                    throw new Exception(Resources.IDS_ER_ENGINE_NVCODES_LENGTH);

                // First we have to copy the whole bytes with codes to an int array
                IntPtr bufPtr = Marshal.AllocHGlobal(cSPC_FullLength_Bytes);
                // Routing the bytes through unmanaged memory lets the same 512 bytes be read as
                // 128 ints, for XORing in place, and as StealthPCodes, for named fields.
                Marshal.Copy(simpleCommonKey, 0, bufPtr, cSPC_FullLength_Bytes);
                int[] simpleCommonKeyAsWordArray = new int[cSPC_FullLength_Words];
                Marshal.Copy(bufPtr, simpleCommonKeyAsWordArray, 0, cSPC_FullLength_Words);
                StealthPCodes simpleCommonKeyAsStealthDs = new StealthPCodes();
                // Before decoding, only the two trailing CRC fields of this struct hold usable
                // values; the code fields are read only after the second pass.
                simpleCommonKeyAsStealthDs = (StealthPCodes)Marshal.PtrToStructure(bufPtr, simpleCommonKeyAsStealthDs.GetType());
                Marshal.FreeHGlobal(bufPtr);

                // Check the integrity of the main algorithm
                uint crc32 = ComputeCRC32(simpleCommonKey, cSPC_Length + 4);
                // The control CRC covers the first 508 bytes, which are the encoded body plus the
                // stored dwCRC. It must equal the last 4 bytes and is checked on the raw file
                // before any decoding.
                if (crc32 != simpleCommonKeyAsStealthDs.dwControlCRC)
                    throw new Exception(Resources.IDS_ER_ENGINE_NVCODES_CRC);

                // dwXor is the CRC of the 504-byte encoded body. XORed with the stored dwCRC it
                // yields the keystream seed, and it is reused below to verify the decoded body.
                uint dwXor = ComputeCRC32(simpleCommonKey, cSPC_Length);
                uint dwRandInitializer = simpleCommonKeyAsStealthDs.dwCRC;
                dwRandInitializer ^= dwXor;

                // Initializer of variables calculated from the key and public code
                ushort wR1 = 0;
                ushort wR2 = 0;
                ushort wR3 = 0;
                ushort wR4 = 0;
                // The four 16-bit state words are seeded once, then advanced by every
                // GetRand32_SPC call, so each keystream word depends on how many words came before
                // it.
                InitRand32_SPC(dwRandInitializer, ref wR1, ref wR2, ref wR3, ref wR4);

                // decrypt the content
                for (int i = 0; i < cSPC_Length / 4; i++)
                {
                    // Only the first 126 ints (504 / 4) are XORed; the last two ints, holding
                    // dwCRC and dwControlCRC, stay as read.
                    simpleCommonKeyAsWordArray[i] ^= (int)GetRand32_SPC(ref wR1, ref wR2, ref wR3, ref wR4);
                }

                // The decoded ints are copied back to unmanaged memory, then into both the struct
                // and the byte array, so the next CRC is computed over the decoded bytes.
                bufPtr = Marshal.AllocHGlobal(cSPC_FullLength_Bytes);
                Marshal.Copy(simpleCommonKeyAsWordArray, 0, bufPtr, cSPC_FullLength_Words);
                simpleCommonKeyAsStealthDs = (StealthPCodes)Marshal.PtrToStructure(bufPtr, simpleCommonKeyAsStealthDs.GetType());
                Marshal.Copy(bufPtr, simpleCommonKey, 0, cSPC_FullLength_Bytes);
                Marshal.FreeHGlobal(bufPtr);

                dwRandInitializer = ComputeCRC32(simpleCommonKey, cSPC_Length);
                // A correct decode must satisfy CRC(decoded body) == dwCRC ^ CRC(encoded body). A
                // changed body or a wrong seed makes this comparison fail.
                if (dwRandInitializer != (simpleCommonKeyAsStealthDs.dwCRC ^ dwXor))
                    throw new Exception(Resources.IDS_ER_ENGINE_NVCODES_DECRYPT);

                returnCodes.dongleCodePublic = simpleCommonKeyAsStealthDs.dwPublicCode;
                returnCodes.dongleCodeRead = simpleCommonKeyAsStealthDs.dwPrivateReadCode;
                returnCodes.dongleCodeWright = simpleCommonKeyAsStealthDs.dwPrivateWriteCode;
                returnCodes.dongleCodeMaster = simpleCommonKeyAsStealthDs.dwPrivateMasterCode;
            }
            catch (Exception criticalException)
            {
                // Only the inner message is kept; the original exception type and stack trace are
                // not carried over.
                throw new Exception(Resources.IDS_ER_ENGINE_NVCODES_DAT + criticalException.Message);
            }

            return returnCodes;
        }


        /// <summary>
        /// Function in charge of obtaining the CRC32 representation of the NVCodes data 
        /// </summary>
        static private uint ComputeCRC32(System.Array NVCodesArray, int nLng)
        {
            // The argument must really be a byte[] holding at least nLng bytes, or the cast or
            // indexing throws. The register starts at all ones, and no final XOR is applied.
            byte[] nvCodesBytes = (byte[])NVCodesArray;
            uint dwCRC = UInt32.MaxValue;
            int i = 0;
            // nLng counts down to zero, so an nLng of 0 returns 0xFFFFFFFF unchanged.
            while (nLng-- != 0)
            {
                byte nkey = nvCodesBytes[i++];
                int j = 8;
                while (j-- != 0)
                {
                    if (0UL != (dwCRC & 0x80000000))
                        dwCRC ^= cgx_crc32;

                    dwCRC = RotL32(dwCRC, 1);
                    // Rotating the byte left and then testing bit 0 feeds its bits most
                    // significant first. After eight rotations the byte is back to its original
                    // value.
                    nkey = RotLByte(nkey);
                    if ((nkey & 1) != 0)
                        dwCRC ^= 1;
                }
            }
            return dwCRC;
        }

        /// <summary>
        /// Unknown behavior in the algorithm
        /// </summary>
        static private void InitRand32_SPC(uint dwInit, ref ushort wV1, ref ushort wV2, ref ushort wV3, ref ushort wV4)
        {
            // Each state word is derived from the low and high halves of dwInit with a fixed
            // constant, truncated to 16 bits, so products and sums wrap. LoWord(HiWord(dwInit)) is
            // just the high half, because HiWord already returns 16 bits.
            wV1 = (ushort)(LoWord(dwInit) * HiWord(dwInit) + 0x9362);
            wV2 = (ushort)(HiWord(dwInit) ^ 0x5846);
            wV3 = (ushort)(LoWord(HiWord(dwInit)) * 0x4138);
            wV4 = (ushort)(HiWord(dwInit) - LoWord(dwInit) + 0x8729);
        }

        /// <summary>
        /// Unkwnown behavior in the algorithm
        /// </summary>
        static private uint GetRand32_SPC(ref ushort wV1, ref ushort wV2, ref ushort wV3, ref ushort wV4)
        {
            // The words are updated in the order wV4, wV3, wV2, wV1, and each update uses values
            // already changed earlier in the same call. Rotation counts come from the low byte of
            // a state word.
            wV4 = (ushort)((RotL16(wV3, (byte)wV4) * wV2 - wV1 * wV4) ^ 0x1507);
            // By C# precedence this is (rotated * wV3) XOR (wV1 + wV3), and the result is then
            // XORed with the constant.
            wV3 = (ushort)((RotL16(wV4, (byte)wV2) * wV3 ^ wV1 + wV3) ^ 0x1970);
            wV2 = (ushort)((RotL16(wV1, (byte)wV3) * wV2 - wV4 * wV3) ^ 0x0510);
            wV1 = (ushort)((RotL16(wV2, (byte)wV4) * wV4 + wV1 * wV3) ^ 0x1971);
            // The output XORs two 32-bit values, each built from two new state words and rotated
            // by an XOR of the other two words.
            return (RotL32((uint)(wV1 ^ (wV3 << 16)), (ushort)(wV2 ^ wV4))) ^ RotL32((uint)(wV4 ^ (wV2 << 16)), (ushort)(wV1 ^ wV3));
        }

        static private ushort RotL16(ushort nValue, byte bCount)
        {
            // The value is rotated one bit per pass, bCount times, so counts of 16 or more wrap
            // around; for example, bCount 17 equals a rotate by 1.
            while (bCount-- != 0)
                nValue = RotLWord(nValue);
            return nValue;
        }

        static private uint RotL32(uint nValue, ushort nCount)
        {
            // Up to 65535 single-bit passes can run, and the effective rotation is nCount mod 32.
            while (nCount-- != 0)
                nValue = RotLDWord(nValue);
            return nValue;
        }

        static private byte RotLByte(byte nValue)
        {
            ushort nHelpValue = nValue;
            // Widening to ushort lets bit 7, shifted right, land in bit 0, while the bit shifted
            // into position 8 is dropped by the byte cast. For example, 0x81 becomes 0x03.
            nHelpValue = (ushort)((nHelpValue >> 7) | (nHelpValue << 1));
            nValue = (byte)(nHelpValue);
            return nValue;
        }

        static private ushort RotLWord(ushort nValue)
        {
            uint nHelpValue = nValue;
            nHelpValue = (nHelpValue >> 15) | (nHelpValue << 1);
            nValue = (ushort)nHelpValue;
            return nValue;
        }

        static private uint RotLDWord(uint nValue)
        {
            ulong nHelpValue = nValue;
            // The value is widened to ulong so that bit 31 shifted right becomes bit 0, and the
            // byte above 32 bits is dropped by the cast.
            nHelpValue = (nHelpValue >> 31) | (nHelpValue << 1);
            nValue = (uint)nHelpValue;
            return nValue;
        }

        static private ushort LoWord(uint dwValue)
        {
            return (ushort)(dwValue & 0xFFFF);
        }

        static private ushort HiWord(uint dwValue)
        {
            return (ushort)((dwValue >> 16) & 0xFFFF);
        }

        /// <summary>
        /// Marshalled sequentially, the fields sum to 512 bytes (2+2+4+56+8+8+8+16+400+4+4). That
        /// matches cSPC_FullLength_Bytes and places dwCRC at offset 504 and dwControlCRC at offset
        /// 508.
        /// </summary>
        struct StealthPCodes
        {
            public ushort wVer;
            public ushort wLng;
            public uint dwFlags;                                                                        // 4 bytes 
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 56)]
            public byte[] abReserved0;                                 // reserved 56 bytes

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] szPublCodeGA;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] szPrivCodeGA;         // 2 string 8 bytes alpha codes.

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] szPublicCode;                // 8 bytes public code
            public uint dwPublicCode;
            public uint dwPrivateReadCode;
            public uint dwPrivateWriteCode;
            public uint dwPrivateMasterCode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 400)]
            public byte[] Reserved;             // reserved 400 bytes
            public uint dwCRC;
            public uint dwControlCRC;               // a control sum of the file
        }

        private static readonly int cSPC_FullLength_Bytes = 512;
        private static readonly int cSPC_FullLength_Words = cSPC_FullLength_Bytes / 4;
        /// <summary>
        /// 504 bytes form the encoded body; the final 8 bytes are the two CRC fields.
        /// </summary>
        private static readonly int cSPC_Length = cSPC_FullLength_Bytes - 8;

        private static String STR_DEMONVK = "DEMONVK";
        private static String STR_DEMORDO = "DEMORDO";
        private static String STR_DEMOPRF = "DEMOPRF";
        private static String STR_DEMOMST = "DEMOMST";

        /// <summary>
        /// Public demo code
        /// </summary>
        private const uint LB_DEMONVK = 0x519175B7;

        /// <summary>
        /// Public demo code
        /// </summary>
        private const uint LB_DEMORDO = 0x51917645;

        /// <summary>
        /// Public profile demo code
        /// </summary>
        private const uint LB_DEMOPRF = 0x51917603;

        /// <summary>
        /// Public master demo code
        /// </summary>
        private const uint LB_DEMOMST = 0x5191758C;

        const char asc2binNSK_char1 = '!';
        const char asc2binNSK_char2 = '#';
        const UInt32 asc2binNSK_const1 = 4096000000;
        const UInt32 asc2binNSK_const2 = 4198400000;
        private const uint nsk_MAX_CHARS = 40;
        private const uint nsk_MAX_CODE_LEN = 6;

        /// <summary>
        /// Convert a public code from UInt32 to string
        /// </summary>
        /// <param name="code">this is what we are converting to a readble string the code</param>
        /// <returns>that's the readble string</returns>
        public static String PublicCode2String(uint code)
        {
            String s = String.Empty;
            // Four fixed codes map to fixed names. Every other value goes through the base-40
            // encoder.
            switch (code)
            {
                case LB_DEMONVK: s = STR_DEMONVK; break; // public demo
                case LB_DEMORDO: s = STR_DEMORDO; break;
                case LB_DEMOPRF: s = STR_DEMOPRF; break; // profile demo
                case LB_DEMOMST: s = STR_DEMOMST; break; // improved master

                default: s = GetPublicCodeStringByAlgorithm(code); break;
            }
            return s;
        }

        public static String GetCurrentPublicCodeString()
        {
            // Reads and decodes the codes file on every call, so it can throw the wrapped
            // exception from GetAccessCodes.
            return PublicCode2String(GetAccessCodes().dongleCodePublic);
        }

        private static String GetPublicCodeStringByAlgorithm(uint code)
        {
            // The result is 7 characters: six base-40 digits and one check character.
            Char[] ca = new Char[nsk_MAX_CODE_LEN + 1];
            char c = '\0';
            // asc2binNSK_const1 equals 40^6. Codes at or above it get '!', and codes at or above
            // asc2binNSK_const2 (40^6 + 40^5) get '#' instead.
            if (asc2binNSK_const1 <= code)
                c = asc2binNSK_char1;
            if (asc2binNSK_const2 <= code)
                c = asc2binNSK_char2;
            byte d = 0;
            int i;
            // Positions 5 down to 0 receive code mod 40, with code divided each time, so position
            // 0 holds the most significant digit. For example, code 41 gives "000011".
            for (i = (int)nsk_MAX_CODE_LEN - 1; i >= 0; --i)
            {
                d = (byte)(code % nsk_MAX_CHARS);
                ca[i] = bin2ascNSK(d);
                code /= nsk_MAX_CHARS;
            }
            // The check byte starts at 0xFF. For each of the six characters it is rotated left
            // twice and the character code is added with byte wraparound; the result mod 40
            // becomes the seventh character.
            byte crc = 0xFF;
            for (i = 0; i <= nsk_MAX_CODE_LEN - 1; i++)
            {
                crc = RotLByte(crc);
                crc = RotLByte(crc);
                crc += (byte)ca[i];
            }
            d = (byte)(crc % nsk_MAX_CHARS);
            ca[(int)nsk_MAX_CODE_LEN] = bin2ascNSK(d);
            // The prefix overwrites the leading digit only after the check character is computed,
            // so the check still reflects the original digit.
            if (c != '\0')
                ca[0] = c;
            return new String(ca);
        }

        private static char bin2ascNSK(byte byDigit)
        {
            // Digits 0 to 9 map to '0' to '9', and 10 to 35 map to 'A' to 'Z'. 36, 37 and 38 give
            // '+', '-' and '&', while 39 keeps the default '_'.
            char c = '_';
            if (byDigit <= 9)
            {
                c = (char)('0' + byDigit);
            }
            else
                if ((byDigit >= 10) && (byDigit < 36))
                {
                    // '7' is 55, so a digit of 10 yields 65, which is 'A'.
                    c = (char)('7' + byDigit); // 10 + 65 - 48
                }
                else
                    if (byDigit == 36)
                        c = '+';
                    else
                        if (byDigit == 37)
                            c = '-';
                        else
                            if (byDigit == 38)
                                c = '&';
            return c;
        }
    }
}
