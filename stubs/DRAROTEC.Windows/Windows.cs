// Stand-in for the shared DRAROTEC.* libraries (not to be had here): the WPF helpers this program
// calls.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Xceed.Wpf.DataGrid;

namespace DRAROTEC.Windows
{
    public static class WindowsUtility
    {
        /// <summary>
        /// The system's culture becomes the process's and, with bWpfLanguage, the language of the
        /// WPF elements (their bindings format with it).
        /// </summary>
        public static void SetCurrentCulture(bool bWpfLanguage)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture;
            if (bWpfLanguage)
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(culture.IetfLanguageTag)));
        }
    }

    public static class WindowsExtensions
    {
        public static void RaiseRoutedEvent(this UIElement element, RoutedEvent routedEvent)
        {
            element.RaiseEvent(new RoutedEventArgs(routedEvent, element));
        }

        /// <summary>
        /// Raises KeyDown for key on the element, as if the key were pressed on it.
        /// </summary>
        public static void RaiseKeyboardRoutedEvent(this UIElement element, Key key)
        {
            KeyEventArgs args = new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(element), Environment.TickCount, key);
            args.RoutedEvent = Keyboard.KeyDownEvent;
            element.RaiseEvent(args);
        }

        /// <summary>
        /// Centres the window on the work area once its layout is done.
        /// </summary>
        public static void CenterOnScreenAsync(this Window window)
        {
            window.Dispatcher.BeginInvoke(new Action(() =>
            {
                Rect area = SystemParameters.WorkArea;
                window.Left = area.Left + (area.Width - window.ActualWidth) / 2;
                window.Top = area.Top + (area.Height - window.ActualHeight) / 2;
            }));
        }

        public static void SetWindowStateAsync(this Window window, WindowState state)
        {
            window.Dispatcher.BeginInvoke(new Action(() => window.WindowState = state));
        }

        /// <summary>
        /// Copies the text to the clipboard; false, with the reason, when it is busy.
        /// </summary>
        public static bool ToClipboard(this string text, StringBuilder sbResMsg)
        {
            try
            {
                Clipboard.SetText(text);
                return true;
            }
            catch (ExternalException ex)
            {
                sbResMsg.Append(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Caps the grid's height at what the row leaves below the grid's top, so that the grid
        /// scrolls instead of growing the window.
        /// </summary>
        public static void BestHeightFitInGridRow(this DataGridControl grid, RowDefinition row)
        {
            Grid owner = row.Parent as Grid;
            if (owner == null || !grid.IsVisible)
                return;

            double top = grid.TranslatePoint(new Point(0, 0), owner).Y - row.Offset;
            grid.MaxHeight = Math.Max(0, row.ActualHeight - top);
        }

        public static void ClearSelectedItemsAsync(this DataGridControl grid, Window window)
        {
            window.Dispatcher.BeginInvoke(new Action(() => grid.SelectedItems.Clear()));
        }

        /// <summary>
        /// Turns off the tooltip of every row once the closing tooltip is gone.
        /// </summary>
        public static void DisableAllRowsToolTip(this DataGridControl grid, Window window)
        {
            window.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (object item in grid.Items)
                {
                    DependencyObject row = grid.ItemContainerGenerator.ContainerFromItem(item);
                    if (row != null)
                        ToolTipService.SetIsEnabled(row, false);
                }
            }));
        }
    }
}
