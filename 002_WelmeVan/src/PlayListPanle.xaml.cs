/*
 * Lets the user reorder playlist entries by dragging them within playListBox, run play and remove
 * actions from the item menus, keep a hover popup open, and step a slider with the arrow keys.
 * Drag handlers attached through the item container style share the _isDown flag: a press arms it,
 * the first move while pressed starts one drag, and the drop rewrites
 * MainVM.Instance.curMonitorEffectSetting.vPlayList. Two System.Timers timers tick on pool threads
 * and hand UI changes to the dispatcher: one closes the popup once neither hover flag is set, the
 * other repeats a held arrow key's step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ColkFx.UI.Controls.Buttons;
using System.Security.Cryptography;

namespace WelmeVan
{
    /// <summary>
    /// PlayListPanle.xaml 的交互逻辑
    /// </summary>
    public partial class PlayListPanle : UserControl
    {
        /// <summary>
        /// Set by a left press on an item and cleared by release, by drop, or when a drag starts,
        /// so each press starts at most one drag.
        /// </summary>
        bool _isDown;
        private System.Timers.Timer SwitchHideTimer = null;
        /// <summary>
        /// Both hover flags are written by the mouse enter and leave handlers and read by the hide
        /// timer; the popup stays open while either is true.
        /// </summary>
        public bool bSwtichBtnHover { get; set; } = false;
        public bool bSwtichPopupHover { get; set; } = false;

        /// <summary>
        /// AutoReset keeps its default of true, so once started this fires every 500 ms and each
        /// tick steps _sliderKeying by one in the direction held in _keyDownAdd.
        /// </summary>
        private System.Timers.Timer _keyDownTimer = new System.Timers.Timer(500);
        private bool _keyDownAdd = false;
        System.Windows.Controls.Slider _sliderKeying = null;
        public PlayListPanle()
        {
            this.InitializeComponent();
            //Enable draging elements in ListBox control.
            Style itemContainerStyle = new Style(typeof(ListBoxItem));
            // The handlers are set on each generated ListBoxItem through the style, so sender in
            // every handler below is the item itself and its DataContext is the playlist entry.
            itemContainerStyle.Setters.Add(new Setter(ListBoxItem.AllowDropProperty, true));
            itemContainerStyle.Setters.Add(new EventSetter(ListBoxItem.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(s_PreviewMouseLeftButtonDown)));
            itemContainerStyle.Setters.Add(new EventSetter(ListBoxItem.PreviewMouseMoveEvent, new MouseEventHandler(s_PreviewMouseMoveEvent)));
            itemContainerStyle.Setters.Add(new EventSetter(ListBoxItem.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(s_PreviewMouseLeftButtonUp)));
            itemContainerStyle.Setters.Add(new EventSetter(ListBox.DropEvent, new DragEventHandler(listbox1_Drop)));
            this.playListBox.ItemContainerStyle = itemContainerStyle;
            _keyDownTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnKeyDownTimer);
        }

        void s_PreviewMouseMoveEvent(object sender, MouseEventArgs e)
        {
            if (_isDown)
            {
                if (sender is System.Windows.Controls.ListBoxItem item)
                {
                    item.IsSelected = true;
                    _isDown = false;
                    // DoDragDrop carries the entry's DataContext, which listbox1_Drop reads back
                    // by the type LocalPlayListItem; clearing _isDown first keeps later moves from
                    // starting a second drag.
                    DragDrop.DoDragDrop(item, item.DataContext, DragDropEffects.Move);
                }
            }
        }
        void s_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Controls.ListBoxItem item)
            {
                _isDown = true;
                item.IsSelected = true;
            }
        }
        void s_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is System.Windows.Controls.ListBoxItem item)
            {
                item.IsSelected = true;
                _isDown = false;
            }
        }
        private void listbox1_Drop(object sender, DragEventArgs e)
        {
            _isDown = false;
            //Find the data behind the ListBoxItem.
            var DropListItem = (e.Data.GetData(typeof(LocalPlayListItem))) as LocalPlayListItem;
            var DropedListItme = ((System.Windows.Controls.ListBoxItem)sender).DataContext as LocalPlayListItem;
            // Positions come from playListBox.Items but are applied to vPlayList, so the two lists
            // are expected to hold the same entries in the same order.
            int DragIndex = playListBox.Items.IndexOf(DropListItem);
            int DropIndex = playListBox.Items.IndexOf(DropedListItme);
            if (DropListItem == null || DragIndex == DropIndex)
                return;
            // Dragging downward inserts after the target and then removes the original, whose
            // index is unchanged by the later insert. With A,B,C,D and A dropped on C: insert at 3
            // gives A,B,C,A,D, removing index 0 gives B,C,A,D.
            if (DragIndex < DropIndex)
            {
                MainVM.Instance.curMonitorEffectSetting.vPlayList.Insert(DropIndex + 1, DropListItem);
                MainVM.Instance.curMonitorEffectSetting.vPlayList.RemoveAt(DragIndex);
            }
            else
            {
                // Dragging upward inserts before the target, which shifts the original one place
                // right, so it is removed at DragIndex + 1. With A,B,C,D and D dropped on B:
                // insert at 1 gives A,D,B,C,D, removing index 4 gives A,D,B,C. The check uses
                // Count from before the insert, so it amounts to Count > DragIndex.
                int removeIdx = DragIndex + 1;
                if (MainVM.Instance.curMonitorEffectSetting.vPlayList.Count + 1 > removeIdx)
                {
                    MainVM.Instance.curMonitorEffectSetting.vPlayList.Insert(DropIndex, DropListItem);
                    MainVM.Instance.curMonitorEffectSetting.vPlayList.RemoveAt(removeIdx);
                }
            }
        }

        private void panelGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it from bubbling past the panel to parent elements.
            e.Handled = true;
        }

        private void panelGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void playListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void RemoveMenu_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            // This menu's Tag holds a PlayListFile, while the play and remove item menus below
            // carry a LocalPlayListItem in Tag.
            PlayListFile delItem = (PlayListFile)menuItem.Tag;
            MainVM.Instance.DeletePlayListFile(delItem);
        }

        private void CleanPlayList_Click(object sender, RoutedEventArgs e)
        {
            MainVM.Instance.CleanPlayList();
        }

        private void Play_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            LocalPlayListItem pItem = (LocalPlayListItem)menuItem.Tag;
            MainVM.Instance.SwicthPlayListItemCmd?.Execute(pItem);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            LocalPlayListItem pItem = (LocalPlayListItem)menuItem.Tag;
            MainVM.Instance.DeletePlayListItemCmd?.Execute(pItem);
        }

        private void playBtn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var btn = sender as ColkFx.UI.Controls.Buttons.FXIconButton;
            var pItem = (LocalPlayListItem)btn.DataContext;
            MainVM.Instance.SwicthPlayListItemCmd?.Execute(pItem);
        }

        private void SwitchSetting_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                bSwtichBtnHover = true;
                // The hide timer is made once on first hover and reused; it keeps ticking every
                // 300 ms until a tick finds neither element hovered.
                if (this.SwitchHideTimer == null)
                {
                    this.SwitchHideTimer = new System.Timers.Timer();
                    this.SwitchHideTimer.Interval = 300;
                    this.SwitchHideTimer.Elapsed += this.SwitchHideTimer_Elapsed;
                }
                if (this.SwitchHideTimer.Enabled == false)
                    this.SwitchHideTimer.Start();
                if (this.SwitchPopup.IsOpen == false)
                    this.SwitchPopup.IsOpen = true;
            }
            catch { }
        }

        private void SwitchSetting_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                bSwtichBtnHover = false;
            }
            catch { }
        }

        private void SwitchPopup_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                bSwtichPopupHover = true;
            }
            catch { }
        }

        private void SwitchPopup_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                bSwtichPopupHover = false;
            }
            catch { }
        }

        private void SwitchHideTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // Elapsed runs on a pool thread, so this first check skips the dispatcher call
                // while hovered, and the check is repeated on the UI thread because the pointer
                // may have moved back onto the button or popup in between.
                if (bSwtichBtnHover || bSwtichPopupHover)
                    return;
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        if (bSwtichBtnHover || bSwtichPopupHover)
                            return;
                        this.SwitchHideTimer.Stop();
                        this.SwitchPopup.IsOpen = false;
                    }
                    catch { }
                });
            }
            catch { }
        }

        private void OnKeyDownTimer(object sender, System.Timers.ElapsedEventArgs e)
        {
            Application.Current?.Dispatcher?.InvokeAsync(() =>
            {
                // A tick that lands after key release finds _sliderKeying null and does nothing;
                // steps stop at Minimum and Maximum and are always one unit.
                if (_sliderKeying == null)
                    return;
                if (_keyDownAdd)
                {
                    if (this._sliderKeying.Value < this._sliderKeying.Maximum)
                        _sliderKeying.Value++;
                }
                else
                {
                    if (this._sliderKeying.Value > this._sliderKeying.Minimum)
                        _sliderKeying.Value--;
                }
            });
        }

        private void Slider_KeyDown(object sender, KeyEventArgs e)
        {
            var slider = this._sliderKeying = (System.Windows.Controls.Slider)sender;
            // Up/Left step down and Down/Right step up. One step happens at once, and the timer
            // keeps stepping in the same direction while the key is held; key repeats add none.
            if (e.IsRepeat)
                return;
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                if (slider.Value > slider.Minimum)
                    slider.Value--;
                _keyDownAdd = false;
                _keyDownTimer.Start();
            }
            else if (e.Key == Key.Down || e.Key == Key.Right)
            {
                if (slider.Value < slider.Maximum)
                    slider.Value++;
                _keyDownAdd = true;
                _keyDownTimer.Start();
            }
        }

        private void Slider_KeyUp(object sender, KeyEventArgs e)
        {
            var slider = (System.Windows.Controls.Slider)sender;
            // Any key release clears the target slider, while only an arrow key release stops the
            // timer.
            _sliderKeying = null;
            if (e.Key == Key.Up || e.Key == Key.Left)
            {
                _keyDownTimer.Stop();
            }
            else if (e.Key == Key.Down || e.Key == Key.Right)
            {
                _keyDownTimer.Stop();
            }
        }
    }
}
