/*
 * Lazily created singleton holding two desktop window handles, WorkerW and Progman, which
 * MonitorToolFunction and AssistTools read to parent and toggle windows; the handles are either
 * injected directly or rediscovered through InitData(bool).
 */
using ColkFx.Win32Desktop;
using System;
using System.Windows;

namespace RenvaNia
{
    public partial class DesktopWindowManger
    {
        private static Lazy<DesktopWindowManger> _lazyInstance = new Lazy<DesktopWindowManger>();
        public static DesktopWindowManger Instance
        {
            get { return _lazyInstance.Value; }
        }
        private IntPtr _workerw = IntPtr.Zero;
        private IntPtr _progmanHandle = IntPtr.Zero;
       
        
        public DesktopWindowManger()
        { 
        }
        ~DesktopWindowManger()
        {
            Reset();
        }
        

        public IntPtr WorkerwHandle { get => _workerw; }
        public IntPtr ProgmanHandle { get => _progmanHandle; }

        public void InitData(IntPtr workerwHandle,IntPtr progmanHandle)
        {
            _workerw = workerwHandle;
            _progmanHandle = progmanHandle;
        }
        public bool InitData(bool refresh=false)
        {
            // A refresh clears both handles and calls Reset before _GetWorkerW runs again; the
            // return value reports IsInit afterwards.
            if (refresh)
            {
                _progmanHandle = IntPtr.Zero;
                _workerw = IntPtr.Zero;
                
                Reset();
            }
            _GetWorkerW(false);
            return IsInit();
        }
    }
}
