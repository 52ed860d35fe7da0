// Stand-in for the Xceed DataGrid for WPF (not to be had here): the table view, with the members
// this program sets.
using System.Collections.ObjectModel;
using System.Windows;

namespace Xceed.Wpf.DataGrid.Views
{
    public class TableView
    {
        private readonly ObservableCollection<DataTemplate> m_FixedHeaders = new ObservableCollection<DataTemplate>();

        /// <summary>
        /// The stand-in has no fixed columns, so there is never a splitter to show.
        /// </summary>
        public bool ShowFixedColumnSplitter { get; set; }

        /// <summary>
        /// Templates shown, in order, between the column headers and the rows.
        /// </summary>
        public ObservableCollection<DataTemplate> FixedHeaders
        {
            get { return m_FixedHeaders; }
        }
    }
}
