/*
 * Drives a real EffectClient against the program's EffectService over a named pipe and checks what
 * reaches each side. Connect builds the pipe pair and finishes the startup handshake. After that,
 * each test calls EffectService methods. The client's window work lands as text in Host.Calls,
 * which NextCall reads. Messages the client sends back land in _answers, which NextAnswer reads,
 * skipping other message types. Dispose stops the client before the server and removes the
 * per-test temp folder.
 */
using CydeRel;
using GalnoRel;
using NamedPipeWrapper;
using RalvaZa;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using WelmeVan;

namespace Tests
{
    /// <summary>
    /// The effect process's message handling (EffectClient) against the program's EffectService
    /// over the real pipe; the window work is recorded by a host in place of the window.
    /// </summary>
    public class EffectProcessTests : IDisposable
    {
        /// <summary>
        /// Turns every window operation into one formatted line, so a test can compare exact
        /// argument text. For example, SwitchEffect("x", 1) records "switch x 1".
        /// </summary>
        class Host : IEffectHost
        {
            /// <summary>
            /// The pipe thread adds calls and the test thread takes them with a timeout, so a
            /// blocking collection is needed here.
            /// </summary>
            public BlockingCollection<string> Calls = new BlockingCollection<string>();
            public void SwitchEffect(string strPath, int iReserve) => Calls.Add($"switch {strPath} {iReserve}");
            public void ShowConfig() => Calls.Add("config");
            public void ShowDesign() => Calls.Add("design");
            public void SaveConfig() => Calls.Add("saveconfig");
            public void LoadPlugin(string key, string path, string command, bool bPowerOn, bool isFloatWindow) => Calls.Add($"plugin {key} {path} {command} {bPowerOn} {isFloatWindow}");
            public void ShowPluginConfig(string key) => Calls.Add($"pluginconfig {key}");
            public void SwitchPluginConfig(string key, string path) => Calls.Add($"pluginswitch {key} {path}");
            public void SavePluginConfig(string key, string path) => Calls.Add($"pluginsave {key} {path}");
        }

        EffectService _service;
        NamedPipeServer<byte[]> _server;
        EffectClient _client;
        Host _host = new Host();
        /// <summary>
        /// Holds the decoded envelopes that the client sends to the service side, in arrival order.
        /// </summary>
        BlockingCollection<PrimaryProtocol> _answers = new BlockingCollection<PrimaryProtocol>();
        /// <summary>
        /// A fresh folder for each test instance. Nothing creates it here, so Dispose deletes it
        /// only if a test or the client made it.
        /// </summary>
        string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        /// <summary>
        /// EffectService.Start opens this server, but the same task and the message handler call
        /// MainVM, which cannot load without WPF: so the test opens it and joins EffectService's
        /// own connect handler, which sends Connected; the answers are read here. Then a client on
        /// the guid has to answer LoadedSuccend.
        /// </summary>
        void Connect(bool pluginFloat)
        {
            string guid = Guid.NewGuid().ToString("N");
            _service = new EffectService(guid);
            // The pipe name is the fixed prefix plus the guid, the same name EffectService.Run
            // serves in WelmeVanTests. EffectClient is given only the guid.
            _server = new NamedPipeServer<byte[]>("HYWalpper" + guid);
            // Binds the service's own connect handler by method name. If that method is renamed or
            // its signature changes, Delegate.CreateDelegate throws ArgumentException here.
            _server.ClientConnected += (ConnectionEventHandler<byte[], byte[]>)Delegate.CreateDelegate(typeof(ConnectionEventHandler<byte[], byte[]>), _service, "EffectPipeServer_ClientConnected");
            // Each raw message is a serialized PrimaryProtocol envelope. The payload inside it is
            // decoded later by NextAnswer.
            _server.ClientMessage += (c, m) => _answers.Add(Wup.WupHelper.ByteToResp<PrimaryProtocol>(m));
            _server.Start();
            // Points plugin-group saves into the temp folder, so Dispose cleans them up.
            _client = new EffectClient(guid, pluginFloat, _host) { sPluginGroupPath = Path.Combine(_dir, "groups") };
            _client.Start();
            _client.SetShown();
            // Consumes the handshake answer, so later NextAnswer calls begin after startup. If the
            // client never reports within 5 s, the assertion fails.
            NextAnswer<ReserveProtocol>(PrimaryPackType.LoadedSuccend);
        }

