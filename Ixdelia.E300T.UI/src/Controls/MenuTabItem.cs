/*
 * A tab strip that stacks its tabs by z-order so the selected tab sits on top, plus a tab item
 * that carries the flags its style reads. The strip restyles once when its template applies and
 * again on every selection change. UpdateStyle marks tabs before the selection as previous and
 * tabs after it as following, and gives each one a z-index.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.E300T.UI.Controls;

//Custom controls
public class MenuTabControl : TabControl
{
    /// <summary>
    /// Base for the z-indices. Following tabs get maxItem minus their index, and the selected tab
    /// gets maxItem plus 3, which is 10.
    /// </summary>
    private int maxItem = 7;
    private int counts;//Total number of items
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // The item count is read here and read again on every style update, so tabs added or
        // removed later are re-ranked by the second loop.
        counts = Items.Count;
        this.SelectionChanged += MenuTabControl_SelectionChanged;
        UpdateStyle();
    }

    private void MenuTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        UpdateStyle();
    }


    /// <summary>
    /// Set the stacking order (selected item on top, previous items ascending, following items descending).
    /// </summary>
    private void UpdateStyle()
    {
        var currentIndex = SelectedIndex;
        counts = Items.Count;
        
        if (SelectedItem is MenuTabItem selected)
            Panel.SetZIndex(selected, maxItem + 3);

        // Example with five tabs and index 2 selected: tabs 0 and 1 get z 0 and 1, tab 2 gets 10,
        // and tabs 3 and 4 get 4 and 3. The stack rises toward the selection from both sides. With
        // no selection the index is -1, so this loop is skipped and every tab is treated as
        // following.
        for (int i = 0; i < currentIndex; i++)
        {
            MenuTabItem m = Items[i] as MenuTabItem;
            m.IsPrevious = true;
            m.IsSelected = false;
            Panel.SetZIndex(m, i);
        }

        for (int i = currentIndex + 1; i < counts; i++)
        {

            MenuTabItem m = Items[i] as MenuTabItem;
            m.IsPrevious = false;
            m.IsSelected = false;
            Panel.SetZIndex(m, maxItem - i);
        }
    }
}

public class MenuTabItem : TabItem
{
    static MenuTabItem()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuTabItem), new FrameworkPropertyMetadata(typeof(MenuTabItem)));
    }

    public bool IsFirstItem
    {
        get { return (bool)GetValue(IsFirstProperty); }
        set { SetValue(IsFirstProperty, value); }
    }
    public bool IsPrevious
    {
        get { return (bool)GetValue(IsPreviousProperty); }
        set { SetValue(IsPreviousProperty, value); }
    }
    public string Title
    {
        get { return (string)GetValue(TitleProperty); }
        set { SetValue(TitleProperty, value); }
    }

    public static readonly DependencyProperty IsFirstProperty =
        DependencyProperty.Register("IsFirstItem", typeof(bool), typeof(MenuTabItem), new PropertyMetadata(false));
    public static readonly DependencyProperty IsPreviousProperty =
        DependencyProperty.Register("IsPrevious", typeof(bool), typeof(MenuTabItem), new PropertyMetadata(false));
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(MenuTabItem), new PropertyMetadata(""));
}
