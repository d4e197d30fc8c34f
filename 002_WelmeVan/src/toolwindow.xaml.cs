/*
 * Keeps this tool window laid over a control of another window, matching that control's screen
 * rectangle. SetSyncCtrl attaches to the control and its host window, and from then on size,
 * location, window-state and visibility changes reposition, hide or show this window.
 * UpdateWindowPostion does nothing until OnLoaded has taken this window's handle; it then makes
 * the host the owner and moves this window with SetWindowPos in device pixels. SetDisplayContent
 * swaps the single element shown inside Base.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using System.Windows.Interop;
using RenvaNia;
using ColkFx.Win32Desktop;

namespace WelmeVan
{
	public partial class ToolWindow : Window
	{
		#region DPI
		double _dDpiScale = 1.0;
		#endregion

		#region 函数
		public ToolWindow()
		{
			InitializeComponent();
			this.Loaded += OnLoaded;
			this.Unloaded += OnUnloaded;
		}
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			_dDpiScale = AssistTools.Instance.GetDpiFromVisual(this);
			// EnsureHandle creates the native window if needed, so SetWindowPos has a handle even
			// before this window is shown.
			_curWindowHwnd = new WindowInteropHelper(this).EnsureHandle();
			// Until this is set, UpdateWindowPostion returns early, so a SetSyncCtrl call made
			// before load places nothing until a later size, location or visibility event.
			_initFinish = true;
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
		}

		#endregion

		#region 缩放部分
		//缩放矩形
		IntPtr _syncHwnd = IntPtr.Zero;
		IntPtr _curWindowHwnd = IntPtr.Zero;

		public void SetSyncCtrl(FrameworkElement syncCtrl)
		{
			_syncCtrl = syncCtrl;
			// GetWindow gives null for a control that is not in a window; then no handlers are
			// attached and nothing is synced.
			_syncWindow = Window.GetWindow(_syncCtrl);

			if (_syncWindow != null)
			{
				//获取相关窗口句柄
				_syncHwnd = new WindowInteropHelper(_syncWindow).EnsureHandle();

				_syncWindow.SizeChanged += PositionChanged;
				_syncWindow.LocationChanged += PositionChanged;
				_syncWindow.StateChanged += _syncWindow_StateChanged;

				_syncCtrl.IsVisibleChanged += _syncCtrl_IsVisibleChanged;

				UpdateWindowPostion();
			}
		}

		private void _syncCtrl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if( !_syncCtrl.IsVisible || !_syncWindow.IsVisible)
			{
				if( this.IsVisible )
				{
					this.Hide();
				}
			}
			else
			{
				this.Show();
				UpdateWindowPostion();
			}
		}

		private void _syncWindow_StateChanged(object sender, EventArgs e)
		{
			// Minimizing hides the tool window; any other state shows it, without repositioning
			// here.
			if( _syncWindow.WindowState == WindowState.Minimized)
			{
				this.Hide();
			}
			else
			{
				this.Show();
			}
		}


		private void SyncCtrlIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			UpdateWindowPostion();
		}
		private void PositionChanged(object sender, EventArgs e)
		{
			//缩放和位置修改
			UpdateWindowPostion();
		}

		public void SetDisplayContent(FrameworkElement userCtrl)
		{
			// Only one display element is kept: the previous one leaves Base before the new one is
			// added.
			if (_dispCtrl != null)
			{
				this.Base.Children.Remove(_dispCtrl);
			}
			_dispCtrl = userCtrl;
			this.Base.Children.Add(_dispCtrl);
		}

		public void UpdateWindowPostion()
		{
			try
			{
				if (_syncWindow == null ||
					_syncCtrl == null ||
					!_initFinish)
				{
					return;
				}

				if (this.Owner == null)
				{
					// Owner is set on the first placement, so the tool window stays above the host
					// and is minimized along with it.
					this.Owner = _syncWindow;
				}

				// While the control or its window is hidden, the tool window stays hidden and is not
				// repositioned; it is placed again when the control shows.
				if( !_syncCtrl.IsVisible || !_syncWindow.IsVisible)
				{
					if( this.IsVisible )
					{
						this.Hide();
					}
					return;
				}

				//窗体位置和缩放大小
				//计算画布窗口显示位置
				//获取拖动控件的窗口
				//计算画布显示位置和大小
				//同步画布位置大小到透明窗口
				var dpi = AssistTools.Instance.GetDpiFromVisual(_syncCtrl);
				//控件左上角
				var aPoint = _syncCtrl.PointToScreen(new Point(0, 0));
				// PointToScreen gives device pixels, so the corner is divided by the DPI scale to
				// get units, while ActualWidth and ActualHeight are already in units; at scale
				// 1.5, a corner at 300,150 becomes 200,100.
				Rect aRect = new Rect((int)aPoint.X / dpi, (int)aPoint.Y / dpi, (int)_syncCtrl.ActualWidth, (int)_syncCtrl.ActualHeight);
				//设置位置
				int u16flags = 0x0040 | 0x0010;
				// Multiplying back gives device pixels: the 200,100 corner returns to 300,150 and
				// a 400-unit width becomes 600. The flags are SWP_SHOWWINDOW and SWP_NOACTIVATE,
				// so the window shows without taking focus, and the zero insert-after handle is
				// HWND_TOP.
				Win32.SetWindowPos(_curWindowHwnd, new IntPtr(0), (int)(aRect.Left * dpi), (int)(aRect.Top * dpi), (int)(aRect.Width * dpi), (int)(aRect.Height * dpi), u16flags);
			}
			catch (Exception)
			{
			}

		}

		//绑定面板
		FrameworkElement _dispCtrl;
		//绑定控件
		FrameworkElement _syncCtrl;
		//绑定控件的窗口
		Window _syncWindow;

		//状态标志位
		bool _initFinish = false;
		#endregion


	}
}
