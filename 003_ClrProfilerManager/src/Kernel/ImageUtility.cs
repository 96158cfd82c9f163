/*
 * Classifies a file on disk: IsManaged tries to load it as a .NET assembly with Mono.Cecil, and
 * IsPE looks for the PE signature where the DOS header points. Both throw UserProfilerException
 * for a null or missing path and return false for any failure while reading.
 */
using System;

namespace ClrProfilerManager.Kernel
{
	using System;
	using System.IO;
	using ClrProfilerManager.Properties;
	using Mono.Cecil;

	public static class ImageUtility
	{
		/// <summary>
		/// Any exception from ReadAssembly counts as not managed, including a file that is PE but
		/// has no assembly metadata.
		/// </summary>
		public static bool IsManaged(string filePath)
		{
			bool bRes = true;
			if (filePath == null || !File.Exists(filePath))
			{
				throw new UserProfilerException(Resources.FILE_NOT_FOUND_ERROR
					+ filePath);
			}
			try
			{
				AssemblyDefinition.ReadAssembly(filePath).Dispose();
			}
			catch (Exception)
			{
				bRes = false;
			}
			return bRes;
		}

		public static bool IsPE (string filePath)
		{
			bool bRes = true;
			if (filePath == null || !File.Exists(filePath))
			{
				throw new UserProfilerException (Resources.FILE_NOT_FOUND_ERROR
					+ filePath);
			}
			BinaryReader peReader
				= new BinaryReader(File.Open(filePath, 
											 FileMode.Open, 
											 FileAccess.Read));

			try
			{
				// Skips to offset 60 (0x3C), where the DOS header stores the file offset of the PE
				// header.
				peReader.ReadBytes (60);

				UInt32 lfanew = peReader.ReadUInt32();

				peReader.BaseStream.Position = lfanew;

				// 0x4550 is "PE" read little-endian, and the next two bytes must be zero, giving
				// the signature "PE\0\0"; a mismatch, or a seek past the end that makes ReadUInt16
				// throw, ends in the catch and returns false.
				if (  peReader.ReadUInt16() != 0x4550
					||peReader.ReadUInt16() != 0x0000)
				{
					throw new Exception();
				}
			}
			catch (System.Exception)
			{
				bRes = false;
			}
			finally
			{
				peReader.Close();
			}
			return bRes;	
		}
	}
}
