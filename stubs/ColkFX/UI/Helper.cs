// Stand-in for the outside UI kit's UI-thread helper (ColkFx.UI).
using System;
using System.Windows;

namespace ColkFx.UI
{
    public static class Helper
    {
        public static void InvokeOnUIAsync(Action action)
        {
            Application.Current?.Dispatcher.InvokeAsync(action);
        }
    }
}
