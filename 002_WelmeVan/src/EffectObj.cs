/*
 * Runs an effect for one monitor in a separate RalvaZa.exe process and exchanges byte-array
 * messages with it over a named pipe. Start brings up the pipe server the first time it runs, then
 * RunEffectClient launches the client with host and display details as command-line arguments.
 * When the client connects, its connection is stored and a Connected packet is sent. If it
 * disconnects while _runing is set, the client is launched again. Outgoing requests are wrapped in
 * a PrimaryProtocol envelope, and incoming envelopes are dispatched on iUrl to the main view model
 * or to RunEffectSuccend; EffectCommand is a delegate-backed ICommand.
 */
using GalnoRel;
using RenvaNia;
using NamedPipeWrapper;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Wup.Jce;

namespace WelmeVan
{
    /// <summary>
    /// Each instance is bound to one guid, which names both its pipe and the mutex checked before a
    /// launch, and to one monitor index.
    /// </summary>
    public class EffectService
    {
        private string _guid = "";
        /// <summary>
        /// Passed to the client as is; Run(string, string) replaces a path that does not exist on
        /// disk with an empty string.
        /// </summary>
        private string _dllPath = "";
        private string _command = "";
        private int _iMonitorIndex;

        /// <summary>
        /// Invoked with 0 from the message handler when the client reports LoadedSuccend.
        /// </summary>
        public Action<int> RunEffectSuccend;

        /// <summary>
        /// Refreshed before each launch and passed to the client as an int argument.
        /// </summary>
        private IntPtr _moitorHwnd = IntPtr.Zero;

        /// <summary>
        /// Most recently launched client; Stop and the mutex loop kill it, and a launch that throws
        /// sets it to null.
        /// </summary>
        private Process _effectProcess;
        /// <summary>
        /// Id of this host process, sent as the client's first argument.
        /// </summary>
        long _processId;
        /// <summary>
        /// Set on connect and cleared on disconnect; IsPipeConnected reports it.
        /// </summary>
        bool _bPipeConnected;
        /// <summary>
        /// Recomputed before each launch and sent as the last argument; when it is 1, RunPlugin
        /// leaves _command out.
        /// </summary>
        int _pluginfloat;
        private const bool m_bSwicthEffectKillProcess = true;
        /// <summary>
        /// Created by the first Start and reused after that; StopServer stops it but does not clear
        /// this field, so a later Start does not create a new one.
        /// </summary>
        NamedPipeServer<byte[]> m_effectPipeServer;
        /// <summary>
        /// Null until a client connects and again after it disconnects; while null, ToSendClient
        /// sends nothing.
        /// </summary>
        NamedPipeConnection<byte[], byte[]> m_pipeConnection;
        /// <summary>
        /// Set by Run and cleared by Stop; the disconnect handler relaunches the client only while
        /// it is true.
        /// </summary>
        private bool _runing;
        bool _tryRuning;

