// Stand-in for the Xceed DataGrid for WPF (not to be had here): only the members this program
// calls, built on WPF's own DataGrid.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Xceed.Wpf.DataGrid.Views;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/datagrid", "Xceed.Wpf.DataGrid")]
[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/datagrid", "Xceed.Wpf.DataGrid.Views")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Xceed.Wpf.DataGrid
{
    public delegate void DataGridSelectionChangedEventHandler(object sender, DataGridSelectionChangedEventArgs e);
    public delegate void CancelRoutedEventHandler(object sender, CancelRoutedEventArgs e);
    public delegate void DataGridItemEventHandler(object sender, DataGridItemEventArgs e);

    public class DataGridSelectionChangedEventArgs : EventArgs
    {
    }

    public class CancelRoutedEventArgs : RoutedEventArgs
    {
        public bool Cancel { get; set; }
    }

    public class DataGridItemEventArgs : EventArgs
    {
        public DataGridItemEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; private set; }
    }

    public class DataGridException : Exception
    {
        public DataGridException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The stand-in holds no licence: every key is refused.
    /// </summary>
    public static class Licenser
    {
        public static string LicenseKey
        {
            set { throw new LicenseException(typeof(DataGridControl), null, "Licenza del DataGrid non valida."); }
        }
    }

    /// <summary>
    /// The row container of the grid, so that a style can target it.
    /// </summary>
    public class DataRow : DataGridRow
    {
    }

    /// <summary>
    /// The editing context of the grid's current row.
    /// </summary>
    public class DataGridContext
    {
        private readonly DataGridControl m_Grid;

        internal DataGridContext(DataGridControl grid)
        {
            m_Grid = grid;
        }

        /// <summary>
        /// Commits the row in edit; a row that fails its validation stays in edit and throws.
        /// </summary>
        public void EndEdit()
        {
            if (!m_Grid.CommitEdit(DataGridEditingUnit.Row, true))
                throw new DataGridException("La riga contiene valori non validi.");
        }
    }

    /// <summary>
    /// Raises EditCommitted for each row that a grid bound to it commits.
    /// </summary>
    public class DataGridCollectionViewSource : CollectionViewSource
    {
        public event DataGridItemEventHandler EditCommitted;

        internal void OnEditCommitted(object item)
        {
            EditCommitted?.Invoke(this, new DataGridItemEventArgs(item));
        }
    }

    public class DataGridControl : System.Windows.Controls.DataGrid
    {
        static DataGridControl()
        {
            // Themes/Generic.xaml gives the grid room for the view's fixed headers.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridControl), new FrameworkPropertyMetadata(typeof(DataGridControl)));
        }

        public DataGridControl()
        {
            CurrentContext = new DataGridContext(this);
        }

        public new event DataGridSelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Raised by the Delete key (the DataGrid's delete command); the selected items are
        /// removed unless a handler cancels it.
        /// </summary>
        public event CancelRoutedEventHandler DeletingSelectedItems;

        public bool AutoCreateColumns
        {
            get { return AutoGenerateColumns; }
            set { AutoGenerateColumns = value; }
        }

        public bool ReadOnly
        {
            get { return IsReadOnly; }
            set { IsReadOnly = value; }
        }

        public TableView View { get; set; }

        public DataGridContext CurrentContext { get; private set; }

        public bool IsBeingEdited
        {
            get
            {
                IEditableCollectionView items = Items;
                return items.IsEditingItem || items.IsAddingNew;
            }
        }

        /// <summary>
        /// True when the current row, or the cell editor that has the focus, fails its validation.
        /// </summary>
        public bool HasValidationError
        {
            get
            {
                DependencyObject row = ItemContainerGenerator.ContainerFromItem(CurrentItem);
                DependencyObject editor = Keyboard.FocusedElement as DependencyObject;
                return (row != null && Validation.GetHasError(row)) || (editor != null && Validation.GetHasError(editor));
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataRow();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectionChanged?.Invoke(this, new DataGridSelectionChangedEventArgs());
        }

        protected override void OnExecutedDelete(ExecutedRoutedEventArgs e)
        {
            CancelRoutedEventArgs args = new CancelRoutedEventArgs();
            DeletingSelectedItems?.Invoke(this, args);
            if (args.Cancel)
                e.Handled = true;
            else
                base.OnExecutedDelete(e);
        }

        protected override void OnRowEditEnding(DataGridRowEditEndingEventArgs e)
        {
            base.OnRowEditEnding(e);
            if (e.Cancel || e.EditAction != DataGridEditAction.Commit)
                return;

            Binding binding = BindingOperations.GetBinding(this, ItemsSourceProperty);
            DataGridCollectionViewSource source = (binding != null) ? binding.Source as DataGridCollectionViewSource : null;
            if (source != null)
                source.OnEditCommitted(e.Row.Item);
        }
    }
}
