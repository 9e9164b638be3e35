using System.Windows.Controls;
using System.Windows;

namespace Ixdelia.BendMaster.UI.Controls
{
    /// <summary>
    /// Tab strip that stacks its MenuTabItem headers so that the selected tab sits on top and the
    /// others step down in z-order away from it.
    /// </summary>
    public class MenuTabControl : TabControl
    {
        /// <summary>
        /// Z-index base; the selected tab gets maxItem + 3 and tabs after it get maxItem - i, so
        /// more than seven tabs would give negative z values.
        /// </summary>
        private int maxItem = 7;

        private int counts = 0;

        /// <summary>
        /// 构造函数
        /// </summary>
        public MenuTabControl()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Item count is read here and again on every style update, so tabs added after the
            // template is applied are restyled too.
            counts = Items.Count;
            this.SelectionChanged += MenuTabControl_SelectionChanged;
            UpdateStyle();
        }

        private void MenuTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateStyle();
        }

        private void UpdateStyle()
        {
            int index = this.SelectedIndex;
            counts = Items.Count;
            // Assumes every item is a MenuTabItem; a plain TabItem would fail in the casts below.
            if (this.SelectedItem is MenuTabItem selected)
                Panel.SetZIndex(selected, maxItem + 3);
            // Tabs before the selection are marked previous and raised left to right, so each one
            // overlaps the one before it.
            for (int i = 0; i < index; i++)
            {
                MenuTabItem item = Items[i] as MenuTabItem;
                item.IsPrevious = true;
                item.IsSelected = false;
                Panel.SetZIndex(item, i);
            }

            // Tabs after the selection are lowered as i grows. For example, with index 2 and five
            // tabs, tabs 3 and 4 get z 4 and 3.
            for (int i = index + 1; i < counts; i++)
            {
                MenuTabItem item = Items[i] as MenuTabItem;
                item.IsPrevious = false;
                item.IsSelected = false;
                Panel.SetZIndex(item, maxItem - i);
            }
        }
    }
}
