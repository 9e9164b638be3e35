/*
 * Defines a tab item for MenuTabControl with three extra dependency properties for its template
 * and styles: a first-item flag, a title, and IsPrevious. MenuTabControl sets IsPrevious to mark
 * the tabs that lie before the selected one.
 */
using System.Windows.Controls;
using System.Windows;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class MenuTabItem : TabItem
    {
        /// <summary>
        /// 是否是第一个 Item
        /// </summary>
        public static readonly DependencyProperty IsFirstProperty =
            DependencyProperty.Register("IsFirstItem", typeof(bool), typeof(MenuTabItem), new PropertyMetadata(false));

        /// <summary>
        /// MenuTabControl.UpdateStyle writes this on each selection change: true for tabs left of
        /// the selected index and false for those right of it. The selected tab keeps whatever
        /// value it had.
        /// </summary>
        public static readonly DependencyProperty IsPreviousProperty =
            DependencyProperty.Register("IsPrevious", typeof(bool), typeof(MenuTabItem), new PropertyMetadata(false));

        /// <summary>
        /// 标题
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(MenuTabItem), new PropertyMetadata(""));

        /// <summary>
        /// 构造函数
        /// </summary>
        public MenuTabItem()
        {
        }

        /// <summary>
        /// 是否是第一个 Item
        /// </summary>
        public bool IsFirstItem
        {
            // Backed by IsFirstProperty, which is registered under the name IsFirstItem, matching
            // this CLR property rather than the field name.
            get { return (bool)GetValue(IsFirstProperty); }
            set { SetValue(IsFirstProperty, value); }
        }

        public bool IsPrevious
        {
            get { return (bool)GetValue(IsPreviousProperty); }
            set { SetValue(IsPreviousProperty, value); }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }
}
