using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WelmeVan
{
    /// <summary>
    /// Transparent overlay over the browser on the home page. It takes the mouse, the keys and the
    /// IME's composed text, which MainPage passes on to the page, so it is hit-testable, focusable
    /// and has the input method switched on.
    /// </summary>
    public class ProxyImmGrid : Grid
    {
        public ProxyImmGrid()
        {
            Background = Brushes.Transparent;
            Focusable = true;
            InputMethod.SetIsInputMethodEnabled(this, true);
            InputMethod.SetPreferredImeState(this, InputMethodState.DoNotCare);
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // Keys and text go to the focused element, so a click on the page gives it the focus.
            Focus();
            base.OnMouseDown(e);
        }
    }
}
