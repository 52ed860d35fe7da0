// Stand-in for the Xceed DataGrid for WPF (not to be had here): the filter row of a table view's
// fixed headers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Xceed.Wpf.DataGrid
{
    /// <summary>
    /// A text box under each column of the grid that shows it: the grid keeps the rows whose cell
    /// contains, case aside, what is typed in every box.
    /// </summary>
    public class FilterRow : StackPanel
    {
        private DataGridControl m_Grid;

        public FilterRow()
        {
            Orientation = Orientation.Horizontal;
            Loaded += delegate { Attach(); };
        }

        private void Attach()
        {
            if (m_Grid != null)
                return;

            DependencyObject parent = VisualTreeHelper.GetParent(this);
            while (parent != null && !(parent is DataGridControl))
                parent = VisualTreeHelper.GetParent(parent);

            m_Grid = parent as DataGridControl;
            if (m_Grid == null)
                return;

            m_Grid.Columns.CollectionChanged += delegate { Rebuild(); };
            Rebuild();
        }

        private void Rebuild()
        {
            Children.Clear();
            foreach (DataGridColumn column in m_Grid.Columns)
            {
                TextBox box = new TextBox { Tag = column.SortMemberPath };
                box.SetBinding(WidthProperty, new Binding("ActualWidth") { Source = column });
                box.TextChanged += delegate { ApplyFilter(); };
                Children.Add(box);
            }
            ApplyFilter();
        }

        private void ApplyFilter()
        {
            List<TextBox> boxes = Children.OfType<TextBox>()
                .Where(box => box.Text.Length > 0 && ((string)box.Tag).Length > 0).ToList();

            // A DataTable's rows are shown through a DataView, which filters by expression.
            DataView view = m_Grid.ItemsSource as DataView;
            if (view != null)
            {
                view.RowFilter = string.Join(" AND ", boxes.Select(box =>
                    "CONVERT([" + ((string)box.Tag).Replace("]", @"\]") + "], 'System.String') LIKE '%" + EscapeLike(box.Text) + "%'"));
            }
            else if (m_Grid.Items.CanFilter)
            {
                m_Grid.Items.Filter = (boxes.Count == 0) ? null : (Predicate<object>)(item => boxes.All(box =>
                {
                    PropertyDescriptor property = TypeDescriptor.GetProperties(item)[(string)box.Tag];
                    object value = (property != null) ? property.GetValue(item) : null;
                    return value != null && value.ToString().IndexOf(box.Text, StringComparison.CurrentCultureIgnoreCase) >= 0;
                }));
            }
        }

        /// <summary>
        /// The text as a literal inside a LIKE pattern: wildcards and brackets in brackets, quotes
        /// doubled.
        /// </summary>
        private static string EscapeLike(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if ("*%[]".IndexOf(c) >= 0)
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
