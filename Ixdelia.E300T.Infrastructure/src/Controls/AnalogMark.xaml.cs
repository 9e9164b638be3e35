/*
 * Shows four editable x/y points as a line chart with a hover crosshair. On each render, OnRender
 * binds eight InputButtons to the Datalist pairs through SetBindings, whose converters take the
 * unit from the enclosing UserControl's DataContext. RefreshPlot then rounds the pairs into the
 * shared xs and ys arrays and draws them. The mouse handlers read those same arrays to put the
 * vertical line at the cursor and the horizontal line at the interpolated y. The constructor must
 * resolve TheApp, because RefreshPlot reads its current length unit.
 */
using Ixdelia.E300T.Infrastructure.Conveters;
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.Infrastructure.Extensions;
using Ixdelia.E300T.Infrastructure.Interfaces;
using Ixdelia.E300T.Infrastructure.Models;
using Ixdelia.E300T.UI.Components;
using Ixdelia.E300T.UI.Controls;
using NLog;
using Prism.Ioc;
using ScottPlot.Plottable;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using InputButton = Ixdelia.E300T.UI.Controls.InputButton;
namespace Ixdelia.E300T.Infrastructure.Controls
{
    /// <summary>
    /// AnalogMark.xaml 的交互逻辑
    /// </summary>
    public partial class AnalogMark : UserControl
    {


        /// <summary>
        /// Chooses the binding SetBindings attaches: Length and Pressure use a multi-binding with
        /// the ancestor's unit property, and None uses a single binding with
        /// GeneralDataPointConveter.
        /// </summary>
        public enum UnitType
        {
            Length,
            Pressure,
            None
        }

        #region 依赖属性

        public static readonly DependencyProperty PlotContentProperty = DependencyProperty.Register("PlotContent", typeof(object), typeof(AnalogMark), new PropertyMetadata(null));

        public static readonly DependencyProperty XHeaderProperty = DependencyProperty.Register("XHeader", typeof(string), typeof(AnalogMark), new PropertyMetadata(null));

        public static readonly DependencyProperty YHeaderProperty = DependencyProperty.Register("YHeader", typeof(string), typeof(AnalogMark), new PropertyMetadata(null));

        public static readonly DependencyProperty XUnitTypeProperty = DependencyProperty.Register("XUnitType", typeof(UnitType), typeof(AnalogMark),new PropertyMetadata(UnitType.None));

        public static readonly DependencyProperty YUnitTypeProperty = DependencyProperty.Register("YUnitType", typeof(UnitType), typeof(AnalogMark), new PropertyMetadata(UnitType.None));

        /// <summary>
        /// AffectsRender makes assigning a different list trigger OnRender, which rebinds the
        /// buttons and redraws; changing items inside the same list instance raises no property
        /// change. The list is read as four (x, y) pairs, one per button row.
        /// </summary>
        public static readonly DependencyProperty DatalistProperty = DependencyProperty.Register(nameof(Datalist), typeof(List<Tuple<Parameter, Parameter>>), typeof(AnalogMark), new FrameworkPropertyMetadata(null,FrameworkPropertyMetadataOptions.AffectsRender));
        public object PlotContent
        {
            get { return GetValue(PlotContentProperty); }
            set { SetValue(PlotContentProperty, value); }
        }
        public string XHeader
        {
            get { return (string)GetValue(XHeaderProperty); }
            set { SetValue(XHeaderProperty, value); }
        }
        public string YHeader
        {
            get { return (string)GetValue(YHeaderProperty); }
            set { SetValue(YHeaderProperty, value); }
        }
        public UnitType XUnitType
        {
            get { return (UnitType)GetValue(XUnitTypeProperty); }
            set { SetValue(XUnitTypeProperty, value); }
        }
        public UnitType YUnitType
        {
            get { return (UnitType)GetValue(YUnitTypeProperty); }
            set { SetValue(YUnitTypeProperty, value); }
        }
        public List<Tuple<Parameter, Parameter>> Datalist
        {
            get { return (List<Tuple<Parameter, Parameter>>)GetValue(DatalistProperty); }
            set { SetValue(DatalistProperty, value); }
        }
        #endregion

