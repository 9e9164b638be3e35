/*
 * Templated control that shows a valve matrix in a DataGrid. RowsNames supply the rows,
 * ColumnsNames the columns, and the two-dimensional Map the cell states, with any non-zero entry
 * drawn as SelectedIcon. Clicking a cell toggles its Map entry between 0 and 1, redraws that cell
 * and raises the static ValveSelectedEvent. A full redraw from Map happens only when the static
 * TabItemIsLoadedEvent reports true, which every subscribed instance receives. The template must
 * contain a DataGrid named Part_DataGrid, which OnApplyTemplate picks up for column building and
 * click wiring.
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

namespace Ixdelia.BendMaster.UI.Controls
{
    public class ValveArrayDataGrid : Control
    {
        static ValveArrayDataGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ValveArrayDataGrid), new FrameworkPropertyMetadata(typeof(ValveArrayDataGrid)));
        }

        /// <summary>
        /// Set only by TabItemIsLoadedEvent; while it is false, UpdateVisual draws nothing.
        /// </summary>
        private bool _tabItemIsLoaded = false;
        /// <summary>
        /// Only replacing the collection rebuilds the columns. Adding to or removing from the same
        /// collection raises no callback, since only the property value is watched.
        /// </summary>
        public static readonly DependencyProperty ColumnsNamesProperty = DependencyProperty.Register("ColumnsNames", typeof(ObservableCollection<string>), typeof(ValveArrayDataGrid), new PropertyMetadata(null, OnColumnsChanged));
        public ObservableCollection<string> ColumnsNames
        {
            get { return (ObservableCollection<string>)GetValue(ColumnsNamesProperty); }
            set { SetValue(ColumnsNamesProperty, value); }
        }

        /// <summary>
        /// Replacing the collection rebuilds RowItems; edits made in place to the collection are
        /// not observed.
        /// </summary>
        public static readonly DependencyProperty RowsNamesProperty = DependencyProperty.Register("RowsNames", typeof(ObservableCollection<string>), typeof(ValveArrayDataGrid), new PropertyMetadata(null, OnRowsChanged));
        public ObservableCollection<string> RowsNames
        {
            get { return (ObservableCollection<string>)GetValue(RowsNamesProperty); }
            set { SetValue(RowsNamesProperty, value); }
        }

        public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register("SelectedBrush", typeof(Brush), typeof(ValveArrayDataGrid), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(0, 255, 0))));
        public Brush SelectedBrush
        {
            get { return (Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        public static readonly DependencyProperty UnSelectedBrushProperty = DependencyProperty.Register("UnSelectedBrush", typeof(Brush), typeof(ValveArrayDataGrid), new PropertyMetadata(Brushes.White));
        public Brush UnSelectedBrush
        {
            get { return (Brush)GetValue(UnSelectedBrushProperty); }
            set { SetValue(UnSelectedBrushProperty, value); }
        }

        /// <summary>
        /// Indexed as [row, column] and sized independently of the name collections. Clicks write
        /// into the array in place, so they raise no property change.
        /// </summary>
        public static readonly DependencyProperty MapProperty = DependencyProperty.Register("Map", typeof(int[,]), typeof(ValveArrayDataGrid), new PropertyMetadata(null, OnMapChnaged));
        public int[,] Map
        {
            get { return (int[,])GetValue(MapProperty); }
            set { SetValue(MapProperty, value); }
        }

        public static readonly DependencyProperty RowItemsProperty = DependencyProperty.Register("RowItems", typeof(List<RowItem>), typeof(ValveArrayDataGrid), new PropertyMetadata(null));
        public List<RowItem> RowItems
        {
            get { return (List<RowItem>)GetValue(RowItemsProperty); }
            set { SetValue(RowItemsProperty, value); }
        }

        public static readonly DependencyProperty SelectedIconProperty = DependencyProperty.Register("SelectedIcon", typeof(string), typeof(ValveArrayDataGrid), new PropertyMetadata(null));
        public string SelectedIcon
        {
            get { return (string)GetValue(SelectedIconProperty); }
            set { SetValue(SelectedIconProperty, value); }
        }

        public class RowItem
        {
            public string Title { get; set; }
        }

        /// <summary>
        /// Static, so one raise reaches every subscribed ValveArrayDataGrid at once; the sender
        /// passed is null.
        /// </summary>
        public static event EventHandler<bool> TabItemIsLoadedEvent;
        public static void RaiseTabItemIsLoadedEvent(bool isLoaded)
        {
            TabItemIsLoadedEvent?.Invoke(null, isLoaded);
        }
        /// <summary>
        /// Also static with a null sender; the tuple carries row, column and the new value.
        /// </summary>
        public static event EventHandler<Tuple<int, int, int>> ValveSelectedEvent;
        public static void RaiseValveSelectedEvent(Tuple<int, int, int> tuple)
        {
            ValveSelectedEvent?.Invoke(null, tuple);
        }
        public ValveArrayDataGrid()
        {
            // The handler is removed from the static event on Unloaded and added again on Loaded,
            // so the event does not keep an unloaded instance referenced.
            TabItemIsLoadedEvent += OnTabItemIsLoaded;
            Loaded += (s, e) =>
            {
                // Removing first keeps a single subscription, because the constructor has already
                // subscribed before the first Loaded fires.
                TabItemIsLoadedEvent -= OnTabItemIsLoaded;
                TabItemIsLoadedEvent += OnTabItemIsLoaded;
            };
            Unloaded += (s, e) => TabItemIsLoadedEvent -= OnTabItemIsLoaded;
        }

        private void OnTabItemIsLoaded(object s, bool b)
        {
            _tabItemIsLoaded = b;
            this.UpdateVisual();
        }

        /// <summary>
        /// As async void, it returns to the caller at the first await, and the caller cannot
        /// observe its completion or its exceptions.
        /// </summary>
        private async void UpdateVisual()
        {
            if(RowsNames != null && ColumnsNames != null && Map != null && _tabItemIsLoaded)
            {
                // Polls every 10 ms until the control is loaded, since the row and cell containers
                // read below exist only after loading.
                while (IsLoaded == false)
                {
                    await Task.Delay(10);
                }
                // Map's dimensions bound the loops, so a 2 by 3 Map visits six cells row by row;
                // cells that GetCell cannot find are skipped.
                int row = Map.GetLength(0);
                int column = Map.GetLength(1);
                for(int i = 0; i< row; i++)
                {
                    for(int j=0; j< column; j++)
                    {
                        var cell = GetCell(i, j);
                        if (cell != null)
                        {
                            // 0 clears the cell and any other value shows SelectedIcon, as clicks
                            // do.
                            cell.Content = Map[i, j] == 0 ? null : SelectedIcon;
                        }
                    }
                }
            }
        }
        private static void OnMapChnaged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        private static void OnRowsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // For names A and B, this builds two RowItems titled A and B. The old list is cleared
            // first, so anything still holding it sees it empty.
            var dg = d as ValveArrayDataGrid;
            var rowItems = new List<RowItem>();
            for (int i = 0; i < dg.RowsNames.Count; i++)
            {
                rowItems.Add(new RowItem { Title = dg.RowsNames[i] });
            }
            dg.RowItems?.Clear();
            dg.RowItems = rowItems;
        }
        private static void OnColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dg = d as ValveArrayDataGrid;
            // Each name becomes a text column 100 pixels wide, headed by that name. Clearing first
            // keeps repeated calls from stacking columns.
            DataGridLength width = 100;
            // This needs the template applied first. dataGrid is null until OnApplyTemplate runs,
            // which builds the columns itself.
            if (dg.dataGrid == null)
            {
                return;
            }
            dg.dataGrid.Columns.Clear();
            for (int i = 0; i < dg.ColumnsNames.Count; i++)
            {
                dg.dataGrid.Columns.Add(new DataGridTextColumn
                {
                    Header = dg.ColumnsNames[i],
                    Width = width
                });
            }
        }

        private void Cell_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to the nearest cell or column header. Header
            // clicks and clicks outside a cell leave Map unchanged.
            DependencyObject originalSource = e.OriginalSource as DependencyObject;
            while (originalSource != null && originalSource is not DataGridCell && originalSource is not DataGridColumnHeader)
            {
                originalSource = VisualTreeHelper.GetParent(originalSource);
            }
            if (originalSource is DataGridCell cell)
            {
                while (originalSource != null && originalSource is not DataGridRow)
                {
                    originalSource = VisualTreeHelper.GetParent(originalSource);
                }

                if (originalSource is DataGridRow dataGridRow)
                {
                    // The row's position in the grid's items gives the Map row, and the column's
                    // DisplayIndex gives the Map column, so reordered columns map by display
                    // position.
                    var rowIndex = this.dataGrid.ItemContainerGenerator.IndexFromContainer(dataGridRow);
                    var columnIndex = cell.Column.DisplayIndex;
                    // Toggle: 0 becomes 1, and any non-zero value, such as 2, becomes 0.
                    Map[rowIndex, columnIndex] = Map[rowIndex, columnIndex] == 0 ? 1 : 0;
                    cell.Content = Map[rowIndex, columnIndex] == 0 ? null : SelectedIcon;
                    RaiseValveSelectedEvent(new Tuple<int, int, int>(rowIndex, columnIndex, Map[rowIndex, columnIndex]));
                }
            }
            // Marked handled even when no cell was hit.
            e.Handled = true;
        }

        /// <summary>
        /// 单元格
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <returns></returns>
        private DataGridCell GetCell(int row, int column)
        {
            // Gets the row container, then the cell through the row's DataGridCellsPresenter. A
            // cell not yet generated is scrolled into view by row and column and fetched again.
            DataGridRow rowContainer = this.GetRow(row);
            if (rowContainer != null)
            {
                DataGridCellsPresenter presenter = this.GetVisualChild<DataGridCellsPresenter>(rowContainer);
                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                if (cell == null)
                {
                    this.dataGrid.ScrollIntoView(rowContainer, this.dataGrid.Columns[column]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                return cell;
            }
            return null;
        }
        /// <summary>
        /// 返回所在行
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private DataGridRow GetRow(int index)
        {
            // ContainerFromIndex returns null for rows the grid has not generated. Scrolling the
            // item into view creates the container for the second lookup.
            DataGridRow row = (DataGridRow)this.dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null && index < this.dataGrid.Items.Count)
            {
                this.dataGrid.ScrollIntoView(this.dataGrid.Items[index]);
                row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        private T GetVisualChild<T>(Visual parent) where T : Visual
        {
            // Depth-first: each child is tested, and then searched, before its next sibling.
            T child = default;
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        // Override the OnApplyTemplate method to handle control template changes.
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Assuming "Part_DataGrid" is the x:Name of the DataGrid in the ControlTemplate
            dataGrid = GetTemplateChild("Part_DataGrid") as DataGrid;

            // Subscribe to the LoadingRow event, for instance
            if (dataGrid != null)
            {
                // Click handling is attached per row as each row container loads.
                dataGrid.LoadingRow += DataGrid_LoadingRow;
                if (ColumnsNames != null)
                {
                    // Columns set before the template was applied are built now, since
                    // OnColumnsChanged returned early then.
                    OnColumnsChanged(this, default);
                }
            }
        }

        /// <summary>
        /// Null until OnApplyTemplate runs, and still null after it when the template lacks
        /// Part_DataGrid.
        /// </summary>
        public DataGrid dataGrid;

        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Rows without an element named InnerGrid get no click handling.
            var mainGrid = e.Row.FindName("InnerGrid") as Grid;
            if (mainGrid != null)
            {
                mainGrid.MouseDown += Cell_OnMouseDown;
            }
        }
    }
}
