/*
 * Shows a draggable about window bound to the shared MainVM, with a BrightBlursEffect on Back
 * animated by a 60 ms timer. The timer starts on Loaded and stops on Enter, on the close button or
 * on the Closed event. Each tick hands its work to the dispatcher, which advances the effect's
 * time and two sine-driven parameters.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Forms = System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using RenvaNia;

namespace WelmeVan
{
	public partial class AboutWindow : Window
	{

		#region 函数
		public AboutWindow()
		{
			InitializeComponent();
			this.DataContext = _vm = MainVM.Instance;
			this.Loaded += OnLoaded;

			Back.Effect = _effect;
			_effect.Refracton = 20;

			// Ticks every 60 ms once the window has loaded and drives the shader animation, until
			// the window closes, however it is closed.
			_timer = new System.Timers.Timer(60);
			_timer.Elapsed += OnTimer;
			this.Closed += (s, e) => _timer.Stop();

			this.PreviewKeyUp += OnWindowKeyUp;
			this.KeyUp += OnWindowKeyUp;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			_timer.Start();
		}
		#endregion

		#region 按键事件
		private void OnWindowKeyUp(object sender, KeyEventArgs e)
		{
			try
			{
				if(e.Key == Key.Enter)
				{
					_timer.Stop();
					this.Close();
				}
			}
			catch(Exception)
			{
			}
		}

		private void OnTimer(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Elapsed fires on a thread-pool thread, so the effect is touched only inside the
			// dispatcher callback; with no Application the tick is dropped.
			if(Application.Current == null)
				return;
			Application.Current?.Dispatcher?
				.InvokeAsync(()=>{

					_onTimeCount++;
					_timeTick += 0.03;
					_angle += 0.003;

					_effect.Timer = _timeTick;
					// At one tick per 60 ms, _angle grows by about 0.05 per second, so
					// VerticalTroughWidth swings between 10 and 30 and Wobble2 between 20 and 40
					// over roughly 2π/0.05 ≈ 126 s, while _timeTick advances about 0.5 per second.
					_effect.VerticalTroughWidth = 20 + Math.Sin(_angle) * 10;
					_effect.Wobble2 = 30 - Math.Sin(_angle)*10;
				});
		}
		#endregion
		private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if(e.ButtonState == MouseButtonState.Pressed)
				{
					// DragMove works only while the left button is down; any exception from it is
					// ignored.
					this.DragMove();
				}
			}
			catch(Exception)
			{
			}
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			_timer.Stop();
			this.Close();
		}

		#region 成员变量
		MainVM _vm;

		CoolDesktopProject.SharderEffect.BrightBlursEffect _effect = new CoolDesktopProject.SharderEffect.BrightBlursEffect();
		public Action<string> NewPlayListAct;
		#endregion

		#region 计时器检测变量
		//计时器检测变量
		public System.Timers.Timer _timer;
		private double _timeTick = 0.0;
		private int _onTimeCount = 0;
		private double _angle = 0;
		#endregion
	}

}
