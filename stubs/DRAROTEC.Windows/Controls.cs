// Stand-in for the shared DRAROTEC.* libraries (not to be had here): the text boxes that refuse
// characters other than the ones they are for.
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace DRAROTEC.Windows.Controls.ExtendedControls
{
    /// <summary>
    /// Takes letters, digits and '+'.
    /// </summary>
    public class LettersNumbersTextBox : TextBox
    {
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!e.Text.All(c => char.IsLetterOrDigit(c) || c == '+'))
                e.Handled = true;
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // The space bar raises no text input in a TextBox.
            if (e.Key == Key.Space)
                e.Handled = true;
            base.OnPreviewKeyDown(e);
        }
    }

    /// <summary>
    /// Takes digits, and a '+' only at the start.
    /// </summary>
    public class NumericTextBox : LettersNumbersTextBox
    {
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            string strResult = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, e.Text);
            if (!strResult.Select((c, i) => char.IsDigit(c) || (c == '+' && i == 0)).All(bOk => bOk))
                e.Handled = true;
            base.OnPreviewTextInput(e);
        }
    }
}
