/*
 * Pairs one of the available wizard tasks with its display name and picture. Both come from the
 * resources when the item is built, and the picture is converted into a WPF image on demand.
 */
using System;
using System.Drawing;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows;

using ResourcesPattern = LicenseWizard.Properties.Resources;

namespace LicenseWizard.Model
{
    internal class TaskItem
    {
        public TaskItem(EAvailableTasks task)
        {
            Task = task;

            // Each of the five handled tasks gets its own bitmap and name; any other value leaves
            // _image and TaskName null.
            switch (Task)
            {
                case EAvailableTasks.eOverProtect:
                    _image = ResourcesPattern.Task_OverProtect;
                    TaskName = ResourcesPattern.IDS_VIEW_PAGE_TASK_SELECT_NAME_OVERPROTECT;
                    break;
                case EAvailableTasks.eReplication:
                    _image = ResourcesPattern.Task_Replication;
                    TaskName = ResourcesPattern.IDS_VIEW_PAGE_TASK_SELECT_NAME_REPLICATION;
                    break;
                case EAvailableTasks.eUpdate:
                    _image = ResourcesPattern.Task_Update;
                    TaskName = ResourcesPattern.IDS_VIEW_PAGE_TASK_SELECT_NAME_UPDATE;
                    break;
                case EAvailableTasks.eCreateCopy:
                    _image = ResourcesPattern.Task_CreateCopy;
                    TaskName = ResourcesPattern.IDS_VIEW_PAGE_TASK_SELECT_NAME_CREATE_COPY;
                    break;
                case EAvailableTasks.eOpenEdit:
                    _image = ResourcesPattern.Task_OpenEdit;
                    TaskName = ResourcesPattern.IDS_VIEW_PAGE_TASK_SELECT_NAME_OPEN_EDIT;
                    break;
            }
        }

        public EAvailableTasks Task
        {
            get;
            private set;
        }

        public string TaskName
        {
            get;
            private set;
        }

        /// <summary>
        /// Each read builds a new BitmapSource from a fresh GDI bitmap handle, so two reads never
        /// return the same object. With a null _image this throws NullReferenceException.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapSource TaskPicture
        {
            get 
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                    _image.GetHbitmap(),
                    IntPtr.Zero, 
                    Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
        }

        /// <summary>
        /// Set only by the constructor and read only by TaskPicture.
        /// </summary>
        private System.Drawing.Bitmap _image;
    }
}
