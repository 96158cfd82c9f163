using System.Windows;
using System.Windows.Controls;

namespace LanvoNor.View.Controls
{
    /// <summary>
    /// Tab item carrying a header next to its content.
    /// </summary>
    public class TorlavikTabControlItem : ContentControl
    {
        public TorlavikTabControlItem() { }

        #region Header: string
        /// <summary>
        /// Gets or sets the Header property.
        /// </summary>
        /// <value>UI header element.</value>
        public object Header
        {
            get { return (object)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Identifies the Header dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.RegisterAttached("Header",
                                        typeof(string),
                                        typeof(TorlavikTabControlItem),
                                        new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Called when Header property changed.
        /// </summary>
        private static void OnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion
    }
}
