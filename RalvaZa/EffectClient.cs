using CydeRel;
using GalnoRel;
using NamedPipeWrapper;
using RenvaNia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Wup.Jce;

namespace RalvaZa
{
    /// <summary>
    /// The window work a message asks for; the effect process does it on the window's thread.
    /// </summary>
    public interface IEffectHost
    {
        void SwitchEffect(string strPath, int iReserve);
        void ShowConfig();
        void ShowDesign();
        void SaveConfig();
        void LoadPlugin(string key, string path, string command, bool bPowerOn, bool isFloatWindow);
        void ShowPluginConfig(string key);
        void SwitchPluginConfig(string key, string path);
        void SavePluginConfig(string key, string path);
    }

    /// <summary>
    /// The effect process's end of the pipe HYWalpper&lt;guid&gt; (EffectService is the other): reads
    /// each message, hands the window work to the host, answers LoadedSuccend and
    /// RefreshPluginGroup, and forwards design exports as RefreshDesign.
    /// </summary>
    public class EffectClient
    {
        NamedPipeClient<byte[]> _client;
        IEffectHost _host;
        bool _pluginFloat;
        bool _bConnected;
        bool _bShown;
        bool _bLoadedSent;
        Dictionary<string, PluginLoadInfo> _plugins = new Dictionary<string, PluginLoadInfo>();

        /// <summary>
        /// Where plugin groups are saved, one folder per group, as MainVM reads them.
        /// </summary>
        public string sPluginGroupPath = AssistTools.Instance.GetAppdataPath("WelmeVan\\pluginGroup");

        /// <summary>
        /// Raised when the pipe closes.
        /// </summary>
        public event Action Ended;

        public EffectClient(string guid, bool pluginFloat, IEffectHost host)
        {
            _host = host;
            _pluginFloat = pluginFloat;
            _client = new NamedPipeClient<byte[]>("HYWalpper" + guid);
            _client.ServerMessage += OnServerMessage;
            _client.Disconnected += c => Ended?.Invoke();
            EffectConfigEvent.Instance.RefreshDesignEvent += OnRefreshDesign;
        }

        public void Start()
        {
            _client.Start();
        }

        public void Stop()
        {
            EffectConfigEvent.Instance.RefreshDesignEvent -= OnRefreshDesign;
            _client.Stop();
        }

        /// <summary>
        /// The effect is on the desktop: LoadedSuccend goes out once the program has said Connected.
        /// </summary>
        public void SetShown()
        {
            _bShown = true;
            SendLoaded();
        }

        void SendLoaded()
        {
            lock (_plugins)
            {
                if (!_bConnected || !_bShown || _bLoadedSent)
                {
                    return;
                }
                _bLoadedSent = true;
            }
            Send(new ReserveProtocol(), PrimaryPackType.LoadedSuccend);
        }

        void OnServerMessage(NamedPipeConnection<byte[], byte[]> connection, byte[] message)
        {
            try
            {
                PrimaryProtocol protocol = Wup.WupHelper.ByteToResp<PrimaryProtocol>(message);
                byte[] data = protocol.vData?.ToArray() ?? new byte[0];
                switch ((PrimaryPackType)protocol.iUrl)
                {
                    case PrimaryPackType.Connected:
                        _bConnected = true;
                        SendLoaded();
                        break;
                    case PrimaryPackType.SwitchEffect:
                        {
                            var req = Wup.WupHelper.ByteToResp<SwitchProtocol>(data);
                            _host.SwitchEffect(req.strPath, req.iReserve);
                            break;
                        }
                    case PrimaryPackType.Config:
                        _host.ShowConfig();
                        break;
                    case PrimaryPackType.ShowDesign:
                        _host.ShowDesign();
                        break;
                    case PrimaryPackType.SaveConfig:
                        _host.SaveConfig();
                        break;
                    case PrimaryPackType.PluginLoad:
                        {
                            var info = Wup.WupHelper.ByteToResp<PluginLoadInfo>(data);
                            // The effect's command is a config for the plugin only when it names one
                            // (a design's .cfg, as ConfigEffectView.Load tells them apart).
                            if (info.sCommand == null || !info.sCommand.EndsWith(".cfg", StringComparison.OrdinalIgnoreCase))
                            {
                                info.sCommand = "";
                            }
                            lock (_plugins)
                            {
                                if (info.bPowerOn)
                                    _plugins[info.sKey] = info;
                                else
                                    _plugins.Remove(info.sKey);
                            }
                            _host.LoadPlugin(info.sKey, info.sPath, info.sCommand, info.bPowerOn, _pluginFloat);
                            break;
                        }
                    case PrimaryPackType.PluginConfig:
                        _host.ShowPluginConfig(Wup.WupHelper.ByteToResp<PluginShowConfig>(data).sKey);
                        break;
                    case PrimaryPackType.PluginSwitch:
                        {
                            var req = Wup.WupHelper.ByteToResp<PluginSwitchConfig>(data);
                            _host.SwitchPluginConfig(req.sKey, req.sInfo);
                            break;
                        }
                    case PrimaryPackType.SavePluginGroup:
                        Send(SavePluginGroup(Wup.WupHelper.ByteToResp<SavePluginGroup>(data).sKey), PrimaryPackType.RefreshPluginGroup);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Writes the running plugins to &lt;group&gt;\pluginlist.cfg (the list SwitchPluginGroup reads)
        /// and has each save its config as &lt;group&gt;\&lt;key&gt;.cfg (the file PluginSwitch names).
        /// </summary>
        RefreshPluginGroup SavePluginGroup(string key)
        {
            var answer = new RefreshPluginGroup { sKey = key };
            try
            {
                string dir = sPluginGroupPath + "\\" + key;
                foreach (var it in WritePluginList(dir + "\\pluginlist.cfg"))
                {
                    _host.SavePluginConfig(it.sKey, dir + "\\" + it.sKey + ".cfg");
                }
                answer.sPath = dir;
            }
            catch (Exception ex)
            {
                answer.iStaus = -1;
                answer.sInfo = ex.Message;
            }
            return answer;
        }

        /// <summary>
        /// Writes the running plugins as the JSON list of PluginLoadInfo that SwitchPluginGroup and
        /// RunDesign read, and returns them.
        /// </summary>
        List<PluginLoadInfo> WritePluginList(string file)
        {
            List<PluginLoadInfo> plugins;
            lock (_plugins)
            {
                plugins = _plugins.Values.ToList();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(plugins));
            return plugins;
        }

        /// <summary>
        /// A design that keeps its plugins first gets the running ones in plugin\pluginList.cfg
        /// beside its design.cfg.
        /// </summary>
        void OnRefreshDesign(string designPath, EffectDesign design)
        {
            if (design.bSavePlugin)
            {
                try
                {
                    WritePluginList(Path.GetDirectoryName(designPath) + "\\plugin\\pluginList.cfg");
                }
                catch (Exception ex)
                {
                    LogHelper.LogError(ex.Message);
                }
            }
            design.strPath = designPath;
            Send(design, PrimaryPackType.RefreshDesign);
        }

        void Send(JceStruct jce, PrimaryPackType packType)
        {
            PrimaryProtocol protocol = new PrimaryProtocol
            {
                iUrl = (int)packType,
                sSecPck = jce.GetType().ToString(),
                vData = Wup.WupHelper.RespToBytes(jce).ToList()
            };
            _client.PushMessage(Wup.WupHelper.RespToBytes(protocol));
        }
    }
}
