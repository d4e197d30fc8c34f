/*
 * Holds a monitor entry's display name and checked flag as view-model properties for binding.
 */
using ColkFx.UI;
using Newtonsoft.Json;

namespace WelmeVan
{
    public class MonitorItem : ViewModelBase
    {
        private string _sMonitorName = "显示器1";

        public string sMonitorName
        {
            get => _sMonitorName;
            // Writes through the base Set helper, passing the property name along with the backing
            // field.
            set => Set(nameof(sMonitorName), ref _sMonitorName, value);
        }

        private bool _bItemChecked = false;

        public bool bItemChecked
        {
            get => _bItemChecked;
            set => Set(nameof(bItemChecked), ref _bItemChecked, value);
        }
    }
}