        /// <summary>
        /// Captures the current process id once; nothing is started until Run.
        /// </summary>
        public EffectService(string guid, int moitorIndex = 0)
        {
            _guid = guid;
            _iMonitorIndex = moitorIndex;
            _processId = Process.GetCurrentProcess().Id;
        }
        /// <summary>
        /// A new path is stored with its command. If an effect is running, the client is restarted
        /// in the background: Stop, a 500 ms pause, then Run. If nothing is running, the path waits
        /// for the next Run. For the same path, only the command is sent to the live client as a
        /// SwitchEffect with iReserve 1. Exceptions in the restart are swallowed.
        /// </summary>
        public void SetNewEffect(string dllpath, string command = "")
        {
            if (_dllPath != dllpath)
            {
                _command = command;
                _dllPath = dllpath;
                Task.Run(() =>
                  {
                      try
                      {
                          if (_runing)
                          {
                              Stop();
                              Thread.Sleep(500);
                              Run();
                          }
                      }
                      catch
                      {

                      }
                  });
                return;
            }
            SwitchEffect(command, 1);
        }
        /// <summary>
        /// Calls Stop, which kills the client only if _runing is still set at collection time.
        /// </summary>
        ~EffectService()
        {
            Stop();
        }
        /// <summary>
        /// Starts with the stored path and command; a call while already running does nothing.
        /// </summary>
        public void Run()
        {
            //启动_effectProcess
            if (!_runing)
            {
                _runing = !_runing;
                Start();
            }
        }
        /// <summary>
        /// Like Run(), but takes a new path and command first. A changed path that is missing on
        /// disk is logged and replaced by an empty string, and the client is still launched. An
        /// unchanged path is not checked again.
        /// </summary>
        public void Run(string newDllPath, string command)
        {
            if (!_runing)
            {
                _runing = !_runing;
                if (_dllPath != newDllPath)
                {
                    _dllPath = newDllPath;
                    if (!File.Exists(newDllPath))
                    {
                        _dllPath = "";
                        LogHelper.LogError("找不到特效文件" + newDllPath);
                    }
                }
                _command = command;
                Start();
            }
        }
        /// <summary>
        /// Clears _runing before killing, so a disconnect raised by the kill finds it false and
        /// does not relaunch. Waits at most 3 s for exit, then logs. The pipe server stays up.
        /// </summary>
        public void Stop()
        {
            if (_runing)
            {
                _runing = false;
                _effectProcess?.Kill();
                _effectProcess?.WaitForExit(3000);
                LogHelper.LogInfo($"monitor={_iMonitorIndex},procId={_effectProcess?.Id},bKill={_effectProcess?.HasExited}, _dllPath={_dllPath}");
            }
        }

        /// <summary>
        /// Detaches the three handlers, then stops the server.
        /// </summary>
        public void StopServer()
        {
            if (m_effectPipeServer != null)
            {
                m_effectPipeServer.ClientConnected -= EffectPipeServer_ClientConnected;
                m_effectPipeServer.ClientDisconnected -= EffectPipeServer_ClientDisconnected;
                m_effectPipeServer.ClientMessage -= EffectPipeServer_ClientMessage;
                m_effectPipeServer.Stop();
                GC.Collect();
            }
        }

