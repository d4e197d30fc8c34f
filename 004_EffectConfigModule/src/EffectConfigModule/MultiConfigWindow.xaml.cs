// The config window of an effect: one control per config item, the multi-config sets and reset commands of
// EffectConfigInfo, the saved config files it rotates through, and saving the current settings as a design.
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using CydeRel;

namespace EffectConfigModule
{
    public partial class MultiConfigWindow : Window
    {
        /// <summary>
        /// The config this window edits, set by SetDataContext; the handlers below assume it has
        /// been set.
        /// </summary>
        EffectConfigInfo _effectConfig;

        public MultiConfigWindow()
        {
            InitializeComponent();
        }

        public void SetDataContext(EffectConfigInfo effectConfig)
        {
            // OnItemChanged writes into whatever config is current, so the previous config's items
            // are detached first, or their changes would land in the new one.
            Unhook();
            _effectConfig = effectConfig;
            foreach (var item in _effectConfig.items)
                item.PropertyChanged += OnItemChanged;
            DataContext = effectConfig;
            AutoSwitch.IsChecked = effectConfig.effectAutoSwitchConfig == 1;
        }

        /// <summary>A changed value goes into the set in use and on to the effect.</summary>
        void OnItemChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only value changes are forwarded.
            if (e.PropertyName != "itemValue")
                return;
            var item = (EffectConfigItem)sender;
            var value = item.GetValue();
            // In multi-config mode the value is also recorded in the set named by curConfigKey;
            // with no actValueChange set, the effect is not told.
            if (_effectConfig.isMultiConfigs)
                _effectConfig.SetMultiValue(_effectConfig.curConfigKey, item.key, value);
            _effectConfig.actValueChange?.Invoke(item.key, value);
        }

        void Unhook()
        {
            if (_effectConfig == null)
                return;
            foreach (var item in _effectConfig.items)
                item.PropertyChanged -= OnItemChanged;
        }

        protected override void OnClosed(EventArgs e)
        {
            // The config outlives the window, as ConfigEffectView reopens new windows on it, so
            // without unhooking every window ever opened would forward each change again.
            Unhook();
            base.OnClosed(e);
        }

        void SelectFile_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is its row's item; a cancelled dialog leaves the value
            // unchanged.
            var item = (EffectConfigItem)((FrameworkElement)sender).DataContext;
            var dialog = new Microsoft.Win32.OpenFileDialog();
            if (dialog.ShowDialog(this) == true)
                item.folderSelItem.value = dialog.FileName;
        }

        /// <summary>A button item sends its key to the effect.</summary>
        void ItemButton_Click(object sender, RoutedEventArgs e)
        {
            var item = (EffectConfigItem)((FrameworkElement)sender).DataContext;
            _effectConfig.actValueChange?.Invoke(item.key, item.GetValue());
        }

        void SaveDesign_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(DesignName.Text))
            {
                System.Windows.MessageBox.Show(this, "Enter a design name.");
                return;
            }
            // The folder is named "<effectName>_yyyyMMddHHmmss"; the typed design name is passed
            // to the save, not used for the folder.
            var folder = _effectConfig.effectName + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
            // The check box decides whether the running plugins are kept with the design.
            if (_effectConfig.isMultiConfigs)
                EffectConfigTool.SaveDesignMulti(_effectConfig, folder, DesignName.Text, DesignDesc.Text, bSavePlugin: SavePlugin.IsChecked == true);
            else
                EffectConfigTool.SaveDesign(_effectConfig, folder, DesignName.Text, DesignDesc.Text, bSavePlugin: SavePlugin.IsChecked == true);
            DesignState.Text = "Saved: " + PathHelp.GetDesignPath(folder);
        }

        /// <summary>The current settings as a new file in effectConfigFolder, saved as the effect's kind saves them.</summary>
        void SaveConfigFile_Click(object sender, RoutedEventArgs e)
        {
            // The file is named only by the time to the second, inside the effect's config folder.
            var path = Path.Combine(_effectConfig.effectConfigFolder, DateTime.Now.ToString("yyyyMMddHHmmss") + ".cfg");
            if (_effectConfig.isMultiConfigs)
                EffectConfigTool.SaveMultiConfig(_effectConfig, path);
            else
                EffectConfigTool.SaveConfig(_effectConfig, path);
            // Lists the new file so it appears in ConfigFiles.
            _effectConfig.AddConfigPath(path);
        }

        void LoadConfigFile_Click(object sender, RoutedEventArgs e)
        {
            // Entries are addressed by the index GetInnerCfgIndex gave them; with nothing selected
            // nothing happens.
            if (ConfigFiles.SelectedItem is EffectConfigFileInfo file)
                _effectConfig.SelectConfigPath(file.index, true);
        }

        void DeleteConfigFile_Click(object sender, RoutedEventArgs e)
        {
            if (!(ConfigFiles.SelectedItem is EffectConfigFileInfo file))
                return;
            try
            {
                _effectConfig.DeleteConfig(file.index);
            }
            catch (Exception ex)
            {
                // A failed delete is shown over this window instead of leaving the handler.
                System.Windows.MessageBox.Show(this, ex.Message);
            }
        }

        /// <summary>Starting needs a file in the list; the box shows whether the rotation runs.</summary>
        void AutoSwitch_Click(object sender, RoutedEventArgs e)
        {
            if (AutoSwitch.IsChecked == true)
                _effectConfig.StartSwtich();
            else
                _effectConfig.StopSwtich();
            // Reads the flag back instead of trusting the click, so a start that did not take
            // leaves the box unchecked.
            AutoSwitch.IsChecked = _effectConfig.effectAutoSwitchConfig == 1;
        }
    }

    /// <summary>Picks the template named "item" + the item's EffectConfigType; unknown kinds show nothing.</summary>
    public class ConfigItemTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var configItem = item as EffectConfigItem;
            var element = container as FrameworkElement;
            if (configItem == null || element == null)
                return null;
            // The cast makes the key use the enum member's name, or its digits for an undefined
            // typeIndex; TryFindResource searches up from the container and returns null when
            // nothing matches.
            return element.TryFindResource("item" + (EffectConfigType)configItem.typeIndex) as DataTemplate;
        }
    }
}
