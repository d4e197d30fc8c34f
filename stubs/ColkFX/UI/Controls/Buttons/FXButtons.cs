// Stand-in for the outside UI kit's buttons (ColkFx.UI.Controls.Buttons): the plain WPF controls, drawn with their default styles.
using System.Windows.Controls;

namespace ColkFx.UI.Controls.Buttons
{
    public class FXIconButton : Button
    {
    }

    public class FXTextButton : Button
    {
    }

    public class FXCheckBox : CheckBox
    {
    }
}