        public bool IsRuning()
        {
            return _runing;
        }
        public bool IsPipeConnected() { return _bPipeConnected; }
        /// <summary>
        /// Leaves _effectProcess set to the new process, or to null if any launch step threw.
        /// </summary>
        private void RunEffectClient()
        {
            // Both Start and the disconnect handler can call this, so the flag, checked and set
            // under a lock, keeps two launch attempts from overlapping.
            lock (this)
            {
                if (_tryRuning)
                    return;
                _tryRuning = true;
            }
            Mutex mutex = null;

            //第一重保险
            int counter = 0;
            while (counter < 3)
            {
                // The mutex named with this guid exists while an earlier client for this monitor
                // is still alive, so a new one is launched only once it is gone. Each pass kills
                // the tracked process or, if there is none or it has already exited, waits 2 s;
                // after 3 passes the loop gives up without launching.
                if (Mutex.TryOpenExisting("____MUTEX_RalvaZa_EXE_NAMEPIPE_" + _guid + "__", out mutex))
                {
                    // Only the mutex's existence matters here, so the handle is released at once.
                    mutex.Dispose();
                    // A live tracked process is killed; if it has exited or was never started,
                    // another holder owns the mutex, so the loop just waits.
                    if (!(_effectProcess?.HasExited ?? true))
                    {
                        _effectProcess?.Kill();
                        _effectProcess?.WaitForExit(1000);
                    }
                    else
                    {
                        Thread.Sleep(2000);
                    }
                    counter++;
                    LogHelper.LogInfo($"TryOpenExisting monitor={_iMonitorIndex}, procId={_effectProcess?.Id}, _dllPath={_dllPath}");
                }
                else
                {
                    try
                    {
                        if (MainVM.Instance.iPluginIndepType == 0)//插件
                        {
                            // For example, a path ending in WebEffectModule.dll gives 1, since the
                            // extension is dropped and case is ignored; any other file name gives
                            // 0. Modes other than 0 always give 1.
                            _pluginfloat = (string.Compare(Path.GetFileNameWithoutExtension(_dllPath), "webeffectmodule", true) == 0 || string.Compare(Path.GetFileNameWithoutExtension(_dllPath), "mpveffectmodule", true) == 0) ? 1 : 0;

                        }
                        else
                        {
                            _pluginfloat = 1;
                        }

                        // Handles are read on every launch, so a relaunch after a disconnect uses
                        // current values.
                        _moitorHwnd = MonitorToolFunction.Instance.GetMonitorHandle(_iMonitorIndex);
                        // ToInt32 throws if a handle does not fit in 32 bits; the catch below then
                        // counts that as a failed launch.
                        var wndHandler = DesktopWindowManger.Instance.WorkerwHandle.ToInt32();
                        var progHandler = DesktopWindowManger.Instance.ProgmanHandle.ToInt32();

                        // The arguments are positional: host pid, guid, effect path, monitor
                        // index, monitor handle, the two desktop handles, command and plugin flag.
                        // Null strings become empty so there are always nine. ArgumentList quotes
                        // each entry, so a path with spaces stays one argument.
                        var clientProcInfo = new ProcessStartInfo()
                        {
                            FileName = AppDomain.CurrentDomain.BaseDirectory + @"\RalvaZa.exe",
                            UseShellExecute = false,
                            ArgumentList =
                            {
                            string.Format("{0}",_processId),
                            _guid??"",
                            _dllPath??"",
                            string.Format("{0}", _iMonitorIndex),
                            string.Format("{0}", _moitorHwnd.ToInt32()),
                            string.Format("{0}", wndHandler),
                            string.Format("{0}", progHandler),
                            _command??"",
                            string.Format("{0}", _pluginfloat)
                            }
                        };
                        _effectProcess = Process.Start(clientProcInfo);
                        LogHelper.LogInfo($"monitor={_iMonitorIndex}, procId={_effectProcess?.Id}, _dllPath={_dllPath}, process={_effectProcess}");
                    }
                    catch
                    {
                        _effectProcess = null;
                        counter++;
                    }
                    // Leaves after one launch attempt, whether it succeeded or not; only the mutex
                    // branch loops.
                    break;
                }
            }
            // A failed launch leaves _effectProcess null; giving up leaves counter at 3.
            if (_effectProcess == null || counter >= 3)
            {
                LogHelper.LogError($"start process failed");
            }
            // Cleared once this attempt ends, so a later Start or disconnect can launch again.
            _tryRuning = false;
        }
        /// <summary>
        /// Runs on a thread-pool task. The server is created and started before the client is
        /// launched, so the pipe exists when the client tries to connect. Afterwards the view model
        /// is told the effect changed. Any exception is swallowed.
        /// </summary>
        internal void Start(string sKey = "")
        {
            //开启server -- 收到 loadsuccend
            //开启client -- 发送loadinfo
            Task.Run(() =>
            {
                try
                {
                    if (m_effectPipeServer == null)
                    {
                        // The guid makes the pipe name unique to this instance.
                        m_effectPipeServer = new NamedPipeServer<byte[]>("HYWalpper" + _guid);
                        m_effectPipeServer.ClientConnected += EffectPipeServer_ClientConnected;
                        m_effectPipeServer.ClientDisconnected += EffectPipeServer_ClientDisconnected;
                        m_effectPipeServer.ClientMessage += EffectPipeServer_ClientMessage;
                        m_effectPipeServer.Start();
                    }
                    RunEffectClient();
                    NotifyEffectChanged();
                }
                catch
                {

                }
            });
        }
        /// <summary>
        /// ShowConfig, ShowDesign and SaveConfigToDefault each send a request whose only payload is
        /// an empty ReserveProtocol.
        /// </summary>
        internal void ShowConfig()
        {
            ToSendClient(PrimaryPackType.Config);
        }

