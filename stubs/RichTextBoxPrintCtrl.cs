// Stand-in for the RichTextBoxPrintCtrl control library (a RichTextBox that can print), which no
// package registry serves. The project calls only RichTextBox members on it, so it adds none.
namespace RichTextBoxPrintCtrl
{
    public class RichTextBoxPrintCtrl : System.Windows.Forms.RichTextBox
    {
    }
}
