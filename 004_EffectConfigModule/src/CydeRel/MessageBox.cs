// The message box the config code shows its errors in: the WPF one, reached through this method so that the
// saving methods which show it in their catch blocks load WPF only when they show it, and so run where WPF
// cannot (the tests on Linux).
namespace CydeRel
{
    static class MessageBox
    {
        public static void Show(string text)
        {
            System.Windows.MessageBox.Show(text);
        }
    }
}
