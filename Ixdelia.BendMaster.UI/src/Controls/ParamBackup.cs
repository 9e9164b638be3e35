/*
 * Builds a parameter backup panel on top of Button, with its look taken from a default style keyed
 * to this type. Once the template is applied, three named template parts are wired to commands. A
 * press on the background border runs the inherited Command, while the backup and recover buttons
 * run BackupCommand and RecoverCommand. Icon, Title and Tip are stored text values, defaulting to
 * empty strings, for the template to show.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.BendMaster.UI.Controls
{
    //备份参数面板控件
    public class ParamBackup : Button
    {
        /// <summary>
        /// Overriding the default style key makes WPF look up the theme style whose key is
        /// typeof(ParamBackup) instead of the Button style.
        /// </summary>
        static ParamBackup()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ParamBackup), new FrameworkPropertyMetadata(typeof(ParamBackup)));
        }

        //备份命令
        public static readonly DependencyProperty BackupCommandProperty =
            DependencyProperty.Register("BackupCommand", typeof(ICommand), typeof(ParamBackup), new PropertyMetadata(null));

        //恢复命令
        public static readonly DependencyProperty RecoverCommandProperty =
            DependencyProperty.Register("RecoverCommand", typeof(ICommand), typeof(ParamBackup), new PropertyMetadata(null));

        /// <summary>
        /// 图标
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(string), typeof(ParamBackup), new PropertyMetadata(""));

        /// <summary>
        /// 表题
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ParamBackup), new PropertyMetadata(""));

        /// <summary>
        /// 提示
        /// </summary>
        public static readonly DependencyProperty TipProperty =
            DependencyProperty.Register("Tip", typeof(string), typeof(ParamBackup), new PropertyMetadata(""));

        /// <summary>
        /// Each part is looked up by name and skipped when the template lacks it or it has a
        /// different type, so a template may leave out any of the three. Handlers are attached each
        /// time a template is applied, to whatever parts that template provides.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            //背景
            Border border = this.GetTemplateChild("PART_Border") as Border;
            if (border != null)
            {
                border.MouseDown += Border_Click;
            }

            //备份按钮
            Button button_backup = this.GetTemplateChild("PART_BackupButton") as Button;
            if (button_backup != null)
            {
                button_backup.Click += BackupButton_Click;
            }

            //恢复按钮
            Button button_recover = this.GetTemplateChild("PART_RecoverButton") as Button;
            if (button_recover != null)
            {
                button_recover.Click += RecoverButton_Click;
            }
        }

        /// <summary>
        /// Uses the Command inherited from Button, passing null rather than CommandParameter. A
        /// press with any mouse button on the border triggers it.
        /// </summary>
        private void Border_Click(object sender, RoutedEventArgs e)
        {
            if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
            }
        }

        /// <summary>
        /// Both button handlers follow one pattern: nothing happens when the command is unbound or
        /// CanExecute(null) returns false.
        /// </summary>
        private void RecoverButton_Click(object sender, RoutedEventArgs e)
        {
            if (RecoverCommand != null && RecoverCommand.CanExecute(null))
            {
                RecoverCommand.Execute(null);
            }
        }

        private void BackupButton_Click(object sender, RoutedEventArgs e)
        {
            if (BackupCommand != null && BackupCommand.CanExecute(null))
            {
                BackupCommand.Execute(null);
            }
        }

        /// <summary>
        /// 备份命令
        /// </summary> 
        public ICommand BackupCommand
        {
            get { return (ICommand)GetValue(BackupCommandProperty); }
            set { SetValue(BackupCommandProperty, value); }
        }

        /// <summary>
        /// 恢复命令
        /// </summary> 
        public ICommand RecoverCommand
        {
            get { return (ICommand)GetValue(RecoverCommandProperty); }
            set { SetValue(RecoverCommandProperty, value); }
        }

        /// <summary>
        /// 图标
        /// </summary> 
        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string Tip
        {
            get { return (string)GetValue(TipProperty); }
            set { SetValue(TipProperty, value); }
        }
    }
}