        internal void ShowDesign()
        {
            ToSendClient(PrimaryPackType.ShowDesign);
        }
        internal void SaveConfigToDefault()
        {
            ToSendClient(PrimaryPackType.SaveConfig);
        }
        /// <summary>
        /// Stores the path as _command, so a later relaunch or RunPlugin passes it along, then
        /// sends it. SetNewEffect passes iReserve 1; other callers get 0 by default.
        /// </summary>
        internal void SwitchEffect(string strPath, int iReserve = 0)
        {
            SwitchProtocol req = new SwitchProtocol
            {
                strPath = strPath,
                iReserve = iReserve
            };
            _command = strPath;
            ToSendClient(req, PrimaryPackType.SwitchEffect);
        }
        /// <summary>
        /// The connection is stored before the send because ToSendClient pushes through
        /// m_pipeConnection.
        /// </summary>
        void EffectPipeServer_ClientConnected(NamedPipeConnection<byte[], byte[]> connection)
        {
            try
            {
                _bPipeConnected = true;
                m_pipeConnection = connection;
                ToSendClient(PrimaryPackType.Connected);//主动要求发送一次应用数据
            }
            catch
            {

            }
        }
        /// <summary>
        /// Relaunches only while _runing is set; after Stop the flag is already false.
        /// </summary>
        void EffectPipeServer_ClientDisconnected(NamedPipeConnection<byte[], byte[]> connection)
        {
            try
            {
                m_pipeConnection = null;
                _bPipeConnected = false;
                if (_runing)
                {
                    RunEffectClient();
                }
            }
            catch
            {

            }

        }

        /// <summary>
        /// Each message is decoded as a PrimaryProtocol; iUrl selects the packet type, and for the
        /// refresh types vData holds the inner struct. Both refreshes clear _command, so a later
        /// relaunch starts without it. Unknown types and decode errors are ignored.
        /// </summary>
        void EffectPipeServer_ClientMessage(NamedPipeConnection<byte[], byte[]> connection, byte[] message)
        {
            try
            {
                PrimaryProtocol response = Wup.WupHelper.ByteToResp<PrimaryProtocol>(message);
                GalnoRel.PrimaryPackType pack = (GalnoRel.PrimaryPackType)response.iUrl;
                switch (pack)
                {
                    case PrimaryPackType.LoadedSuccend:
                        {
                            RunEffectSuccend?.Invoke(0);
                            break;
                        }
                    case PrimaryPackType.RefreshDesign:
                        {
                            RefreshDesignProtocol refresh = Wup.WupHelper.ByteToResp<RefreshDesignProtocol>(response.vData.ToArray());
                            _command = "";
                            NotifyRefreshDesign(refresh);
                            break;
                        }
                    case PrimaryPackType.RefreshPluginGroup:
                        {
                            RefreshPluginGroup refresh = Wup.WupHelper.ByteToResp<RefreshPluginGroup>(response.vData.ToArray());
                            _command = "";
                            NotifyRefreshPluginGroup(refresh);
                            break;
                        }
                }
            }
            catch
            {

            }

        }

        // MainVM's type holds WPF types; its calls stay in these methods so that the pipe handling
        // above is compiled and runs where WPF cannot load (the tests).
        static void NotifyEffectChanged() => MainVM.Instance.OnEffectChanged();
        static void NotifyRefreshDesign(RefreshDesignProtocol refresh) => MainVM.Instance?.RefreshDesign(refresh);
        static void NotifyRefreshPluginGroup(RefreshPluginGroup refresh) => MainVM.Instance?.RefreshPluginGroup(refresh);

