/*
 * Shows a set of selectable item headers plus one optional favorite item, and exposes the chosen
 * item and its content for bindings. The public dependency properties feed a private notifying
 * data context placed on the root panel: ItemsSource is copied into its Items, FavoriteItem is
 * rendered into its own panel with the header template, and SelectedIndex, the header list and the
 * favorite check box all write its SelectedItem, which also becomes SelectedContent. A shared
 * _selectionChanging flag keeps the list and check-box handlers from re-entering each other while
 * one of them changes the other's control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace LanvoNor.View.Controls
{
    /// <summary>
    /// Interaction logic for TorlavikTabControl.xaml
    /// </summary>
    public partial class TorlavikTabControl : UserControl
    {
        public TorlavikTabControl()
        {
            InitializeComponent();

            // Created after InitializeComponent because grdTabControl exists only then; the
            // context goes on the root DockPanel, not on the control, so the control keeps the
            // DataContext it inherits, and every callback below finds this state by casting
            // grdTabControl.DataContext.
            TorlavikTabControlDataContext dataContext = new TorlavikTabControlDataContext();
            grdTabControl.DataContext = dataContext;
        }

        #region ItemsSource: IEnumerable<object> - IEnumerable based source of UI child items
        /// <summary>
        /// Gets or sets the ItemsSource
        /// </summary>
        /// <value>Collection of items.</value>
        public IEnumerable<object> ItemsSource
        {
            get { return (IEnumerable<object>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Identifies the ItemsSource dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource",
                                        typeof(IEnumerable<object>),
                                        typeof(TorlavikTabControl),
                                        new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnItemsSourcePropertyChanged)));

        /// <summary>
        /// Called when ItemsSource property changed.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;

            TorlavikTabControl ctl = d as TorlavikTabControl;
            if (ctl == null) return;

            // The field is declared as a DockPanel, so the cast fails only if the field itself is
            // null.
            DockPanel grdRoot = ctl.grdTabControl as DockPanel;
            IEnumerable<object> items = e.NewValue as IEnumerable<object>;

            if (grdRoot == null) return;
            TorlavikTabControlDataContext dataContext = grdRoot.DataContext as TorlavikTabControlDataContext;
            if (dataContext == null) return;

            // Items are copied, not tracked: later changes to the source collection are not shown
            // unless a different collection instance is assigned.
            dataContext.Items.Clear();
            if (items != null)
            {
                foreach (object item in items)
                    dataContext.Items.Add(item);
                // Selects the first item, or null for an empty source; SelectedIndex is not
                // updated here and can still hold its earlier value.
                dataContext.SelectedItem = items.FirstOrDefault();
            }
        }
        #endregion

        #region SelectedIndex: int - index of the selected item in ItemsSource
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Defaults to -1, meaning no selection, and binds two-way by default so the index written
        /// back from itemsHeadersPanel_SelectionChanged reaches a bound source without Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex",
                                        typeof(int),
                                        typeof(TorlavikTabControl),
                                        new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnSelectedIndexPropertyChanged)));

        /// <summary>
        /// Shows the item at the new index; an index outside the items shows nothing.
        /// </summary>
        private static void OnSelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TorlavikTabControl ctl = d as TorlavikTabControl;
            TorlavikTabControlDataContext dataContext = ctl == null ? null : ctl.grdTabControl.DataContext as TorlavikTabControlDataContext;
            if (dataContext == null) return;

            // For example, with three items, index 1 selects the second item, while -1 or 3 both
            // give null.
            dataContext.SelectedItem = dataContext.Items.ElementAtOrDefault((int)e.NewValue);
        }
        #endregion

        #region Items: UIElementCollection - placeholder for UI child items
        /// <summary>
        /// Called when Items property changed.
        /// </summary>
        private static void OnItemsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;

            TorlavikTabControl ctl = d as TorlavikTabControl;
            if (ctl == null) return;

            if(ctl.ItemsSource != null)
                throw new Exception("Cannot set both items and item source");

            Panel grdRoot = ctl.grdTabControl as Panel;
            UIElementCollection uiChildren = e.NewValue as UIElementCollection;
        }
        #endregion

        #region FavoriteItem: object - custom favorite item
        /// <summary>
        /// Gets or sets the FavoriteItem
        /// </summary>
        /// <value>Favorite item.</value>
        public object FavoriteItem
        {
            get { return (object)GetValue(FavoriteItemProperty); }
            set { SetValue(FavoriteItemProperty, value); }
        }

        /// <summary>
        /// Identifies the FavoriteItem dependency property.
        /// </summary>
        public static readonly DependencyProperty FavoriteItemProperty =
            DependencyProperty.Register("FavoriteItem",
                                        typeof(object),
                                        typeof(TorlavikTabControl),
                                        new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnFavoriteItemPropertyChanged)));

        /// <summary>
        /// Called when FavoriteItem property changed.
        /// </summary>
        private static void OnFavoriteItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;

            TorlavikTabControl ctl = d as TorlavikTabControl;
            if (ctl == null) return;

            DockPanel grdRoot = ctl.grdTabControl;
            object favoriteItem = e.NewValue;

            TorlavikTabControlDataContext dataContext = grdRoot.DataContext as TorlavikTabControlDataContext;
            if (dataContext == null) return;

            // Kept in the data context as well as rendered below, so bindings on FavoriteItem see
            // the new value.
            dataContext.FavoriteItem = favoriteItem;

            Border favoritePanel = ctl.favoriteItemPanel;

            if (favoriteItem != null)
            {
                // The favorite is rendered with the same HeaderItemTemplate as the list headers;
                // the template is read only here, so a template assigned after the favorite does
                // not re-render it.
                ContentControl cc = new ContentControl();
                cc.ContentTemplate = ctl.HeaderItemTemplate;
                cc.Content = favoriteItem;

                favoritePanel.Child = cc;
            }
            else
                favoritePanel.Child = null;

        }
        #endregion
        #region HeaderItemTemplate: DataTemplate - UI child for headers
        /// <summary>
        /// Gets or sets the HeaderItemTemplate
        /// </summary>
        /// <value>Template of item headers.</value>
        public DataTemplate HeaderItemTemplate
        {
            get { return (DataTemplate)GetValue(HeaderItemTemplateProperty); }
            set { SetValue(HeaderItemTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the HeaderItemTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderItemTemplateProperty =
            DependencyProperty.RegisterAttached("HeaderItemTemplate",
                                        typeof(DataTemplate),
                                        typeof(TorlavikTabControl),
                                        new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnHeaderItemTemplatePropertyChanged)));

        /// <summary>
        /// Called when HeaderItemTemplate property changed.
        /// </summary>
        private static void OnHeaderItemTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;

            // Assumes d is a TorlavikTabControl; a null result here throws when a non-null
            // template is applied.
            TorlavikTabControl ctl = d as TorlavikTabControl;

            // A null template is not applied, so clearing HeaderItemTemplate leaves the header
            // list's previous template in place.
            if (e.NewValue != null)
                ctl.itemsHeadersPanel.ItemTemplate = (DataTemplate)e.NewValue;
        }
        #endregion

        /// <summary>
        /// Makes the favorite the selected item directly, without changing the check box or the
        /// list selection.
        /// </summary>
        private void favoriteItem_MouseUp(object sender, EventArgs e)
        {
            TorlavikTabControl tabControl = FindParent<TorlavikTabControl>(sender as FrameworkElement);
            if (tabControl != null)
            {
                DockPanel grdRoot = tabControl.grdTabControl;
                if (grdRoot == null) return;

                CheckBox checkBox = FindParent<CheckBox>(sender as FrameworkElement);

                TorlavikTabControlDataContext dataContext = grdRoot.DataContext as TorlavikTabControlDataContext;

                dataContext.SelectedItem = tabControl.FavoriteItem;
            }
        }

        /// <summary>
        /// Walks up the logical tree through FrameworkElement.Parent, returning the element itself
        /// when it already is a T; the walk ends with null at the root or at a parent that is not a
        /// FrameworkElement.
        /// </summary>
        private static T FindParent<T>(System.Windows.FrameworkElement fe) where T : class
        {
            if (fe is T) return fe as T;
            if (fe == null) return null;
            return FindParent<T>(fe.Parent as FrameworkElement);
        }

        /// <summary>
        /// Per-instance guard held while one handler changes the list or the check box, so the
        /// events that change raises return at once instead of looping.
        /// </summary>
        private bool _selectionChanging = false;
        private void itemsHeadersPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_selectionChanging) return;

            TorlavikTabControl tabControl = FindParent<TorlavikTabControl>(sender as FrameworkElement);
            if (tabControl != null)
            {
                DockPanel grdRoot = tabControl.grdTabControl;
                if (grdRoot == null) return;

                _selectionChanging = true;

                // Choosing a header unchecks the favorite, so the list and the favorite do not
                // both appear selected.
                CheckBox checkBox = tabControl.favoriteItemCheckBox;
                checkBox.IsChecked = false;

                TorlavikTabControlDataContext dataContext = grdRoot.DataContext as TorlavikTabControlDataContext;
                // Takes the first newly selected item; when the selection is only cleared,
                // AddedItems is empty and SelectedItem becomes null.
                dataContext.SelectedItem = e.AddedItems != null && e.AddedItems.Count > 0 ? e.AddedItems[0] : null;
                // SetCurrentValue writes the index without replacing a binding on SelectedIndex
                // and, through the two-way default, updates the bound source; its change callback
                // then sets SelectedItem again from Items at that index.
                tabControl.SetCurrentValue(SelectedIndexProperty, tabControl.itemsHeadersPanel.SelectedIndex);

                _selectionChanging = false;
            }
        }

        private void favoriteItem_Checked(object sender, RoutedEventArgs e)
        {
            if (_selectionChanging) return;

            TorlavikTabControl tabControl = FindParent<TorlavikTabControl>(sender as FrameworkElement);
            if (tabControl != null)
            {
                DockPanel grdRoot = tabControl.grdTabControl;
                if (grdRoot == null) return;

                _selectionChanging = true;

                ListBox lb = tabControl.itemsHeadersPanel;
                // Clearing the list selection happens under the guard, so
                // itemsHeadersPanel_SelectionChanged returns at once and does not reset
                // SelectedItem.
                lb.SelectedIndex = -1;

                CheckBox checkBox = tabControl.favoriteItemCheckBox;

                // If the box still reads unchecked, this only checks it; the Checked event that
                // raises returns early on the guard, so SelectedItem is set only when the box
                // already reads checked or indeterminate.
                if (checkBox.IsChecked == false)
                    checkBox.IsChecked = true;
                else
                {
                    TorlavikTabControlDataContext dataContext = grdRoot.DataContext as TorlavikTabControlDataContext;
                    dataContext.SelectedItem = tabControl.FavoriteItem;
                }

                _selectionChanging = false;
            }
        }

        /// <summary>
        /// Holds the control's view state; every setter raises PropertyChanged without comparing
        /// old and new values, so assigning the same value still notifies bindings.
        /// </summary>
        private class TorlavikTabControlDataContext : INotifyPropertyChanged
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                OnPropertyChanged("FavoriteItem");
            }

            #region FavoriteItem: object - custom favorite item
            private object _favoriteItem = null;
            /// <summary>
            /// Gets or sets the FavoriteItem
            /// </summary>
            /// <value>Favorite item.</value>
            public object FavoriteItem
            {
                get { return _favoriteItem; }
                set
                {
                    _favoriteItem = value;
                    OnPropertyChanged("FavoriteItem");
                }
            }
            #endregion

            #region Items: ObservableCollection<object> - UI child items
            private ObservableCollection<object> _items = null;
            /// <summary>
            /// Gets or sets the Items
            /// </summary>
            /// <value>Collection of items.</value>
            public ObservableCollection<object> Items
            {
                // Created on first read and never replaced, so a binding to Items keeps the same
                // collection that OnItemsSourcePropertyChanged clears and refills.
                get { return _items ?? (_items = new ObservableCollection<object>()); }
            }
            #endregion

            #region SelectedItem: object
            private object _selectedItem;
            /// <summary>
            /// Gets or sets the SelectedItem
            /// </summary>
            /// <value>Selected item.</value>
            public object SelectedItem
            {
                get { return _selectedItem; }
                set
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");

                    // Each SelectedItem assignment also sets SelectedContent, after the
                    // SelectedItem notification, so handlers of that notification still read the
                    // previous content.
                    SelectedContent = value;
                }
            }
            #endregion
            #region SelectedContent: object
            private object _selectedContent;
            /// <summary>
            /// Gets or sets the SelectedContent
            /// </summary>
            /// <value>Selected Content.</value>
            public object SelectedContent
            {
                get { return _selectedContent; }
                set
                {
                    _selectedContent = value;
                    OnPropertyChanged("SelectedContent");
                }
            }
            #endregion
        }
    }
}
