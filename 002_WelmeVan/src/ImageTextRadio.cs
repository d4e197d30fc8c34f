using System.Windows.Controls;

namespace WelmeVan
{
    /// <summary>
    /// Option button of the settings window; the buttons of one panel form one choice.
    /// </summary>
    public class ImageTextRadio : RadioButton
    {
    }
}