        string NextCall()
        {
            // Waits up to 5000 ms. A missing call fails the test with a message instead of hanging
            // it.
            Assert.True(_host.Calls.TryTake(out var call, 5000), "no call reached the host");
            return call;
        }

        /// <summary>
        /// The JceStruct and new() constraint lets ByteToResp create and fill a T from the
        /// envelope's vData bytes.
        /// </summary>
        T NextAnswer<T>(PrimaryPackType type) where T : Wup.Jce.JceStruct, new()
        {
            PrimaryProtocol answer;
            // Skips answers of other types (a design export elsewhere in the test run reaches every client).
            do
            {
                Assert.True(_answers.TryTake(out answer, 5000), "no answer reached the service");
            } while ((PrimaryPackType)answer.iUrl != type);
            return Wup.WupHelper.ByteToResp<T>(answer.vData.ToArray());
        }

        /// <summary>
        /// Null checks are needed because Connect may fail before _client or _server is assigned.
        /// The client stops before the server so its own pipe closes first.
        /// </summary>
        public void Dispose()
        {
            _client?.Stop();
            _server?.Stop();
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public void SwitchAndPluginLoadReachTheWindowAndTheProcessEndsWithThePipe()
        {
            // Passing true makes every LoadPlugin call record isFloatWindow as True.
            Connect(true);
            var ended = new ManualResetEventSlim();
            // Ended is hooked before anything can close the pipe, so the signal cannot be missed.
            _client.Ended += () => ended.Set();

            // The first argument is empty, and the host is expected to see the path with iReserve
            // 1.
            _service.SetNewEffect("", "c:\\img\\a.png");
            Assert.Equal("switch c:\\img\\a.png 1", NextCall());
            var clock = new LocalPluginItem { sIdentifyKey = "DefaultPluginModule_v1.0", sPackagePath = "C:\\Plugins", sModelName = "DefaultPluginModule.dll" };
            // An image is no config for the plugin: it gets an empty command.
            _service.RunPlugin(clock, true);
            // The empty command leaves two spaces between the dll path and "True True". The test
            // expects the dll path to be package path plus model name, lowercased.
            Assert.Equal("plugin DefaultPluginModule_v1.0 c:\\plugins\\defaultpluginmodule.dll  True True", NextCall());
            // A design's .cfg is.
            _service.SetNewEffect("", "c:\\designs\\d1\\config.cfg");
            Assert.Equal("switch c:\\designs\\d1\\config.cfg 1", NextCall());
            _service.RunPlugin(clock, true);
            // After the .cfg switch, the same plugin load carries that cfg path as its command.
            Assert.Equal("plugin DefaultPluginModule_v1.0 c:\\plugins\\defaultpluginmodule.dll c:\\designs\\d1\\config.cfg True True", NextCall());

            // Closing the server end of the pipe must make the client raise Ended within 5 s.
            _server.Stop();
            Assert.True(ended.Wait(5000));
        }

        [Fact]
        public void SavePluginGroupSavesRunningPluginsAndAnswersRefreshPluginGroup()
        {
            Connect(false);
            _service.RunPlugin(new LocalPluginItem { sIdentifyKey = "clock", sPackagePath = "C:\\p", sModelName = "clock.dll" }, true);
            _service.RunPlugin(new LocalPluginItem { sIdentifyKey = "snow", sPackagePath = "C:\\p", sModelName = "snow.dll" }, true);
            // Running "snow" again with false leaves it out of the saved list, which must hold
            // only "clock".
            _service.RunPlugin(new LocalPluginItem { sIdentifyKey = "snow", sPackagePath = "C:\\p", sModelName = "snow.dll" }, false);
            _service.SavePluginGroup("mine");

            var answer = NextAnswer<RefreshPluginGroup>(PrimaryPackType.RefreshPluginGroup);
            Assert.Equal(0, answer.iStaus);
            Assert.Equal("mine", answer.sKey);
            // The expected group folder is the plugin group path plus a backslash and the group
            // key.
            string dir = Path.Combine(_dir, "groups") + "\\mine";
            Assert.Equal(dir, answer.sPath);
            // Calls are not drained here, so the check searches a snapshot of every recorded call,
            // in any order.
            Assert.Contains($"pluginsave clock {dir}\\clock.cfg", _host.Calls.ToArray());
            // Read back as MonitorEffectInfo.SwitchPluginGroup reads it.
            var list = System.Text.Json.JsonSerializer.Deserialize<List<PluginLoadInfo>>(File.ReadAllText(answer.sPath + "\\pluginlist.cfg"));
            Assert.Equal("clock", Assert.Single(list).sKey);
            Assert.True(list[0].bPowerOn);
        }

        [Fact]
        public void SavePluginGroupFailureAnswersNegativeStatusWithReason()
        {
            Connect(false);
            // A plain file named "file" sits where a folder is needed. Creating a folder beneath
            // it then fails, and the save must report that failure.
            Directory.CreateDirectory(_dir);
            File.WriteAllText(Path.Combine(_dir, "file"), "a file where a folder should be");
            _client.sPluginGroupPath = Path.Combine(_dir, "file", "groups");
            _service.SavePluginGroup("mine");

            var answer = NextAnswer<RefreshPluginGroup>(PrimaryPackType.RefreshPluginGroup);
            // A failed save is expected to give a negative iStaus and a non-empty sInfo, not a
            // thrown exception.
            Assert.True(answer.iStaus < 0);
            Assert.False(string.IsNullOrEmpty(answer.sInfo));
        }

        /// <summary>
        /// Exports the design at &lt;dir&gt;\name\design.cfg and waits for its own RefreshDesign (every
        /// export of the test run reaches every live client).
        /// </summary>
        RefreshDesignProtocol ExportDesign(string name, bool bSavePlugin)
        {
            string path = Path.Combine(_dir, name, "design.cfg");
            // Raises the export on the shared EffectConfigEvent singleton, which the
            // shared-instance note above calls for.
            EffectConfigEvent.Instance.RefhreshDesign(path, new EffectDesign { sName = name, sEffectName = "VideoEffectModule_v1.0", sConfigFile = "config.cfg", lCreatTime = 42, bSavePlugin = bSavePlugin, iEnergyLevel = 1 });
            RefreshDesignProtocol design;
            do
            {
                design = NextAnswer<RefreshDesignProtocol>(PrimaryPackType.RefreshDesign);
            } while (design.strPath != path);
            return design;
        }

        [Fact]
        public void DesignExportArrivesAsRefreshDesignAndKeepsTheRunningPlugins()
        {
            Connect(false);
            _service.RunPlugin(new LocalPluginItem { sIdentifyKey = "clock", sPackagePath = "C:\\p", sModelName = "clock.dll" }, true);
            // Drains the plugin load, so the host queue holds nothing from before the export.
            Assert.StartsWith("plugin clock", NextCall());

            var design = ExportDesign("d1", true);
            Assert.Equal("d1", design.sName);
            Assert.Equal("VideoEffectModule_v1.0", design.sEffectName);
            Assert.Equal("config.cfg", design.sConfigFile);
            Assert.Equal(42, design.lCreatTime);
            Assert.True(design.bSavePlugin);
            Assert.Equal(1, design.iEnergyLevel);
            // Read back as MonitorEffectInfo.RunDesign reads it.
            var list = System.Text.Json.JsonSerializer.Deserialize<List<PluginLoadInfo>>(File.ReadAllText(Path.GetDirectoryName(design.strPath) + "\\plugin\\pluginList.cfg"));
            Assert.Equal("clock", Assert.Single(list).sKey);
            Assert.True(list[0].bPowerOn);

            design = ExportDesign("d2", false);
            // With bSavePlugin false, the export must not write a plugin list next to design.cfg.
            Assert.False(File.Exists(Path.GetDirectoryName(design.strPath) + "\\plugin\\pluginList.cfg"));
        }
    }
}
