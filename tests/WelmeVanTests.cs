/*
 * Exercises WelmeVan code that runs without WPF. EffectService is tested from the pipe client's
 * side: Connected comes first, each service call then arrives as one typed envelope in call order,
 * and a LoadedSuccend sent back raises RunEffectSuccend. The other tests cover LocalPluginItem's
 * dll path for each resource kind, and EffectPluginMgr loading a copied test assembly by path and
 * caching it by lowercased path. They also cover GitSync accepting a git address only as http
 * unless the default one is used.
 */
using GalnoRel;
using NamedPipeWrapper;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using WelmeVan;
using WelmeVan.ViewModel;

namespace Tests
{
    /// <summary>
    /// The program's classes that run without WPF: the effect service's pipe, the background
    /// settings file, plugin paths, the plugin loader and the git address rule.
    /// </summary>
    public class WelmeVanTests
    {
        [Fact]
        public void EffectServicePipeSendsConnectedAndCommandsAndReportsLoadedSuccend()
        {
            string guid = Guid.NewGuid().ToString("N");
            var service = new EffectService(guid);
            var loaded = new ManualResetEventSlim();
            service.RunEffectSuccend += code => loaded.Set();
            var received = new BlockingCollection<PrimaryProtocol>();
            var client = new NamedPipeClient<byte[]>("HYWalpper" + guid);
            client.ServerMessage += (c, m) => received.Add(Wup.WupHelper.ByteToResp<PrimaryProtocol>(m));
            try
            {
                // Run opens the server. The client then connects and waits up to 10 s.
                service.Run();
                client.Start();
                Assert.True(client.WaitForConnection(10000));
                // Unlike NextAnswer in EffectProcessTests, this fails on any unexpected type, so
                // it also checks message order.
                PrimaryProtocol Next(PrimaryPackType type)
                {
                    Assert.True(received.TryTake(out var p, 5000), "nothing arrived for " + type);
                    Assert.Equal(type, (PrimaryPackType)p.iUrl);
                    return p;
                }
                Next(PrimaryPackType.Connected);

                // The same effect path as now (none) switches the running effect with iReserve 1.
                service.SetNewEffect("", "c:\\wallpaper\\a.jpg");
                var sw = Wup.WupHelper.ByteToResp<SwitchProtocol>(Next(PrimaryPackType.SwitchEffect).vData.ToArray());
                Assert.Equal("c:\\wallpaper\\a.jpg", sw.strPath);
                Assert.Equal(1, sw.iReserve);

                service.RunPlugin(new LocalPluginItem { sIdentifyKey = "Clock_v1", sPackagePath = "D:\\Plugins\\Clock", sModelName = "Clock.dll" }, false);
                var load = Wup.WupHelper.ByteToResp<PluginLoadInfo>(Next(PrimaryPackType.PluginLoad).vData.ToArray());
                Assert.Equal("Clock_v1", load.sKey);
                // "D:\Plugins\Clock" plus "Clock.dll" is expected to arrive as
                // "d:\plugins\clock\clock.dll".
                Assert.Equal("d:\\plugins\\clock\\clock.dll", load.sPath);
                Assert.False(load.bPowerOn);

                service.ShowPluginConfig("Clock_v1");
                Assert.Equal("Clock_v1", Wup.WupHelper.ByteToResp<PluginShowConfig>(Next(PrimaryPackType.PluginConfig).vData.ToArray()).sKey);
                service.SavePluginGroup("evening");
                Assert.Equal("evening", Wup.WupHelper.ByteToResp<SavePluginGroup>(Next(PrimaryPackType.SavePluginGroup).vData.ToArray()).sKey);

                // Builds the same envelope the client side would send. ReserveProtocol is an empty
                // payload.
                var done = new PrimaryProtocol { iUrl = (int)PrimaryPackType.LoadedSuccend, vData = Wup.WupHelper.RespToBytes(new ReserveProtocol()).ToList() };
                client.PushMessage(Wup.WupHelper.RespToBytes(done));
                Assert.True(loaded.Wait(5000));
            }
            finally
            {
                // Runs even when an assertion fails, so no pipe is left open for later tests.
                client.Stop();
                service.StopServer();
            }
        }

        [Fact]
        public void PluginDllPathFollowsSourceAndPathKind()
        {
            var builtIn = new LocalPluginItem { sIdentifyKey = "k", iResourceType = 0, sPackagePath = "fx", sModelName = "m.dll" };
            // Resource type 0 joins the program's base folder, the package and the model: "fx" and
            // "m.dll" give BaseDirectory + "\fx\m.dll".
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory + "\\fx\\m.dll", builtIn.GetPackageDllPath());
            var absolute = new LocalPluginItem { sIdentifyKey = "k", iResourceType = 1, sPackagePath = "C:\\fx", sModelName = "m.dll" };
            // Resource type 1 treats the package path as absolute.
            Assert.Equal("C:\\fx\\m.dll", absolute.GetPackageDllPath());
            // Neither built in nor an effect package: no dll.
            Assert.Equal("", new LocalPluginItem { sIdentifyKey = "k", iResourceType = 2, sPackagePath = "C:\\fx" }.GetPackageDllPath());
            // Without a key the package is the program's folder itself.
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory + "\\m.dll", new LocalPluginItem { sIdentifyKey = "", sPackagePath = "fx", sModelName = "m.dll" }.GetPackageDllPath());
        }

        [Fact]
        public void EffectPluginMgrCachesALoadedEffectAndGivesNullForAMissingFile()
        {
            // The loader lowercases the path, so the copy lives under a lowercase folder and name.
            string dir = Path.Combine(Path.GetTempPath().ToLower(), Guid.NewGuid().ToString("n"));
            Directory.CreateDirectory(dir);
            try
            {
                string dll = Path.Combine(dir, "testeffect.dll");
                // The test assembly holds EffectViewImpl, so a copy of it acts as an effect dll.
                File.Copy(typeof(EffectViewImpl).Assembly.Location, dll);
                var first = EffectPluginMgr.Instance.LoadEffect(dll);
                Assert.NotNull(first);
                Assert.Equal("CreateView", first.createViewMethod.Name);
                // Different casing must return the same cached object, which shows the cache key
                // is the lowercased path.
                Assert.Same(first, EffectPluginMgr.Instance.LoadEffect(Path.Combine(dir, "TestEffect.DLL")));
                Assert.Null(EffectPluginMgr.Instance.LoadEffect(Path.Combine(dir, "missing.dll")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void GitAddressMustBeHttpUnlessTheDefaultIsUsed()
        {
            // With UserDefaultGit false, only the user's own address is checked, and an ssh-style
            // address fails.
            var git = new GitSync("https://example.invalid/default.git", "sub") { UserDefaultGit = false };
            git.GitAdress = "git@host:repo.git";
            Assert.False(git.CheckGitAddress());
            git.GitAdress = "https://host/repo.git";
            Assert.True(git.CheckGitAddress());
            git.GitAdress = "";
            git.UserDefaultGit = true;
            // An empty address passes once the default address is chosen.
            Assert.True(git.CheckGitAddress());
        }

        /// <summary>
        /// An effect entry point as EffectPluginMgr looks for it: a type named EffectViewImpl with
        /// CreateView and NotifyEffect.
        /// </summary>
        public class EffectViewImpl
        {
            /// <summary>
            /// Returns null, which is enough because the loader test only needs to find this method
            /// by name.
            /// </summary>
            public object CreateView(string guid, int monitorIndex, string dll) => null;
            public void NotifyEffect(string name, object value) { }
        }
    }
}
