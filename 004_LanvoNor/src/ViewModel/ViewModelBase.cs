/*
 * Base class that raises PropertyChanged by property name for data binding.
 */
using System.ComponentModel;

namespace LanvoNor.ViewModel
{
    internal class ViewModelBase:INotifyPropertyChanged
    {
        #region Реализация интерфейса INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy keeps a handler removed on another thread from making the null check
            // stale.
            var handler=PropertyChanged;
            if (handler!=null)
            {
                handler(this,new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
