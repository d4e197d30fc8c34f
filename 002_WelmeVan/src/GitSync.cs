/*
 * Chooses a repository address, derives a local folder for it and syncs it through
 * GitHelp.AutoUpdata, exposing progress and outcome as bindable properties. SyncGit first sets
 * CurGitAddress: the user's GitAdress only when the default is switched off and CheckGitAddress
 * accepts it, otherwise the address given to the constructor. The local path joins MainVM's
 * GitLocalPath, the sub folder and the lowercase MD5 of the lowercased address. It then waits
 * while MainVM reports a git check, fails early when Git is absent, and otherwise passes the
 * awaited result to the callback.
 */
using System;
using System.Timers;
using System.Collections.Concurrent;
using System.Windows;

using ColkFx.UI;
using ColkFx.UI.Controls.Buttons;

using RenvaNia;

using System.Windows.Controls;

namespace WelmeVan
{
	public class GitSync : ViewModelBase
	{
		/// <summary>
		/// Always replaced by the constructor argument; used whenever the custom address is off or
		/// rejected.
		/// </summary>
		private string _defaultGitAdress = "https://gitee.com/example-user/example-design.git";
		private string _subSyncFolder = "";

		private bool _needInit = true;
		private bool _userDefaultGit = true;

		private bool _gitSyncError = false;
		private bool _gitSyncing = false;

		private string _gitAdress = "";
		private string _curGitAddress = "";

		private string _curSyncPath = "";
		private string _curSyncInfo = "";

		public bool GitSyncError
		{
			get => _gitSyncError;
			set => Set(nameof(GitSyncError), ref _gitSyncError, value);
		}

		public bool GitSyncing
		{
			get => _gitSyncing;
			set => Set(nameof(GitSyncing), ref _gitSyncing, value);
		}

		public bool UserDefaultGit
		{
			get => _userDefaultGit;
			set => Set(nameof(UserDefaultGit), ref _userDefaultGit, value);
		}

		public string GitAdress
		{
			get => _gitAdress;
			set => Set(nameof(GitAdress), ref _gitAdress, value);
		}

		public string CurGitAddress
		{
			get => _curGitAddress;
			set => Set(nameof(CurGitAddress), ref _curGitAddress, value);
		}

		public string CurSyncPath
		{
			get => _curSyncPath;
			set => Set(nameof(CurSyncPath), ref _curSyncPath, value);
		}

		public string CurSyncInfo
		{
			get => _curSyncInfo;
			set => Set(nameof(CurSyncInfo), ref _curSyncInfo, value);
		}

		public GitSync(string defaultGit, string subFolder)
		{
			_defaultGitAdress = defaultGit;
			_subSyncFolder = subFolder;
		}

		#region 成员函数
		/// <summary>
		/// The address of the repository being synced is lowercased before hashing, so addresses
		/// differing only in case share one local folder.
		/// </summary>
		public string GetStringMd5()
		{
			string adress = CurGitAddress.ToLower();
			return AssistTools.Instance.GetStringMd5(adress).ToLower();
		}

		public bool CheckGitAddress()
		{
			if(!UserDefaultGit)
			{
				//检查地址正确性
				if( GitAdress.Length>5 &&
					GitAdress.StartsWith("http") )
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				return true;
			}
		}

		public async void SyncGit(Action<bool> act)
		{
			if(!UserDefaultGit)
			{
				if(CheckGitAddress() )
				{
					CurGitAddress = GitAdress;
				}
				else
				{
					CurGitAddress = _defaultGitAdress;
				}
			}
			else
			{
				CurGitAddress = _defaultGitAdress;
			}

			//更新路径
			CurSyncPath = MainVM.Instance.GitLocalPath + "\\" + _subSyncFolder + "\\" + GetStringMd5();

			// Blocks the calling thread in 500 ms steps until MainVM's CheckGiting turns false;
			// nothing is awaited here.
			while(MainVM.Instance.CheckGiting)
			{
				System.Threading.Thread.Sleep(500);
			}

			// Cleared before each attempt, so the value later handed to act reflects only this
			// run.
			GitSyncError = false;
			// Without Git, the callback gets false and GitSyncing is never set.
			if(!MainVM.Instance.ExistGit)
			{
				GitSyncError = true;
				CurSyncInfo = "请先安装Git软件, 才能同步壁纸设计, 成功安装后, 需要重启软件";
				act?.Invoke(false);
				return;
			}

			GitSyncing = true;
			CurSyncInfo = "请稍候, 同步中...";
			bool isSuccess = await GitHelp.AutoUpdata(CurGitAddress, CurSyncPath, false);
			if(isSuccess)
			{
				//成功事件
				GitSyncing = false;
				CurSyncInfo = "同步成功";
			}
			else
			{
				GitSyncing = false;
				GitSyncError = true;
				CurSyncInfo = "同步失败,请检查网络状态..";
			}
			// act receives true only when AutoUpdata succeeded, since GitSyncError is set only in
			// the failure branch after being cleared above.
			act?.Invoke(!GitSyncError);
		}

		/// <summary>
		/// Returns the local sync path, not the repository address.
		/// </summary>
		private string GetCurAddress()
		{
			return CurSyncPath;
		}
		#endregion
	}
}
