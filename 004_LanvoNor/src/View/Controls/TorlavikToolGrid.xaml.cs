/*
 * Lays out a sequence of columns, each a sequence of objects, as grid cells. Each new value
 * rebuilds all column and row definitions and children, wrapping each object in a ContentControl
 * placed at its column and row. The row count equals the longest column, so shorter columns leave
 * empty cells at the bottom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LanvoNor.View.Controls
{
    /// <summary>
    /// Interaction logic for TorlavikToolGrid.xaml
    /// </summary>
    public partial class TorlavikToolGrid : Grid
    {
        public TorlavikToolGrid()
        {
            InitializeComponent();
        }

        #region ItemsSource: IEnumerable<IEnumerable<object>> - IEnumerable<IEnumerable> based source of UI child items
        /// <summary>
        /// Gets or sets the ItemsSource
        /// </summary>
        /// <value>Collection of items.</value>
        public IEnumerable<IEnumerable<object>> ItemSource
        {
            get { return (IEnumerable<IEnumerable<object>>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Identifies the ItemsSource dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.RegisterAttached("ItemSource",
                                        typeof(IEnumerable<IEnumerable<object>>),
                                        typeof(TorlavikToolGrid),
                                        new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnItemsSourcePropertyChanged)));

        /// <summary>
        /// Called when ItemsSource property changed.
        /// </summary>
        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;

            TorlavikToolGrid grd = d as TorlavikToolGrid;
            if (grd == null) return;

            lock (grd)
            {
                // Everything is cleared first, so assigning null leaves an empty grid.
                grd.ColumnDefinitions.Clear();
                grd.RowDefinitions.Clear();
                grd.Children.Clear();

                IEnumerable<IEnumerable<object>> itemLists = e.NewValue as IEnumerable<IEnumerable<object>>;

                if (itemLists != null)
                {
                    int ColumnsCount = 0;
                    int RowsCount = 0;

                    // The source must yield the same sequence on every enumeration, because Count
                    // and ElementAt walk it again on each call below.
                    ColumnsCount = itemLists.Count();

                    //select the longest column
                    for (int i = 0; i < ColumnsCount; i++)
                    {
                        IEnumerable<object> items = itemLists.ElementAt(i);
                        int rows = items.Count();
                        // For columns of 2, 4 and 3 items, RowsCount ends at 4, giving a 3-by-4
                        // grid.
                        if (rows > RowsCount)
                            RowsCount = rows;
                    }

                    for (int i = 0; i < ColumnsCount; i++)
                        grd.ColumnDefinitions.Add(new ColumnDefinition());
                    for (int i = 0; i < RowsCount; i++)
                        grd.RowDefinitions.Add(new RowDefinition());

                    for (int i = 0; i < ColumnsCount; i++)
                    {
                        IEnumerable<object> items = itemLists.ElementAt(i);

                        // RowsCount is reused as this column's length, so only that many cells are
                        // placed; in the example above, rows 2 and 3 of the first column stay
                        // empty.
                        RowsCount = items.Count();
                        for (int j = 0; j < RowsCount; j++)
                        {
                            object item = items.ElementAt(j);
                            ContentControl cc = new ContentControl();
                            // Grid.Column and Grid.Row position the wrapper; the item is its
                            // Content, so a UI element is shown directly and any other object goes
                            // through WPF content templating.
                            cc.SetValue(Grid.ColumnProperty, i);
                            cc.SetValue(Grid.RowProperty, j);
                            cc.Content = item;

                            grd.Children.Add(cc);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