        /// <summary>
        /// Replaced by SetVerticalLine and SetHorizontalLine each time RefreshPlot reaches its
        /// drawing step; the mouse handlers return early while _vLine is still null.
        /// </summary>
        private VLine _vLine;
        private HLine _hLine;
        /// <summary>
        /// Four-slot point buffers written by RefreshPlot and read by the mouse handlers; Datalist
        /// entry i maps to slot i.
        /// </summary>
        private double[] xs = new double[4];
        private double[] ys = new double[4];
        private ILogger _log = LogManager.GetLogger("AnalogMark");
        /// <summary>
        /// Supplies CurrentLengthUnit, which decides between two and three decimals in RefreshPlot.
        /// </summary>
        private readonly TheApp theApp;
        public AnalogMark()
        {
            InitializeComponent();
            // Turns off ScottPlot's double-click benchmark overlay, so double clicks on the chart
            // do not toggle it.
            plot.Configuration.DoubleClickBenchmark = false;
            var containerProvider = ContainerLocator.Container.Resolve<IContainerProvider>();
            // Takes the first TheApp the file manager returns for a match-all predicate; indexing
            // [0] throws if none is stored, so construction needs one to exist.
            theApp = containerProvider.Resolve<IFileManager<TheApp>>().Search(s => true)[0];
        }
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Needs Datalist entries 0 to 3: each Item1 is bound with the X unit, each Item2 with
            // the Y unit, and the Parameter itself becomes the button's command argument. Without
            // a list, the plot still redraws from the current xs and ys.
            if (Datalist != null)
            {
                SetBindings(InputButton1_1, Datalist[0].Item1, XUnitType);

                InputButton1_1.CommandParameter = Datalist[0].Item1;
                SetBindings(InputButton1_2, Datalist[0].Item2, YUnitType);

                InputButton1_2.CommandParameter = Datalist[0].Item2;

                SetBindings(InputButton2_1, Datalist[1].Item1, XUnitType);

                InputButton2_1.CommandParameter = Datalist[1].Item1;
                SetBindings(InputButton2_2, Datalist[1].Item2, YUnitType);

                InputButton2_2.CommandParameter = Datalist[1].Item2;

                SetBindings(InputButton3_1, Datalist[2].Item1, XUnitType);

                InputButton3_1.CommandParameter = Datalist[2].Item1;

                SetBindings(InputButton3_2, Datalist[2].Item2, YUnitType);

                InputButton3_2.CommandParameter = Datalist[2].Item2;

                SetBindings(InputButton4_1, Datalist[3].Item1, XUnitType);

                InputButton4_1.CommandParameter = Datalist[3].Item1;

                SetBindings(InputButton4_2, Datalist[3].Item2, YUnitType);

                InputButton4_2.CommandParameter = Datalist[3].Item2;
            }

            RefreshPlot();
        }

