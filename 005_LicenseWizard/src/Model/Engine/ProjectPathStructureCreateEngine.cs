/*
 * Creates, copies and cleans the folder tree of a project on disk. CreateProjectPathStructure
 * makes the project folder and its standard subfolders. When an old project is given, it also
 * copies the old folder tree into the new one and removes the copied old project file.
 * CleanTemporaryProjectFiles deletes the files in the result and command-line subfolders, or in
 * every subfolder, but never removes the folders themselves. Errors in the create and clean steps
 * are rethrown as a plain Exception carrying one resource message, so the original error is
 * dropped.
 */
using LicenseWizard.Model.Option;
using LicenseWizard.Properties;
using System;
using System.IO;

namespace LicenseWizard.Model.Engine
{
    /// <summary>
    /// Project structure creator engine
    /// </summary>
    internal static class ProjectPathStructureCreateEngine
    {
        /// <summary>
        /// Creates main project folder and all project subfolders
        /// </summary>
        /// <param name="oldProjectFile">Old project file path</param>
        /// <param name="newProjectFile">New project file path</param>
        /// <param name="server">Is server project</param>
        public static void CreateProjectPathStructure(ProjectFile oldProjectFile, ProjectFile newProjectFile, Boolean server)
        {
            DirectoryInfo projectDir;
            
            try
            {
                // Directory.CreateDirectory succeeds if the folder already exists, so targeting an
                // existing project folder does not fail here.
                projectDir = Directory.CreateDirectory(newProjectFile.Dir);
            }
            catch (Exception)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_FILE_OPERATION);
            }
            
            CreateSubDirectory(projectDir, Resources.IDS_MODEL_PATH_RESULT);
            CreateSubDirectory(projectDir, Resources.IDS_MODEL_PATH_CONFIG);
            CreateSubDirectory(projectDir, Resources.IDS_MODEL_PATH_REMOTE_UPDATE);
            CreateSubDirectory(projectDir, Resources.IDS_MODEL_PATH_COMMAND_LINES);

            // The server subfolder is made only for server projects; the other four are always
            // created.
            if (server)
                CreateSubDirectory(projectDir, Resources.IDS_MODEL_PATH_SERVER);

            if (oldProjectFile != null)
            {
                // The copy runs after the standard subfolders exist, so copied content merges into
                // them and files with the same name are overwritten.
                MakeProjectCopy(oldProjectFile.Dir, newProjectFile.Dir);

                string oldProjFileName = Path.Combine(newProjectFile.Dir, oldProjectFile.Name);

                // The copy also brought over the old project file under its old name. It is
                // deleted from the new folder, while the original in the old folder is kept.
                File.Delete(oldProjFileName);
            }
        }

        /// <summary>
        /// Makes copy of the project
        /// </summary>
        /// <param name="sourceDir">Source project directory</param>
        /// <param name="destDir">Destination project directory</param>
        private static void MakeProjectCopy(string sourceDir, string destDir)
        {
            var dir = new DirectoryInfo(sourceDir);

            // A missing source folder, at the top or in any recursive call, stops the copy with
            // the generic file-operation error.
            if (!dir.Exists)
                throw new Exception(Resources.IDS_ER_ENGINE_FILE_OPERATION);

            DirectoryInfo[] dirs = dir.GetDirectories();

            // If the destination directory doesn't exist, create it.
            if (!Directory.Exists(destDir))
                Directory.CreateDirectory(destDir);
            
            FileInfo[] files = dir.GetFiles();
            
            // Files at this level are copied first, each overwriting an existing file of the same
            // name. Each subfolder is then copied by recursion, so the whole tree is reproduced.
            foreach (FileInfo file in files)
            {
                string tempPath = Path.Combine(destDir, file.Name);
                file.CopyTo(tempPath, true);                
            }
            
            foreach (DirectoryInfo subdir in dirs)
            {
                string tempPath = Path.Combine(destDir, subdir.Name);
                MakeProjectCopy(subdir.FullName, tempPath);
            }
        }

        /// <summary>
        /// Create subdirectory (helper method)
        /// </summary>
        /// <param name="dInfo">subdirectory parent</param>
        /// <param name="subDirectoryToCreate">subdirectory to create</param>
        private static void CreateSubDirectory(DirectoryInfo dInfo, string subDirectoryToCreate)
        {
            try
            {
                dInfo.CreateSubdirectory(subDirectoryToCreate);
            }
            catch (Exception)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_FILE_OPERATION);
            }
        }

        /// <summary>
        /// Clean project temporary and license files
        /// </summary>
        /// <param name="projectFile">Project file</param>
        /// <param name="cleanAllFiles">Clean all files</param>
        public static void CleanTemporaryProjectFiles(ProjectFile projectFile, Boolean cleanAllFiles = false)
        {
            // There is nothing to clean when there is no project or its folder is gone, so this
            // returns without throwing.
            if (projectFile == null || !Directory.Exists(projectFile.Dir))
                return;

            DirectoryInfo projectDir;

            try
            {
               projectDir = new DirectoryInfo(projectFile.Dir);
            }
            catch (Exception)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_FILE_OPERATION);
            }

            // Only top-level subfolders are considered. With cleanAllFiles false, just the result
            // and command-line folders are emptied, so for example the config folder keeps its
            // files.
            foreach (DirectoryInfo dInfo in projectDir.GetDirectories())
                if (cleanAllFiles || dInfo.Name == Resources.IDS_MODEL_PATH_RESULT
                                   || dInfo.Name == Resources.IDS_MODEL_PATH_COMMAND_LINES)
                    CleanDirectory(dInfo);
        }

        /// <summary>
        /// Clean directory (helper method)
        /// </summary>
        /// <param name="dInfo">directory to clean</param>
        private static void CleanDirectory(DirectoryInfo dInfo)
        {
            try
            {
                if (dInfo != null && dInfo.Exists)
                {
                    // Only files directly inside the folder are deleted; nested folders and their
                    // files stay. Setting attributes to Normal first lets read-only files be
                    // deleted.
                    foreach (FileInfo fInfo in dInfo.GetFiles())
                    {
                        fInfo.Attributes = FileAttributes.Normal;
                        fInfo.Delete();
                    }
                }
            }
            catch (Exception)
            {
                throw new Exception(Resources.IDS_ER_ENGINE_FILE_OPERATION);
            }
        }
    }
}
