using System.Collections.Generic;

namespace WelmeVan.ViewModel
{
    /// <summary>
    /// Contents of Setting\config.json, read and written by MainSettingMgr with System.Text.Json.
    /// Members missing from the file keep the values given here.
    /// </summary>
    public class MainSetting
    {
        public List<MonitorEffectInfo> vDictInfo { get; set; } = new List<MonitorEffectInfo>();
        public TaskbarInfo taskbarInfo { get; set; } = new TaskbarInfo();
        public int iExitStyle { get; set; }
        public bool bShowTransTaskbar { get; set; } = true;
        public bool bShowDownTab { get; set; } = true;
        public bool bAutoSwitchByDownFin { get; set; } = true;
        public int iPlayVideoType { get; set; }
        public int iPluginIndepType { get; set; }
        public string sTempFolder { get; set; } = "";
        public string sBackgroundPath { get; set; } = "";
        public int iImgLibSelIndex { get; set; }
        public bool bUseSellAddVideo { get; set; } = true;
        public bool bUserDefaultDesignGit { get; set; } = true;
        public string sGitSyncLocalPath { get; set; } = "";
        public string sDesignGitAdress { get; set; } = "";
    }

    /// <summary>
    /// Taskbar transparency, colour and blur, saved inside MainSetting.
    /// </summary>
    public class TaskbarInfo
    {
        public bool bTransTaskbar { get; set; }
        public bool bTaskbarBlur { get; set; }
        public System.Windows.Media.Color taskbarColor { get; set; } = System.Windows.Media.Color.FromArgb(0x7f, 0xff, 0xff, 0xff);
        public bool bMaximizedStateChanged { get; set; }
    }

    /// <summary>
    /// Contents of Setting\backgroundcfg_v1.json: the main window's background effect values.
    /// </summary>
    public class BackGroundSetting
    {
        public bool bUseBgAnimation { get; set; } = true;
        public bool effWarpFlag { get; set; } = true;
        public int effRefracton { get; set; } = 1579;
        public int effOrg { get; set; } = 40;
        public int effHue { get; set; }
        public int effSat { get; set; } = 1500;
        public int effLum { get; set; } = -250;
    }
}