        /// <summary>
        /// The envelope carries the type name and bytes of an empty ReserveProtocol. Serialization
        /// and push errors are swallowed.
        /// </summary>
        public void ToSendClient(PrimaryPackType packType)
        {
            try
            {
                ReserveProtocol reserved = new ReserveProtocol();
                PrimaryProtocol protocol = new PrimaryProtocol
                {
                    iUrl = (int)packType,
                    sSecPck = reserved.GetType().ToString(),
                    vData = Wup.WupHelper.RespToBytes(reserved).ToList()
                };
                m_pipeConnection?.PushMessage(Wup.WupHelper.RespToBytes(protocol));
            }
            catch
            {

            }
        }
        /// <summary>
        /// sSecPck holds the payload's runtime type name and vData its serialized bytes; the whole
        /// envelope is then serialized again for PushMessage.
        /// </summary>
        public void ToSendClient(JceStruct jce, PrimaryPackType packType)
        {
            try
            {
                PrimaryProtocol protocol = new PrimaryProtocol
                {
                    iUrl = (int)packType,
                    sSecPck = jce.GetType().ToString(),
                    vData = Wup.WupHelper.RespToBytes(jce).ToList()
                };
                m_pipeConnection?.PushMessage(Wup.WupHelper.RespToBytes(protocol));
            }
            catch
            {

            }
        }

        /// <summary>
        /// The path is lower-cased before sending. The current command is sent only when
        /// _pluginfloat, as computed at the last launch, is not 1.
        /// </summary>
        public void RunPlugin(LocalPluginItem pluginItem, bool run)
        {
            try
            {
                PluginLoadInfo info = new PluginLoadInfo
                {
                    sKey = pluginItem.sIdentifyKey,
                    sPath = pluginItem.GetPackageDllPath().ToLower(),
                };
                if (_pluginfloat != 1)
                {
                    info.sCommand = _command;
                }
                info.bPowerOn = run;
                ToSendClient(info, PrimaryPackType.PluginLoad);
            }
            catch
            {

            }
        }
        public void ShowPluginConfig(string key)
        {
            try
            {
                PluginShowConfig showConfig = new PluginShowConfig
                {
                    sKey = key
                };
                ToSendClient(showConfig, PrimaryPackType.PluginConfig);
            }
            catch
            {

            }
        }
        /// <summary>
        /// The config path is dir, a backslash, the key and .cfg; dir cfgs and key k1 give
        /// cfgs\k1.cfg.
        /// </summary>
        public void SwitchPluginConfig(string key, string dir)
        {
            try
            {
                PluginSwitchConfig switchConfig = new PluginSwitchConfig
                {
                    sKey = key,
                    sInfo = dir + "\\" + key + ".cfg"
                };
                ToSendClient(switchConfig, PrimaryPackType.PluginSwitch);
            }
            catch
            {

            }
        }

        /// <summary>
        /// As with ShowPluginConfig, only the key is sent, and errors are swallowed.
        /// </summary>
        public void SavePluginGroup(string key)
        {
            try
            {
                SavePluginGroup savePlugin = new SavePluginGroup
                {
                    sKey = key
                };
                ToSendClient(savePlugin, PrimaryPackType.SavePluginGroup);
            }
            catch
            {

            }
        }
    }

    #region EffectCommand
    /// <summary>
    /// CanExecute and Execute call the supplied delegates; without a canExecute delegate,
    /// CanExecute always returns true.
    /// </summary>
    public class EffectCommand : System.Windows.Input.ICommand
    {
        readonly Action<object> _executeCommand;
        readonly Func<object, bool> _canExecuteCommand;

        public event EventHandler CanExecuteChanged;


        public EffectCommand(Action<object> execute)
        {
            _executeCommand = execute;
        }


        public EffectCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _executeCommand = execute;
            _canExecuteCommand = canExecute;
        }


        public bool CanExecute(object parameter)
        {
            return _canExecuteCommand == null ? true : _canExecuteCommand(parameter);
        }

        public void Execute(object parameter)
        {
            // A null execute delegate makes Execute do nothing.
            _executeCommand?.Invoke(parameter);
        }

        /// <summary>
        /// CanExecuteChanged is raised only here, so callers must call this whenever the canExecute
        /// result may have changed.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            this.CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
    #endregion
}