        //设置按钮上的绑定
        private void SetBindings(InputButton button, Parameter data, UnitType unit)
        {
            // The binding is rebuilt on every render, so the previous Value binding is removed
            // first.
            BindingOperations.ClearBinding(button, InputButton.ValueProperty);

            DependencyObject obj = this;

            // Walks up the visual tree to the nearest ancestor UserControl; its DataContext
            // supplies the unit and decimal-count properties the converters read.
            do
            {
                obj = VisualTreeHelper.GetParent(obj);
            }
            while (!(obj is UserControl));

            MultiBinding multiBinding = new MultiBinding();

            Binding bind = new Binding();
            bind.Path = new PropertyPath("Value");
            bind.Source = data;

            Binding bind1 = new Binding();
            bind1.Source = (obj as FrameworkElement).DataContext;

            Binding bind2;

            bind2 = new Binding
            {
                Path = new PropertyPath("CDataPointNum"),
                Source = (obj as FrameworkElement).DataContext
            };
            // The converters depend on this order: value first, then unit, then the decimal count,
            // which is added for Length only.
            multiBinding.Bindings.Add(bind);
            multiBinding.Bindings.Add(bind1);
            switch (unit)
            {
                case UnitType.Length:
                    bind1.Path = new PropertyPath("LengthUnit");
                    multiBinding.Bindings.Add(bind2);//bind2 是保留小数的位数，只有在长度单位上需要，压力不需要
                    multiBinding.Converter = new LengthUnitConveter();
                    BindingOperations.SetBinding(button, InputButton.ValueProperty, multiBinding);
                    break;
                case UnitType.Pressure:
                    bind1.Path = new PropertyPath("PressureUnit");
                    multiBinding.Converter = new PressureUnitConveter();
                    BindingOperations.SetBinding(button, InputButton.ValueProperty, multiBinding);
                    break;
                default:
                    // With no unit, only the raw Value binding is used, formatted by
                    // GeneralDataPointConveter.
                    bind.Converter = new GeneralDataPointConveter();

                    BindingOperations.SetBinding(button, InputButton.ValueProperty, bind);
                    break;
            }

        }
        // 绘制折线图
        private void RefreshPlot()
        {
            if (Datalist != null)
            {
                for (int i = 0; i < Datalist.Count(); i++)
                {
                    if (Datalist[i].Item1.Value != null)
                    {
                        // X gets two decimals, and in inch mode that result goes through
                        // Get45RuleValue again with three decimals.
                        xs[i] = (double)StringExtension.Get45RuleValue<double>("", System.Convert.ToDouble(Datalist[i].Item1.Value), 2);
                        if (theApp.CurrentLengthUnit == LengthUnit.inch)
                        {
                            xs[i] = (double)StringExtension.Get45RuleValue<double>("", xs[i], 3);
                        }
                    }
                    else
                    {
                        xs[i] = (double)StringExtension.Get45RuleValue<double>("", System.Convert.ToDouble(Datalist[i].Item1.Value), 2);
                    }
                    if (Datalist[i].Item2.Value != null)
                    {
                        // Y is rounded once, with three decimals in inch mode and two otherwise.
                        int decimalpoints = 2;
                        if (theApp.CurrentLengthUnit == LengthUnit.inch)
                        {
                            decimalpoints = 3;
                        }
                        ys[i] = (double)StringExtension.Get45RuleValue<double>("", System.Convert.ToDouble(Datalist[i].Item2.Value), decimalpoints);
                    }
                    else
                    {
                        ys[i] = (double)StringExtension.Get45RuleValue<double>("", System.Convert.ToDouble(Datalist[i].Item2.Value), 2);
                    }

                    // Stops before drawing as soon as a point has both coordinates below 0.0001,
                    // which includes zero and negative values; the remaining slots keep their old
                    // values and the chart is not updated.
                    if ((xs[i] - 0.0) < 0.0001 && (ys[i] - 0.0) < 0.0001)
                        return;

                }
            }

            // New crosshair lines are added on every draw and stay hidden until a mouse press.
            SetVerticalLine();
            SetHorizontalLine();
            plot.Plot.XLabel(XHeader);
            plot.Plot.YLabel(YHeader);



            // Both axes are locked so that mouse drags move the crosshair instead of panning;
            // AxisAuto then fits the limits to the points.
            plot.Configuration.LockHorizontalAxis = true;
            plot.Configuration.LockVerticalAxis = true;

            plot.Plot.AddScatterLines(xs, ys);
            plot.Plot.AxisAuto();
            plot.Refresh();
        }

        /// <summary>
        /// Rounds to the nearest multiple of 0.005: 1.2374 / 0.005 = 247.48, which rounds to 247,
        /// and 247 × 0.005 gives 1.235. Math.Round's default rule sends exact halves to the even
        /// multiple.
        /// </summary>
        private double CustomSnapFunction(double value)
        {
            return (int)Math.Round(value / 0.005) * 0.005;
        }

        // 设置垂直线
        private void SetVerticalLine()
        {

            _vLine = plot.Plot.AddVerticalLine(5);
            _vLine.IsVisible = false;
            _vLine.DragEnabled = true;
            // Dragging is limited to X from 0 to 100; the line starts hidden at X = 5.
            _vLine.DragLimitMin = 0;
            _vLine.DragLimitMax = 100;
            _vLine.Color = System.Drawing.ColorTranslator.FromHtml("#0e6a97");
            _vLine.PositionLabel = true;
            _vLine.PositionLabelBackground = System.Drawing.ColorTranslator.FromHtml("#0e6a97"); ;

            ScottPlot.SnapLogic.NoSnap1D noSnap = new ScottPlot.SnapLogic.NoSnap1D();
            ScottPlot.SnapLogic.Custom1D snap = new ScottPlot.SnapLogic.Custom1D(CustomSnapFunction);

            // Independent2D takes the X snap first and the Y snap second, so dragging snaps X to
            // 0.005 steps and leaves Y free.
            _vLine.DragSnap = new ScottPlot.SnapLogic.Independent2D(snap, noSnap);
        }

