/*
 * Runs one desktop effect as its own process. After checking for nine arguments it takes a mutex
 * named with the guid, sets up logging, the desktop window handles and the monitor data, then runs
 * a WPF application that ends only on an explicit shutdown. EffectClient passes incoming commands
 * to WindowHost, which queues each one on the effect window's dispatcher. The application shuts
 * down when the client raises Ended, or when the host process exits or cannot be found, and only
 * then does client.Stop run. On Startup the window is put on the desktop before the effect is set
 * and the client is told it is shown.
 */
using RenvaNia;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using WelmeVan;

namespace RalvaZa
{
    /// <summary>
    /// RalvaZa.exe, the effect process EffectService starts with 9 arguments: host pid, guid,
    /// effect dll, monitor index, monitor handle, WorkerW, Progman, command, pluginfloat.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 9)
            {
                return 1;
            }
            int hostPid = int.Parse(args[0]);
            string guid = args[1];
            string dllPath = args[2];
            int monitorIndex = int.Parse(args[3]);
            string command = args[7];
            // Only the exact text "1" turns floating plugins on; "true" or "01" give false.
            bool pluginFloat = args[8] == "1";

            // Held while this process lives; EffectService waits for it to go before a relaunch.
            using var mutex = new Mutex(true, "____MUTEX_RalvaZa_EXE_NAMEPIPE_" + guid + "__");
            LogHelper.SetLogName("RalvaZa_" + monitorIndex);
            // The WorkerW and Progman handles arrive as decimal text and go through int, so each
            // value must fit in 32 bits or int.Parse throws.
            DesktopWindowManger.Instance.InitData(new IntPtr(int.Parse(args[5])), new IntPtr(int.Parse(args[6])));
            MonitorToolFunction.Instance.RefreshMonitor();

            var app = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            var window = new DefaultEffectWindow(guid, monitorIndex);
            var client = new EffectClient(guid, pluginFloat, new WindowHost(window));
            // Shutdown is queued to the app's dispatcher because end is also called from the
            // Task.Run thread below, not only from the UI thread.
            Action end = () => app.Dispatcher.InvokeAsync(app.Shutdown);
            client.Ended += end;
            Task.Run(() =>
            {
                // A pid that no longer exists makes GetProcessById throw; the empty catch lets end
                // run anyway, so the effect quits along with its host.
                try
                {
                    Process.GetProcessById(hostPid).WaitForExit();
                }
                catch
                {
                }
                end();
            });
            app.Startup += (s, e) =>
            {
                MonitorToolFunction.Instance.SetWindowToDeskTop(window, monitorIndex);
                window.SetEffect(dllPath, command);
                client.SetShown();
            };
            // Commands that arrive before app.Run starts pumping wait in the window's dispatcher
            // queue until the loop runs.
            client.Start();
            app.Run();
            client.Stop();
            return 0;
        }
    }

    /// <summary>
    /// Does each message's window work on the window's thread.
    /// </summary>
    class WindowHost : IEffectHost
    {
        DefaultEffectWindow _window;

        public WindowHost(DefaultEffectWindow window)
        {
            _window = window;
        }

        /// <summary>
        /// InvokeAsync returns at once, so the client's thread never waits for the window work,
        /// unlike SavePluginConfig below.
        /// </summary>
        void Do(Action act)
        {
            _window.Dispatcher.InvokeAsync(act);
        }

        public void SwitchEffect(string strPath, int iReserve) => Do(() => _window.SwitchEffect(strPath, iReserve));
        public void ShowConfig() => Do(_window.ShowConfig);
        public void ShowDesign() => Do(_window.ShowDesign);
        public void SaveConfig() => Do(_window.SaveConfigToDefault);
        public void LoadPlugin(string key, string path, string command, bool bPowerOn, bool isFloatWindow) => Do(() => _window.LoadPlugin(key, path, command, bPowerOn, isFloatWindow));
        public void ShowPluginConfig(string key) => Do(() => _window.ShowPluginConfig(key));
        public void SwitchPluginConfig(string key, string path) => Do(() => _window.SwitchPluginConfig(key, path));
        // Waits, so the configs are written before the group is announced.
        public void SavePluginConfig(string key, string path) => _window.Dispatcher.Invoke(() => _window.SavePluginConfig(key, path));
    }
}
