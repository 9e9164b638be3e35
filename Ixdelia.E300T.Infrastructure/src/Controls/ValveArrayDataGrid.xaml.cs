/*
 * Grid editor for a two-dimensional valve map: ColumnsNames builds the DataGrid columns, RowsNames
 * builds one row item per name, and Map holds one integer per cell where 0 means not selected.
 * Clicking a cell flips its Map entry between 0 and 1, shows or clears SelectedIcon in that cell
 * and raises the static ValveSelectedEvent with row, column and new value. Cell contents are
 * redrawn from Map only when the static TabItemIsLoadedEvent arrives with true; setting Map alone
 * does not redraw. Cells are found through the visual tree, scrolling rows and columns into view
 * so virtualized containers exist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Brush = System.Windows.Media.Brush;

namespace Ixdelia.E300T.Infrastructure.Controls;

/// <summary>
/// ValveArrayDataGrid.xaml 的交互逻辑
/// </summary>
public partial class ValveArrayDataGrid : UserControl
{
    public ValveArrayDataGrid()
    {
        InitializeComponent();
        // TabItemIsLoadedEvent is static, so one RaiseTabItemIsLoadedEvent call reaches every
        // ValveArrayDataGrid instance, and each repaints from its own Map.
        // The handler is removed on Unloaded and added again on Loaded, so the static event does
        // not keep an unloaded instance referenced.
        TabItemIsLoadedEvent += OnTabItemIsLoaded;
        Loaded += (s, e) =>
        {
            TabItemIsLoadedEvent -= OnTabItemIsLoaded;
            TabItemIsLoadedEvent += OnTabItemIsLoaded;
        };
        Unloaded += (s, e) => TabItemIsLoadedEvent -= OnTabItemIsLoaded;
    }

    /// <summary>
    /// Stores the flag and repaints; a false value makes UpdateVisual do nothing, but it does not
    /// clear cells already drawn.
    /// </summary>
    private void OnTabItemIsLoaded(object? s, bool b)
    {
        _tabItemIsLoaded = b;
        UpdateVisual();
    }

    /// <summary>
    /// Gate for UpdateVisual; it stays false until the first TabItemIsLoadedEvent.
    /// </summary>
    private bool _tabItemIsLoaded = false;

    /// <summary>
    /// DataGridEventHandler
    /// </summary>
    /// 订阅内容容器的载入事件
    public static event EventHandler<bool>? TabItemIsLoadedEvent;

    /// <summary>
    /// GridView发出阀块切换事件内容  tuple  index行  column列 value值
    /// </summary>
    public static event EventHandler<Tuple<int, int, int>>? ValveSelectedEvent;

    /// <summary>
    /// 引发tabitem已载入事件
    /// </summary>
    /// <param name="isLoaded"></param>
    public static void RaiseTabItemIsLoadedEvent(bool isLoaded)
    {
        // The sender is null because the event is static; every subscribed grid receives the same
        // flag.
        TabItemIsLoadedEvent?.Invoke(null, isLoaded);
    }

    /// <summary>
    /// 引发阀门选中事件
    /// </summary>
    /// <param name="tuple"></param>
    public static void RaiseValveSelectedEvent(Tuple<int, int, int> tuple)
    {
        // Raised for each cell toggle with a null sender, so listeners cannot tell which grid
        // instance the change came from.
        ValveSelectedEvent?.Invoke(null, tuple);
    }

    // 对外暴露的 DependencyProperty
    public ObservableCollection<string> ColumnsNames
    {
        get => (ObservableCollection<string>)GetValue(ColumnsNamesProperty);
        set => SetValue(ColumnsNamesProperty, value);
    }

    public ObservableCollection<string> RowsNames
    {
        get => (ObservableCollection<string>)GetValue(RowsNamesProperty);
        set => SetValue(RowsNamesProperty, value);
    }

    public Brush SelectedBrush
    {
        get => (Brush)GetValue(SelectedBrushProperty);
        set => SetValue(SelectedBrushProperty, value);
    }

    public Brush UnSelectedBrush
    {
        get => (Brush)GetValue(UnSelectedBrushProperty);
        set => SetValue(UnSelectedBrushProperty, value);
    }


    /// <summary>
    /// Clicks write into this array in place, so the bound array object itself is changed and no
    /// property-changed notification follows.
    /// </summary>
    public int[,] Map
    {
        get => (int[,])GetValue(MapProperty);
        set => SetValue(MapProperty, value);
    }

    public static readonly DependencyProperty ColumnsNamesProperty = DependencyProperty.Register("ColumnsNames",
        typeof(ObservableCollection<string>), typeof(ValveArrayDataGrid),
        new PropertyMetadata(null, OnColumnsChanged));

    public static readonly DependencyProperty RowsNamesProperty = DependencyProperty.Register(
        "RowsNames", typeof(ObservableCollection<string>), typeof(ValveArrayDataGrid),
        new PropertyMetadata(null, OnRowsChanged)
    );

    public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register(
        "SelectedBrush", typeof(Brush), typeof(ValveArrayDataGrid), new PropertyMetadata(new SolidColorBrush(
            System.Windows.Media.Color.FromRgb(0, 255, 0))));

    public static readonly DependencyProperty UnSelectedBrushProperty = DependencyProperty.Register(
        "UnSelectedBrush", typeof(Brush), typeof(ValveArrayDataGrid),
        new PropertyMetadata(System.Windows.Media.Brushes.White));

    public static readonly DependencyProperty MapProperty = DependencyProperty.Register("Map",
        typeof(int[,]), typeof(ValveArrayDataGrid), new PropertyMetadata(null, OnMapChnaged));

    private static readonly DependencyProperty RowItemsProperty = DependencyProperty.Register("RowItems",
        typeof(List<RowItem>), typeof(ValveArrayDataGrid), new PropertyMetadata(null));

    public static readonly DependencyProperty SelectedIconProperty = DependencyProperty.Register("SelectedIcon",
        typeof(string), typeof(ValveArrayDataGrid), new PropertyMetadata(null));

    /// <summary>
    /// Holds one RowItem per row name; each RowsNames assignment replaces the whole list.
    /// </summary>
    private List<RowItem> RowItems
    {
        get => (List<RowItem>)GetValue(RowItemsProperty);
        set => SetValue(RowItemsProperty, value);
    }

    public string SelectedIcon
    {
        get => (string)GetValue(SelectedIconProperty);
        set => SetValue(SelectedIconProperty, value);
    }

    /// <summary>
    /// 更新可视化网格
    /// </summary>
    private async void UpdateVisual()
    {
        // All three of RowsNames, ColumnsNames and Map must be set, and the tab flag must be true,
        // before anything is drawn.
        if (RowsNames != null && ColumnsNames != null && Map != null)
        {
            if (this._tabItemIsLoaded)
            {
                
                // Polls every 10 ms until the control is loaded, since cell lookup needs generated
                // row containers; the wait has no time limit.
                while (!this.IsLoaded)
                {
                    await Task.Delay(10);
                }
                // Map bounds drive the loop; rows of Map beyond RowsNames.Count have no grid row,
                // so GetRow returns null for them and they are skipped.
                int rows = Map.GetLength(0);
                int colunms = Map.GetLength(1);
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < colunms; j++)
                    {
                        var cell = GetCell(i, j);
                        if (cell != null)
                        {
                            // Any nonzero value shows the icon and 0 shows nothing, e.g. Map[1,2]
                            // = 3 draws SelectedIcon.
                            cell.Content = Map[i, j] == 0 ? null : SelectedIcon;
                        }
                    }
                }
            }
        }
    }

    private static void OnMapChnaged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }

    /// <summary>
    /// 依赖属性变化后触发
    /// </summary>
    /// <param name="d"></param>
    /// <param name="e"></param>
    private static void OnRowsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var grid = d as ValveArrayDataGrid;
        var rowItem = new List<RowItem>();
        // Builds a new list, e.g. RowsNames ["A", "B"] gives two items titled A and B.
        for (var i = 0; i < grid.RowsNames.Count; i++)
        {
            rowItem.Add(new RowItem
            {
                Title = grid.RowsNames[i],
            });
        }

        // Clearing the old list empties it for any other holder of that reference; the new list is
        // a different object, so the property change is signalled.
        grid.RowItems?.Clear();
        grid.RowItems = rowItem;
    }


    private static void OnColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var grid = d as ValveArrayDataGrid;
        // Every column gets a fixed width of 100 device-independent pixels.
        var width = (DataGridLength)(System.Convert.ToDouble(100));

        // Columns are removed first so that a new collection replaces the old columns rather than
        // adding to them; only assigning a new collection reaches this callback, not edits inside
        // the same collection.
        grid.dataGrid.Columns.Clear();
        for (var i = 0; i < grid.ColumnsNames.Count; i++)
            grid.dataGrid.Columns.Add(new DataGridTextColumn
            {
                Header = grid.ColumnsNames[i],
                Width = width
            });
    }

    private void Cell_OnMouseDown(object sender, MouseButtonEventArgs e)
    {
        // Walks up from the clicked element; a click on a column header stops the walk there and
        // falls through to Handled without toggling anything.
        var dependencyObject = e.OriginalSource as DependencyObject;
        // 向上遍历，直到找到 DataGridCell 类型的父节点
        while (dependencyObject != null && dependencyObject is not DataGridCell &&
               dependencyObject is not DataGridColumnHeader)
            dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
        if (dependencyObject is DataGridCell dataGridCell)
        {
            // 向上遍历，直到找到 DataGridRow 类型的父节点
            while (dependencyObject != null && dependencyObject is not DataGridRow)
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            if (dependencyObject is DataGridRow dataGridRow)
            {
                // 在这里处理点击事件
                var rowIndex = dataGrid.ItemContainerGenerator.IndexFromContainer(dataGridRow);
                // The column index is the column's display position, which matches its Map column
                // while columns keep their original order.
                var columnIndex = dataGridCell.Column.DisplayIndex;
                // Map must be at least as large as the grid in both dimensions, or this indexing
                // throws; 0 becomes 1 and any nonzero value becomes 0, e.g. 3 becomes 0.
                Map[rowIndex, columnIndex] = Map[rowIndex, columnIndex] == 0 ? 1 : 0; //改变阀门值
                dataGridCell.Content = Map[rowIndex, columnIndex] == 0 ? null : SelectedIcon;
                RaiseValveSelectedEvent(new Tuple<int, int, int>(rowIndex, columnIndex, Map[rowIndex, columnIndex]));
            }
        }

        // 阻止事件传播，以防止重复触发事件
        e.Handled = true;
    }

    /// <summary>
    /// 获取指定行指定列的单元格。如果对应的单元格为虚，则刷新（滚动）一次数据表
    /// </summary>
    /// <param name="row">数据表行索引</param>
    /// <param name="column">数据表列索引</param>
    /// <returns></returns>
    private DataGridCell GetCell(int row, int column)
    {
        // Returns null when the row has no container even after scrolling, which UpdateVisual
        // treats as a cell to skip.
        var rowContainer = GetRow(row);

        if (rowContainer != null)
        {
            var presenter = GetVisualChild<DataGridCellsPresenter>(rowContainer);
            // If column virtualization left the cell ungenerated, the column is scrolled into view
            // and the lookup is tried once more; a still-null result is returned as is.
            var cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            if (cell == null)
            {
                dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            }

            return cell;
        }

        return null;
    }

    /// <summary>
    /// 获取指定行的DataGridRow,若该行为null，刷新数据表将该行滚动到可视区域
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private DataGridRow GetRow(int index)
    {
        var row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
        // Only rows backed by an item are scrolled to; an index at or past Items.Count returns
        // null at once.
        if (row == null && index < dataGrid.Items.Count)
        {
            dataGrid.ScrollIntoView(dataGrid.Items[index]);
            row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
        }

        return row;
    }

    /// <summary>
    /// 在可视化树中查找第一个 T类型的子节点对象
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="parent"></param>
    /// <returns></returns>
    private T GetVisualChild<T>(DependencyObject parent) where T : Visual
    {
        var child = (T)default;
        // Depth-first search: each child is tested and then its whole subtree before the next
        // sibling is looked at; the result is null when nothing matches.
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var v = (Visual)VisualTreeHelper.GetChild(parent, i);
            child = v as T;
            if (child == null)
                child = GetVisualChild<T>(v);
            if (child != null)
                break;
        }

        return child;
    }

    /// <summary>
    /// Row model that carries only the row's display title.
    /// </summary>
    private class RowItem
    {
        public string Title { get; set; }
    }
}
