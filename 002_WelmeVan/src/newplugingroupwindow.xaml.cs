using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Forms = System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using RenvaNia;

namespace WelmeVan
{
	public partial class NewPluginGroupWindow : Window
	{

		#region 函数
		public NewPluginGroupWindow()
		{
			InitializeComponent();
			// Enter saves the typed name as the save button does. It is taken on key down, so the
			// Enter that dismisses a message box of Save_Click does not save again on its key up.
			this.PreviewKeyDown += OnWindowKeyDown;
		}
		#endregion

		#region 按键事件
		private void OnWindowKeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if(e.Key == Key.Enter)
				{
					Save_Click(sender, e);
				}
			}
			catch(Exception)
			{
			}
		}

		#endregion
		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if(e.ButtonState == MouseButtonState.Pressed)
				{
					this.DragMove();
				}
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Same name rules as the playlist dialog, plus a check for an existing group folder.
		/// </summary>
		private void Save_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string str = TitleName.Text;
				if(str.Length == 0)
				{
					MessageBox.Show("标题不能为空");
					return;
				}

				//检查命名规则
				if(Regex.IsMatch(str, @"[?\\*|""“<>:/]"))
				{
					MessageBox.Show("名字不能含有? * : \" < > \\ / | ");
					return;
				}

				//检查是否重复名字
				if(Directory.Exists(AssistTools.Instance.GetAppdataPath($"WelmeVan\\pluginGroup\\{str}")))
				{
					if(MessageBox.Show("已经存在相同文件,是否覆盖", "提示", MessageBoxButton.YesNo) == MessageBoxResult.No)
					{
						return;
					}
				}
				NewPluginGroupAct?.Invoke(str);
				this.Close();
			}
			catch(System.Exception ex)
			{
				MessageBox.Show("保存错误"+ex.ToString());
			}
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		public Action<string> NewPluginGroupAct;
	}
}
