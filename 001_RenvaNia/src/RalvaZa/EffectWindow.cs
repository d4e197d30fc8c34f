/*
 * A WPF window base class whose virtual effect methods, from loading and switching an effect to
 * showing or saving its configuration, all have empty bodies here.
 */
using System.Windows;

namespace RalvaZa {
    public class EffectWindow : Window {
        public EffectWindow() {
        }

        ~EffectWindow() {
        }

        public virtual void SetEffect(string dllPath) {
        }
        public virtual void SwitchEffect(string strPath, int iReserve) {

        }
        public virtual void Start() {
        }
        public virtual void Stop() {
        }
        public virtual void ShowConfig() {
        }
        public virtual void ShowDesign() {
        }
        public virtual void SaveConfigToDefault() {
        }
    }
}