        // 设置水平线
        private void SetHorizontalLine()
        {
            _hLine = plot.Plot.AddHorizontalLine(5);
            _hLine.IsVisible = false;
            // This line cannot be dragged; only the mouse handlers set its Y, from the
            // interpolated curve.
            _hLine.DragEnabled = false;
            _hLine.DragLimitMin = 0;
            _hLine.DragLimitMax = 100;
            _hLine.Color = System.Drawing.ColorTranslator.FromHtml("#0e6a97");
            _hLine.PositionLabel = true;
            _hLine.PositionLabelBackground = System.Drawing.ColorTranslator.FromHtml("#0e6a97"); ;

            ScottPlot.SnapLogic.NoSnap1D noSnap = new ScottPlot.SnapLogic.NoSnap1D();
            ScottPlot.SnapLogic.Custom1D snap = new ScottPlot.SnapLogic.Custom1D(CustomSnapFunction);

            _hLine.DragSnap = new ScottPlot.SnapLogic.Independent2D(snap, noSnap);
        }

        // 处理鼠标按下事件
        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // The cursor is converted to plot coordinates, and only X is used to place the lines.
            var pt = plot.GetMouseCoordinates();
            double mouseX = pt.x;
            double mouseY = pt.y;

            if (_vLine == null)
                return;

            _vLine.X = mouseX;
            _vLine.IsVisible = true;

            // 根据鼠标位置更新_hLine的位置
            for (int i = 0; i < xs.Count(); i++)
            {
                // Finds the first point whose x is at or right of the cursor and interpolates
                // linearly from the previous point, so xs must ascend. With xs = 0,10,20,30, ys =
                // 0,5,15,20 and cursor x = 15, i = 2 and y = 5 + (15 − 5) × (15 − 10) / (20 − 10)
                // = 10. Left of xs[0] the result is ys[0]; right of xs[3] nothing matches and
                // _hLine keeps its last Y.
                if (_vLine.X <= xs[i])
                {
                    if (i == 0)
                    {
                        _hLine.Y = ys[0];
                    }
                    else
                    {
                        _hLine.Y = ys[i - 1] + (ys[i] - ys[i - 1]) * (_vLine.X - xs[i - 1]) / (xs[i] - xs[i - 1]);
                    }
                    break;
                }
            }

            // Both lines become visible here, but nothing is drawn until the next Refresh, such as
            // the one at the end of OnMouseMove.
            _hLine.IsVisible = true;
        }

        // 处理鼠标移动事件
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            int mouseX = (int)e.MouseDevice.GetPosition(plot).X;
            int mouseY = (int)e.MouseDevice.GetPosition(plot).Y;
            var pt = plot.GetMouseCoordinates();
            double mouseX2 = pt.x;
            double mouseY2 = pt.y;

            if (_vLine == null)
                return;
            // Runs the same lookup as OnMouseDown on every move, then ends with a Refresh so the
            // moved lines appear.
            _vLine.X = mouseX2;

            // 根据鼠标位置更新_hLine的位置
            for (int i = 0; i < xs.Count(); i++)
            {
                if (_vLine.X <= xs[i])
                {
                    if (i == 0)
                    {
                        _hLine.Y = ys[0];
                    }
                    else
                    {
                        _hLine.Y = ys[i - 1] + (ys[i] - ys[i - 1]) * (_vLine.X - xs[i - 1]) / (xs[i] - xs[i - 1]);
                    }
                    break;
                }
            }

            plot.Refresh();
        }

        // 处理鼠标离开事件
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            if (_vLine == null)
                return;
            // Hides both lines and redraws, so the crosshair disappears once the pointer leaves
            // the chart.
            _vLine.IsVisible = false;
            _hLine.IsVisible = false;
            plot.Refresh();
        }
    }
}
