/*
 * Kills any running E300T processes, starts E300T.exe from C:\E300T, and shows this window for
 * about ten seconds before closing it. While the window is open, holding more than three touch
 * points for three seconds starts E300TUpdater through a shortcut, creating the shortcut first if
 * needed, and then closes the window. The touch handlers share touchPointCount and longPressTimer.
 * The gesture must finish before the ten-second close timer fires: a fourth finger down at 6 s
 * reaches the three-second tick at 9 s.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using Ixdelia.E300T.Infrastructure;
using Ixdelia.E300T.Infrastructure.Interfaces;

namespace E300TLauncher
{
    /// <summary>
    /// Lanucher.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Lanucher : Window
    {

        DispatcherTimer dTimer;

        DispatcherTimer longPressTimer;

        private int touchPointCount = 0;

        public Lanucher()
        {
            InitializeComponent();

            // Existing E300T instances are ended so only the copy started below runs.
            var p = Process.GetProcessesByName("E300T");
            foreach (var proc in p)
            {
                proc.Kill();
            }

            // LongPress 타이머 설정
            longPressTimer = new DispatcherTimer();
            longPressTimer.Interval = TimeSpan.FromSeconds(3); // 3초로 설정
            longPressTimer.Tick += LongPressTimer_Tick;

            this.Loaded += Lanucher_Loaded;

            dTimer = new DispatcherTimer();                     // 타이머 생성.
            dTimer.Tick += new EventHandler(dispatcherTimer_Tick); // 이벤트 등록.
            // This timer starts in the constructor and is never stopped, so it closes the window
            // ten seconds after construction whatever touch input happens.
            dTimer.Interval = new TimeSpan(0, 0, 0, 10); // Hour, Minutes, Seconds, Milliseconds로, 10초.
            dTimer.Start();

            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = @"E300T.exe",
                    WorkingDirectory = @"C:\E300T",
                    // Only the shell looks for FileName in WorkingDirectory.
                    UseShellExecute = true
                };

                // If starting the process throws, the exception is ignored, and the window still
                // closes on the timer.
                Process.Start(psi);
            }
            catch (Exception ex)
            {

            }

        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Lanucher_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Each touch-down adds one. The timer starts only from the fourth simultaneous point on.
        /// </summary>
        private void Window_TouchDown(object sender, TouchEventArgs e)
        {
            // 터치 포인트 수 증가
            touchPointCount++;

            // 멀티 터치가 감지되면 LongPress 타이머 시작
            if (touchPointCount > 3)
            {
                longPressTimer.Start();
            }
        }

        /// <summary>
        /// Lifting any point stops the timer, so every point must stay down for the full three
        /// seconds.
        /// </summary>
        private void Window_TouchUp(object sender, TouchEventArgs e)
        {
            // 터치 포인트 수 감소
            touchPointCount--;

            // 터치가 끝나면 LongPress 타이머 정지
            longPressTimer.Stop();
        }

        /// <summary>
        /// The count is checked again here because points may have been lifted and added since the
        /// timer started.
        /// </summary>
        private void LongPressTimer_Tick(object sender, EventArgs e)
        {
            // LongPress 타이머가 만료되면 동작 실행
            if (touchPointCount > 3)
            {
                longPressTimer.Stop();
                touchPointCount = 0;
                // 원하는 동작을 실행합니다.
                try
                {
                    string folderPath = @"C:\E300TUpdater";

                    //C:\E300TUpdater에있는 E300TUpdater.exe의 바로가기 파일을 생성
                    string shortcutPath = System.IO.Path.Combine(folderPath, "E300TUpdater.lnk");
                    string targetPath = System.IO.Path.Combine(folderPath, "E300TUpdater.exe");

                    // The shortcut is made only when it is missing. An existing one is reused
                    // unchanged.
                    if (!System.IO.File.Exists(shortcutPath))
                    {
                        IShellLink link = (IShellLink)new Ixdelia.E300T.Infrastructure.Interfaces.ShellLink();
                        link.SetDescription("This is code created shortcut.");
                        link.SetPath(targetPath);
                        link.SetWorkingDirectory(folderPath);

                        System.Runtime.InteropServices.ComTypes.IPersistFile file = (System.Runtime.InteropServices.ComTypes.IPersistFile)link;
                        file.Save(System.IO.Path.Combine(folderPath, "E300TUpdater.lnk"), false);
                    }

                    if (System.IO.File.Exists(@"C:\E300TUpdater\E300TUpdater.lnk"))
                    {
                        Process.Start(new ProcessStartInfo(@"C:\E300TUpdater\E300TUpdater.lnk") { UseShellExecute = true });
                    }
                }
                catch (Exception ex)
                {

                }
                // The window closes after the updater attempt, whether or not the attempt
                // succeeded.
                this.Close();
            }
        }
    }
}
