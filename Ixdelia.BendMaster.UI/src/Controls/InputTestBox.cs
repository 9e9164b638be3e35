/*
 * Opens the Windows on-screen keyboard when the text box is clicked or touched, and closes it when
 * Enter is pressed. Mouse-up and touch-up both go through HandleInputTrigger, which waits a short
 * delay, gives the box keyboard focus and relaunches osk.exe. A flag lets the mouse event promoted
 * from a touch be skipped, so one tap launches the keyboard once. Enter and focus loss both push
 * Text to its binding source and run CustomCommand; Enter also closes the keyboard and clears
 * focus.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class InputTestBox : TextBox
    {
        /// <summary>
        /// Set by a touch-up and cleared by the next mouse-up, which it tells to skip its own
        /// launch.
        /// </summary>
        private bool _isTouchAction = false;

        public static readonly DependencyProperty CustomCommandProperty =
            DependencyProperty.Register("CustomCommand", typeof(ICommand), typeof(InputTestBox), new PropertyMetadata(null));
        public ICommand CustomCommand
        {
            get { return (ICommand)GetValue(CustomCommandProperty); }
            set { SetValue(CustomCommandProperty, value); }
        }
        static InputTestBox()
        {
            // 指定样式模板
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InputTestBox),
                new FrameworkPropertyMetadata(typeof(InputTestBox)));
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);

            // 如果是触摸事件触发的鼠标事件，忽略
            if (_isTouchAction)
            {
                _isTouchAction = false;
                return;
            }

            // 鼠标操作普通延时
            HandleInputTrigger(50);
        }

        protected override void OnPreviewTouchUp(TouchEventArgs e)
        {
            base.OnPreviewTouchUp(e);

            // 记录触摸操作
            _isTouchAction = true;

            // 触摸操作长延时
            HandleInputTrigger(100);
        }

        /// <summary>
        /// 处理用户点击或触摸事件
        /// </summary>
        /// <param name="delayMilliseconds"></param>
        private async void HandleInputTrigger(int delayMilliseconds)
        {
            if (IsReadOnly || !IsEnabled) return;

            // StartOskKeyboard repeats the IsReadOnly and IsEnabled check, because either may
            // change while this await is pending.
            await Task.Delay(delayMilliseconds);

            if (!this.IsKeyboardFocusWithin)
                this.Focus();

            StartOskKeyboard();
        }

        // <summary>
        // 监听回车键并
        // 提交绑定源
        // 关闭OSK
        // 清除焦点
        // </summary>
        // <param name="e"></param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // 手动更新绑定源（确保双向绑定生效）
                BindingExpression bindingExpression = this.GetBindingExpression(TextProperty);
                // The null-conditional skips this when Text has no binding. With one, the source
                // gets the typed text before the command below runs.
                bindingExpression?.UpdateSource();

                // 关闭OSK（无论是否查找到进程，直接调用）
                KillOskProcess();
                Keyboard.ClearFocus();

                // 1. 非空校验：命令存在且可执行（焦点已失去时 OnLostFocus 已执行过命令）
                if (this.IsFocused && CustomCommand != null && CustomCommand.CanExecute(null))
                {
                    // 2. 兼容MVVM：同时触发绑定命令
                    CustomCommand.Execute(null);
                }
            }

            // Base handling still runs for every key, Enter included.
            base.OnKeyDown(e);
        }

        // 失去焦点时，更新绑定源：控件数据推送到绑定源上
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            // Runs on every focus loss, including after Enter; the Enter handler then skips its
            // own run of the command, so it runs once per edit.
            BindingExpression bindingExpression = this.GetBindingExpression(TextProperty);
            bindingExpression?.UpdateSource();

            // 1. 非空校验：命令存在且可执行
            if (CustomCommand != null && CustomCommand.CanExecute(null))
            {
                // 2. 兼容MVVM：同时触发绑定命令
                CustomCommand.Execute(null);
            }

            base.OnLostFocus(e);
        }

        /// <summary>
        /// 关闭所有osk.exe进程
        /// </summary>
        private void KillOskProcess()
        {
            try
            {
                // 查找并关闭系统中所有osk进程
                foreach (var process in Process.GetProcessesByName("osk"))
                {
                    // Each Kill failure is swallowed on its own, so one process that cannot be
                    // ended does not stop the rest. The outer catch covers failure of the lookup
                    // itself.
                    try { process.Kill(); } catch { } // 忽略无权限的进程
                }
            }
            catch { }
        }

        /// <summary>
        /// 启动OSK软键盘
        /// </summary>
        private void StartOskKeyboard()
        {
            try
            {
                if (IsReadOnly || !IsEnabled) return; // 只有文本框可编辑且启用才启动 OSK

                // Killing first means a click on another box restarts the keyboard instead of
                // leaving a second copy running.
                KillOskProcess();  // 先关掉

                //--------------------------------------------------
                // 使用绝对路径 + UseShellExecute=true
                //--------------------------------------------------

                string oskPath = @"C:\Windows\System32\osk.exe";

                // 64位系统上的32位进程使用Sysnative路径
                if (Environment.Is64BitOperatingSystem &&
                    !System.Environment.Is64BitProcess)
                {
                    // A 32-bit process on 64-bit Windows has its System32 access redirected. The
                    // Sysnative alias bypasses that redirection to reach the 64-bit folder.
                    oskPath = @"C:\Windows\Sysnative\osk.exe";
                }

                if (File.Exists(oskPath))
                {
                    Process.Start(new ProcessStartInfo(oskPath)
                    {
                        UseShellExecute = true,
                        Verb = "open"
                    });
                }
                else
                {
                    // 兜底：使用系统PATH中的osk.exe
                    Process.Start("osk.exe");
                }
            }
            catch (Exception)
            {
                // If either start throws, one last attempt by bare name is made, and its failure
                // is ignored.
                try { Process.Start("osk"); } catch { }
            }
        }
    }
}
