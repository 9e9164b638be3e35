/*
 * Loading indicator whose Loaded handler waits 500 ms and then starts five storyboards from its
 * resources, showing any exception in a message box instead of letting it escape the async void
 * handler.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Ixdelia.E300T.Infrastructure.Controls;

/// <summary>
/// Loading.xaml 的交互逻辑
/// </summary>
public partial class Loading : UserControl
{
    public Loading()
    {
        InitializeComponent();

        Loaded += UserControl_Loaded; // 订阅Loaded事件
    }

    private async void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        await PlayAnimationAsync(); // 异步播放动画
    }


    private async Task PlayAnimationAsync()
    {
        try
        {
            // The half-second delay holds the animation back after each Loaded event; the
            // storyboards are then started one after another without waiting, so they run
            // together.
            await Task.Delay(500);
            // 获取动画资源
            var stb1 = FindResource("stb1") as Storyboard;
            // FindResource throws for a missing key, which lands in the catch; the as-cast yields
            // null only for a resource of another type, and the ?. calls then skip it.
            var stb2 = FindResource("stb2") as Storyboard;
            var stb3 = FindResource("stb3") as Storyboard;
            var stb4 = FindResource("stb4") as Storyboard;
            var stb5 = FindResource("stb5") as Storyboard;

            // 启动动画
            stb1?.Begin(this);
            stb2?.Begin(this);
            stb3?.Begin(this);
            stb4?.Begin(this);
            stb5?.Begin(this);
        }
        catch (Exception ex)
        {
            // 在这里处理动画执行过程中可能出现的异常
            MessageBox.Show("动画执行出错：" + ex.Message);
        }
    }
}
