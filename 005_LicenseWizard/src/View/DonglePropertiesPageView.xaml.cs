/*
 * Code-behind for the dongle properties page. When a storyboard finishes, it pushes every text
 * box's current text inside mainGrid into its bound source. It then asks WPF to re-query whether
 * commands can execute. A recursive visual-tree walk collects all descendants, and a generic
 * filter keeps those of the requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace LicenseWizard.View
{
    public partial class DonglePropertiesPageView
    {
        public DonglePropertiesPageView()
        {
            InitializeComponent();
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            IEnumerable<TextBox> allTextBoxes = Descendants<TextBox>(mainGrid).Cast<TextBox>();
            foreach (TextBox textBox in allTextBoxes)
            {
                BindingExpression expression = textBox.GetBindingExpression(TextBox.TextProperty);
                expression.UpdateSource();
            }
            // Commands whose CanExecute depends on the newly pushed source values re-evaluate now
            // rather than on the next input event.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The walk is depth-first preorder: each child comes before its own descendants, so root
        /// with children A (child A1) and B yields A, A1, B, and the root itself is left out.
        /// </summary>
        private static IEnumerable<DependencyObject> Descendants(DependencyObject item)
        {
            List<DependencyObject> stuff = new List<DependencyObject>();
            int count = VisualTreeHelper.GetChildrenCount(item);
            for (int i = 0; i < count; i++)
            {
                DependencyObject current = VisualTreeHelper.GetChild(item, i);
                stuff.Add(current);
                stuff.AddRange(Descendants(current));
            }
            return stuff;
        }

        /// <summary>
        /// The filter uses a runtime `is T` test, so subclasses of T match too; the result stays
        /// typed as DependencyObject, which is why the caller uses Cast.
        /// </summary>
        private static IEnumerable<DependencyObject> Descendants<T>(DependencyObject item)
        {
            IEnumerable<DependencyObject> items = Descendants(item);
            return items.Where(i => i is T);
        }
    }
}
