using System;
using System.IO;
using LicenseWizard.Model.Adapter;

namespace LicenseWizard.Model.Option
{
	/// <summary>
	///  ласс базовый дл¤ классов, описывающих различные файлы.
	/// </summary>
	public class FileBase : IFileBase, IProjectToLoadDescription
	{
		/// <summary>
		/// Fixed at construction; every derived property is computed from this path on each read,
		/// so nothing is cached.
		/// </summary>
		protected readonly string _fileRoute;

        /// <summary>
        ///  онструктор.
        /// </summary>
		public FileBase(string fileRoute)
		{
			this._fileRoute = fileRoute;
		}

		/// <summary>
		/// ѕолный путь к файлу.
		/// </summary>
		public string Route
		{
			get
			{
				return _fileRoute;
			}
		}
		
		/// <summary>
		///  аталог, в котором находитс¤ файл.
		/// </summary>
		public string Dir
		{
			get
			{
				return Path.GetDirectoryName(_fileRoute);
			}
		}
		
		/// <summary>
		/// »м¤ файла.
		/// </summary>
		public string Name
		{
			get
			{
				return Path.GetFileName(_fileRoute);
			}
		}

		/// <summary>
		/// »м¤ файла без расширени¤.
		/// </summary>
		public string NameClear
		{
			get
			{
				return Path.GetFileNameWithoutExtension(_fileRoute);
			}
		}

		/// <summary>
		/// –асширение файла.
		/// </summary>
		public string Extension
		{
			get
			{
				return Path.GetExtension(_fileRoute);
			}
		}

		/// <summary>
		/// –асширение файла без точки.
		/// </summary>
		public string ExtensionClear
		{
			get
			{
				string extension = Path.GetExtension(_fileRoute);
				// Path.GetExtension returns null for a null route and an empty string when there
				// is no extension; both are passed through unchanged, and otherwise the leading
				// dot is removed, so "a.dll" gives "dll".
				return string.IsNullOrEmpty(extension) ? extension : extension.Remove(0, 1);
			}
		}
		
		/// <summary>
		/// ƒата создани¤ файла.
		/// </summary>
		public DateTime CreationDate
		{
			get
			{
				// Reads the file system on every call.
				return File.GetCreationTime(_fileRoute);
			}
		}
		
		/// <summary>
		///  ‘айл существует?
		/// </summary>
		public bool Exists()
		{
			return File.Exists(_fileRoute);
		}
	}
}
