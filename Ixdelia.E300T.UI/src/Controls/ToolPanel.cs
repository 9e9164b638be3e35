/*
 * Draws the ToolModel items of the bound Tools collection as Tool elements inside the templated
 * grid and lets the user drag them along the X axis. Machine units become pixels through
 * ActualWidth/MachineWidth horizontally and ActualHeight/ToolRef vertically. Add and Remove
 * notifications on Tools create or delete elements, and property changes on each model resize or
 * move its element. A mouse-down selects a tool, computes its allowed travel range and hooks
 * window-level move and up handlers. Each move shifts the grouped models by one delta, and
 * mouse-up may snap to a tool of the other type or, in Single mode, merge or split segments in
 * ToolConfiguration_Save and rebuild ShowListTools.
 */
using Ixdelia.E300T.UI.Components;
using Ixdelia.E300T.UI.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixdelia.E300T.UI.Controls
{
    /// <summary>
    /// Every drawn element is a Tool, and most handlers below enumerate canvGrid.Children expecting
    /// that.
    /// </summary>
    public class ToolPanel : Control
    {
        static ToolPanel()
        {
            // With the default style key set to this type, WPF looks up a theme style for
            // ToolPanel; its template has to supply the Grid named canvGrid that every handler
            // draws into.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolPanel), new FrameworkPropertyMetadata(typeof(ToolPanel)));
        }

        /// <summary>
        /// Host for the drawn Tool elements; it stays null until OnApplyTemplate has run, so the
        /// collection handlers need the template applied first.
        /// </summary>
        private Grid canvGrid;
        /// <summary>
        /// Pixels per machine unit horizontally; for example, ActualWidth 1500 and MachineWidth
        /// 3000 give 0.5, so a Location of 600 becomes a 300-pixel left margin.
        /// </summary>
        double scale_x;
        /// <summary>
        /// Pixels per machine unit vertically, taken from ActualHeight and ToolRef; both scales are
        /// recomputed only when the Tools collection raises a change.
        /// </summary>
        double scale_y;
        /// <summary>
        /// Last mouse position relative to the panel; it is reset after each processed move so
        /// every move event handles only the new delta.
        /// </summary>
        private Point startPoint;

        /// <summary>
        /// Lower bound, in machine units, for the dragged tool's Location; set on mouse-down and
        /// used to clamp leftward moves.
        /// </summary>
        private double moveMin;
        /// <summary>
        /// Upper bound, in machine units, for the dragged tool's End; rightward moves clamp so that
        /// Location + Length does not pass it.
        /// </summary>
        private double moveMax;
        /// <summary>
        /// Copy of the dragged model taken at mouse-down; on release its Location and End are
        /// compared with toolModel to tell whether the piece came from the front or the back edge
        /// of its segment.
        /// </summary>
        private ToolModel rembMoveTool;
        /// <summary>
        /// Chooses between the Single and Block branches in the drag and release handlers; the
        /// registered default is Block.
        /// </summary>
        public EditMode CurrentMode
        {
            get { return (EditMode)GetValue(CurrentModeProperty); }
            set { SetValue(CurrentModeProperty, value); }
        }

        /// <summary>
        /// Machine length in the same units as ToolModel.Location; it is the divisor for scale_x
        /// and the right end of every clamping range, and 0 makes scale_x infinite or NaN.
        /// </summary>
        public int MachineWidth
        {
            get { return (int)GetValue(MachineWidthProperty); }
            set { SetValue(MachineWidthProperty, value); }
        }

        /// <summary>
        /// Vertical machine extent used as the divisor for scale_y, so a tool of height 160 fills
        /// half the panel with the default 320.
        /// </summary>
        public double ToolRef
        {
            get { return (double)GetValue(ToolRefProperty); }
            set { SetValue(ToolRefProperty, value); }
        }

        /// <summary>
        /// Set to true after a drag changes positions; this control only ever raises it, so
        /// resetting it is up to the binding side.
        /// </summary>
        public bool IsMoudlePropertiesModified
        {
            get { return (bool)GetValue(IsMoudlePropertiesModifiedProperty); }
            set { SetValue(IsMoudlePropertiesModifiedProperty, value); }
        }
        /// <summary>
        /// Saved segment configuration; on mouse-down the entry matching SelectedToolInList becomes
        /// toolModel, and Single-mode releases add, remove, lengthen or shorten entries here.
        /// </summary>
        public ObservableCollection<ToolModel> ToolConfiguration_Save
        {
            get { return (ObservableCollection<ToolModel>)GetValue(ToolConfiguration_SaveProperty); }
            set { SetValue(ToolConfiguration_SaveProperty, value); }
        }
        /// <summary>
        /// List-side copies of the current segment's pieces; in Block mode they supply the
        /// collision edges, and Single-mode merges clear and refill it from Tools.
        /// </summary>
        public ObservableCollection<ToolModel> ShowListTools
        {
            get { return (ObservableCollection<ToolModel>)GetValue(ShowListToolsProperty); }
            set { SetValue(ShowListToolsProperty, value); }
        }

        /// <summary>
        /// The ShowListTools entry for the piece being edited; drag deltas are mirrored onto it,
        /// and its Location and End anchor the range and merge lookups.
        /// </summary>
        public ToolModel SelectedToolInList
        {
            get { return (ToolModel)GetValue(SelectedToolInListProperty); }
            set { SetValue(SelectedToolInListProperty, value); }
        }

        /// <summary>
        /// Models that are drawn; OnToolsChanged moves the CollectionChanged subscription whenever
        /// a new collection is assigned.
        /// </summary>
        public ObservableCollection<ToolModel> Tools
        {
            get { return (ObservableCollection<ToolModel>)GetValue(ToolsProperty); }
            set { SetValue(ToolsProperty, value); }
        }
        /// <summary>
        /// Model of the clicked element; changing it runs OnSelectedToolChanged, which refreshes
        /// highlights and rebuilds moveToolModelList.
        /// </summary>
        public ToolModel SelectedTool
        {
            get { return (ToolModel)GetValue(SelectedToolProperty); }
            set { SetValue(SelectedToolProperty, value); }
        }
        public override void OnApplyTemplate()
        {
            // Returns null when the template has no Grid named canvGrid.
            canvGrid = GetTemplateChild("canvGrid") as Grid;
        }
        /// <summary>
        /// Entry in ToolConfiguration_Save matching SelectedToolInList; in Single mode it keeps its
        /// earlier value when no entry matches, so it can outlive one drag.
        /// </summary>
        ToolModel toolModel;
        /// <summary>
        /// Element under the current drag; the release handler sets it back to null after a snap is
        /// applied or refused.
        /// </summary>
        private Tool moveTool = null;
        /// <summary>
        /// Element of the other tool type found within 30 pixels during a Block drag; mouse-up
        /// snaps moveTool onto its left edge.
        /// </summary>
        private Tool pairTool = null;
        /// <summary>
        /// Records that at least one move event ran, so mouse-up pushes the final position into
        /// toolModel and flags the change.
        /// </summary>
        private bool isMoved = false;
        private static void OnToolsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing the old collection keeps a replaced collection from adding or removing
            // elements here. Items already in the new collection are not drawn; elements appear
            // only for later Add notifications.
            ToolPanel panel = d as ToolPanel;

            if (e.OldValue is ObservableCollection<ToolModel> oldCollection)
            {
                oldCollection.CollectionChanged -= panel.OnToolsCollectionChanged;
            }
            if (e.NewValue is ObservableCollection<ToolModel> newCollection)
            {
                newCollection.CollectionChanged += panel.OnToolsCollectionChanged;
            }
        }

        private void OnToolsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Recomputed on every notification, so a panel resized since the last change is
            // rescaled only for elements created or updated from now on.
            scale_x = ActualWidth / MachineWidth;
            scale_y = ActualHeight / ToolRef;
            // Only Add, Remove and Reset are handled; Replace and Move notifications change
            // nothing on screen.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (ToolModel tool in e.NewItems)
                {
                    // The subscription lets later Length, Height and Location edits reach the
                    // drawn element through OnToolModelPropertyChanged.
                    tool.PropertyChanged += OnToolModelPropertyChanged;

                    // Punch tools hang from the top edge and die tools sit on the bottom edge;
                    // both use the left margin as their X position. With scale_x 0.5, Location 600
                    // and Length 200 give a 300-pixel margin and a 100-pixel width.
                    if (tool.Type == ToolType.Punch)
                    {
                        var uiTool = new Tool
                        {
                            ToolData = tool,
                            Type = tool.Type,
                            Width = tool.Length * scale_x,
                            Height = tool.Height * scale_y,
                            VerticalAlignment = VerticalAlignment.Top,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            Margin = new Thickness(tool.Location * scale_x, 0, 0, 0),
                        };
                        uiTool.MouseDown += Border_MouseDown; // 每个 Tool 注册鼠标事件
                        // Carries a selection already set on the model over to the new element.
                        if (tool.IsSelected) uiTool.IsSelected = true;
                        canvGrid.Children.Add(uiTool);
                    }
                    // Models of any type other than Punch or Die get no element, though they stay
                    // subscribed.
                    if (tool.Type == ToolType.Die)
                    {
                        var uiTool = new Tool
                        {
                            ToolData = tool,
                            Type = tool.Type,
                            Width = tool.Length * scale_x,
                            Height = tool.Height * scale_y,
                            VerticalAlignment = VerticalAlignment.Bottom,
                            HorizontalAlignment = HorizontalAlignment.Left,
                            Margin = new Thickness(tool.Location * scale_x, 0, 0, 0),
                        };
                        uiTool.MouseDown += Border_MouseDown; // 每个 Tool 注册鼠标事件

                        if (tool.IsSelected) uiTool.IsSelected = true;
                        canvGrid.Children.Add(uiTool);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (ToolModel oldTool in e.OldItems)
                {
                    // Detaching here keeps a removed model's property changes from updating the
                    // grid.
                    oldTool.PropertyChanged -= OnToolModelPropertyChanged;

                    // 移除对应的子元素
                    var rectsToRemove = canvGrid.Children
                        .OfType<UIElement>()
                        .Where(t => t is Tool s && s.ToolData == oldTool)
                        .ToList();

                    // The matches were materialized with ToList first, because removing from
                    // Children while enumerating it would break the enumerator.
                    foreach (var rect in rectsToRemove)
                    {
                        canvGrid.Children.Remove(rect);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Every element is removed; nothing is redrawn until new Add notifications arrive.
                canvGrid.Children.Clear();
            }
        }

        /// <summary>
        /// Finds the element bound to the changed model and updates only the matching dimension
        /// with the current scales, stopping at the first match. Location is rounded to two decimal
        /// pixels, the same rounding the drag handler uses for margins.
        /// </summary>
        private void OnToolModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var tool = sender as ToolModel;
            foreach (Tool item in canvGrid.Children)
            {
                if (item.ToolData == tool)
                {
                    if (e.PropertyName == "Length")
                        item.Width = tool.Length * scale_x;
                    if (e.PropertyName == "Location")
                        item.Margin = new Thickness(Math.Round(tool.Location * scale_x, 2), 0, 0, 0);
                    if (e.PropertyName == "Height")
                        item.Height = tool.Height * scale_y;
                    break;
                }
            }
        }
        private List<ToolModel> moveToolModelList = new ();
        private static void OnSelectedToolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
           ToolPanel panel = d as ToolPanel;
            // The static callback only forwards to the instance method.
            panel.RefreshSelectedToolHighlight();
        }

        // 刷新工具高亮（关键方法）
        private void RefreshSelectedToolHighlight()
        {
            // Clearing SelectedTool deselects every element and its model and leaves
            // moveToolModelList as it was.
            if (SelectedTool == null)
            {
                foreach (Tool item in canvGrid.Children)
                {
                    item.IsSelected = false;
                    item.ToolData.IsSelected = false;
                }
                return;
            }
            // Rebuilds the drag group: each tool in Tools for which IsWithin(SelectedToolInList,
            // 0.0001) holds is selected and added, and tools for which SelectedTool.IsWithin(tool,
            // 0.0001) fails are deselected. Every model in this list receives the same Location
            // delta during a drag.
            moveToolModelList?.Clear();
            foreach (var tool in Tools)
            {
                if (!SelectedTool.IsWithin(tool, 0.0001))
                {
                    tool.IsSelected = false;
                }

                if (tool.IsWithin(SelectedToolInList, 0.0001))
                {
                    tool.IsSelected = true;
                    moveToolModelList.Add(tool);
                }
                // 更新 UI 控件的状态
                foreach (UIElement child in canvGrid.Children)
                {
                    // Mirrors the model flag onto its element so the highlight follows the model.
                    if (child is Tool uiTool && uiTool.ToolData == tool)
                    {
                        uiTool.IsSelected = tool.IsSelected;
                    }
                }
            }
        }
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clears every highlight before the clicked element is marked.
            foreach (var item in canvGrid.Children)
            {
                (item as Tool).IsSelected = false;
            }
            moveTool = sender as Tool;
            // 更新 ToolModel 的选中状态（MVVM 推荐的方式）
            moveTool.IsSelected = true;
            moveTool.ToolData.IsSelected = true;
            //记录初始的toolModel
            rembMoveTool = new ToolModel(moveTool.ToolData);
            // Assigning SelectedTool refreshes highlights only when the value changes, so the
            // explicit refresh below also covers a second click on the same tool and rebuilds
            // moveToolModelList.
            SelectedTool = moveTool.ToolData;
            SelectedTool.IsSelected = true;
            // 刷新其他工具的高亮状态
            RefreshSelectedToolHighlight();

            // Stored in panel coordinates, the same frame that the move handler measures deltas
            // in.
            startPoint = e.GetPosition(this);

            // Seeding with 0 and MachineWidth makes the machine ends the outermost limits when no
            // neighbour of the same type lies on one side.
            List<double> points = new List<double>() { 0, MachineWidth };


            // 获取所有底模或上模的碰撞边界
            if (CurrentMode == EditMode.Block)
            {
                foreach (var item in ShowListTools)
                {
                    if (item.Type == SelectedTool.Type)
                    {
                        points.Add(item.Location);
                        points.Add(item.End);
                    }
                }
                points.Sort();
                // 只能在这个区间内移动
                moveMin = points[points.LastIndexOf(SelectedToolInList.Location) - 1] + SelectedTool.Location - SelectedToolInList.Location;
                moveMax = points[points.IndexOf(SelectedToolInList.End) + 1] - SelectedToolInList.End + SelectedTool.End;
                toolModel = ToolConfiguration_Save.FirstOrDefault(s => SelectedToolInList.IsWithin(s, 0.0001));
            }
            else
            {
                // Single mode takes edges from Tools of the same type. With sorted points
                // {0,200,600,1000,1400,3000} and SelectedTool at 600..1000, the previous and next
                // edges give moveMin 200 and moveMax 1400.
                foreach (var item in Tools)
                {
                    if (item.Type == SelectedTool.Type)
                    {
                        points.Add(item.Location);
                        points.Add(item.End);
                    }
                }
                points.Sort();
                // 只能在这个区间内移动
                moveMin = points[points.LastIndexOf(SelectedTool.Location) - 1];
                moveMax = points[points.IndexOf(SelectedTool.End) + 1];
                // Keeps the toolModel from an earlier drag when no saved entry matches the list
                // piece.
                toolModel = ToolConfiguration_Save.FirstOrDefault(s => SelectedToolInList.IsWithin(s, 0.0001)) == null ? toolModel : ToolConfiguration_Save.FirstOrDefault(s => SelectedToolInList.IsWithin(s, 0.0001));
            }
            // Listening on the window keeps the drag going after the pointer leaves the small tool
            // element; mouse-up removes both handlers.
            Window.GetWindow(this).MouseMove += Border_MouseMove;
            Window.GetWindow(this).MouseUp += Border_MouseUp;
        }
        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves count only while the left button is held; a moveTool left over from an earlier
            // drag is ignored otherwise.
            if (moveTool != null && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                double move = 0;
                Point currentPoint = e.GetPosition(this);
                // Proposed pixel margin after applying the horizontal delta since the last
                // processed event.
                var newLeft = moveTool.Margin.Left + (currentPoint.X - startPoint.X);
                switch (CurrentMode)
                {
                    case EditMode.Single:
                        // Leftward move: inside the range the element's margin moves and the model
                        // delta comes from the rounded new position; past the range the delta
                        // brings Location exactly to moveMin. With scale_x 0.5, margin 300 and a
                        // delta of -20, newLeft is 280 and Location 600 becomes 560, giving move =
                        // -40.
                        if (currentPoint.X - startPoint.X < 0)
                        {
                            if (newLeft >= moveMin * scale_x)
                            {
                                moveTool.Margin = new Thickness(Math.Round(newLeft, 2), 0, 0, 0);
                                var modelRefenenceNewLocationMin = Math.Round(newLeft / scale_x, 2);
                                move = modelRefenenceNewLocationMin - moveTool.ToolData.Location;
                                startPoint = currentPoint;
                            }
                            else
                            {
                                move = moveMin - moveTool.ToolData.Location;
                                startPoint = currentPoint;
                            }
                           
                        }
                        // Because the leftward branch resets startPoint, this difference is then
                        // zero, so at most one direction is handled per event, and a zero delta
                        // leaves move at 0.
                        if (currentPoint.X - startPoint.X > 0)
                        {
                            // The right limit is moveMax in pixels minus the element width; once
                            // past it, the delta puts Location at moveMax - Length.
                            if (newLeft <= moveMax * scale_x - moveTool.Width)
                            {
                                var modelRefenenceNewLocationMax = Math.Round(newLeft / scale_x, 2);
                                move = modelRefenenceNewLocationMax - moveTool.ToolData.Location;
                                startPoint = currentPoint;
                            }
                            else
                            {
                                move = moveMax - moveTool.ToolData.Length - moveTool.ToolData.Location;
                                startPoint = currentPoint;
                            }

                        }
                        // Each grouped model shifts by the same delta, and their PropertyChanged
                        // events move their own elements.
                        foreach (var item in moveToolModelList)
                        {
                            item.Location += move;
                        }
                        // Single mode makes the list piece follow SelectedTool's absolute position
                        // instead of adding the delta.
                        SelectedToolInList.Location = SelectedTool.Location;
                        // Single mode never snaps, so any earlier pairing is dropped.
                        moveTool.AdsorptionState = false;
                        pairTool = null;
                        isMoved = true;
                        break;
                    // Block mode clamps the same way as Single mode, using the list-relative
                    // bounds computed on mouse-down.
                    case EditMode.Block:
                        if (currentPoint.X - startPoint.X < 0)
                        {
                            if (newLeft >= moveMin * scale_x)
                            {
                                moveTool.Margin = new Thickness(Math.Round(newLeft, 2), 0, 0, 0);
                                var modelRefenenceNewLocationMin = Math.Round(newLeft / scale_x, 2);
                                move = modelRefenenceNewLocationMin - moveTool.ToolData.Location;
                                startPoint = currentPoint;
                            }
                            else
                            {
                                move = moveMin - moveTool.ToolData.Location;
                                startPoint = currentPoint;
                            }
                          
                        }
                        if (currentPoint.X - startPoint.X > 0)
                        {
                            if (newLeft <= moveMax * scale_x - moveTool.Width)
                            {
                                var modelRefenenceNewLocationMax = Math.Round(newLeft / scale_x, 2);
                                move = modelRefenenceNewLocationMax - moveTool.ToolData.Location;
                                startPoint = currentPoint;
                            }
                            else
                            {
                                move = moveMax - moveTool.ToolData.Length - moveTool.ToolData.Location;
                                startPoint = currentPoint;
                            }
                            
                        }
                        foreach (var item in moveToolModelList)
                        {
                            item.Location += move;
                        }
                        // The list piece and its saved entry both move by the same delta, so the
                        // saved configuration follows the drag live.
                        SelectedToolInList.Location = SelectedToolInList.Location + move;
                        toolModel.Location = SelectedToolInList.Location;
                        // Snapping search: the first element of the other type whose left margin
                        // lies within 30 pixels becomes pairTool. For example, a moving margin of
                        // 300 and a die at 315 differ by 15. Because each non-matching child
                        // resets the flags, the result reflects only whether a match was found.
                        foreach (Tool child in canvGrid.Children)
                        {
                            double distance = Math.Abs(child.Margin.Left - moveTool.Margin.Left);
                            if (child.ToolData.Type != moveTool.ToolData.Type && distance < 30)
                            {
                                moveTool.AdsorptionState = true;
                                pairTool = child;
                                break;
                            }
                            else
                            {
                                moveTool.AdsorptionState = false;
                                pairTool = null;
                            }
                        }
                        isMoved = true;
                        break;
                }
            }
        }

        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Unsubscribing before the early return keeps handlers from stacking up across
            // repeated drags.
            Window.GetWindow(this).MouseMove -= Border_MouseMove;
            Window.GetWindow(this).MouseUp -= Border_MouseUp; // 松开后取消监听
            if (moveTool == null)
            {
                return;
            }
            // distanceChange is the gap between the dragged and paired Locations; subtracting it
            // lines up their left edges. A dragged Location of 610 and a pair at 600 give 10, so
            // everything shifts back by 10.
            if (pairTool != null)
            {
                var distanceChange = moveTool.ToolData.Location - pairTool.ToolData.Location;
                List<double> locationList = new List<double>() { 0, MachineWidth };
                switch (CurrentMode)
                {
                    // In Single mode a pairing is always dropped without moving anything.
                    case EditMode.Single:
                        pairTool = null;
                        moveTool.AdsorptionState = false;
                        moveTool = null;
                        break;
                    case EditMode.Block:
                        // Collects the edges of the other same-type list pieces; if any edge lies
                        // strictly inside the span after the shift, the snap is refused. For
                        // example, a span shifted to 590..990 with a neighbour edge at 800 cancels
                        // it.
                        foreach (var item in ShowListTools)
                        {
                            if (item.Type == SelectedToolInList.Type && !item.IsWithin(SelectedToolInList, 0.0001))
                            {
                                locationList.Add(item.Location);
                                locationList.Add(item.Location + item.Length);
                            }
                        }
                        locationList.Sort();
                        foreach (var item in locationList)
                        {
                            if (item > SelectedToolInList.Location - distanceChange && item < SelectedToolInList.End - distanceChange)
                            {
                                pairTool = null;
                                moveTool.AdsorptionState = false;
                                moveTool = null;
                                break;
                            }
                        }
                        // The snap is also refused when the shifted start falls below 0 or beyond
                        // MachineWidth; only the start is tested.
                        if (moveTool != null && ((SelectedToolInList.Location - distanceChange) < 0 || (SelectedToolInList.Location - distanceChange) > MachineWidth))
                        {
                            pairTool = null;
                            moveTool.AdsorptionState = false;
                            moveTool = null;
                        }
                        break;
                }
                // Applying the snap moves the element onto the pair's margin and shifts the group,
                // the list piece and, in Block mode, the saved entry by the same distance.
                if (moveTool != null)
                {
                    moveTool.Margin = new Thickness(pairTool.Margin.Left, 0, 0, 0);
                    foreach (var item in moveToolModelList)
                    {
                        item.Location -= distanceChange;
                    }
                    SelectedToolInList.Location = SelectedToolInList.Location - distanceChange;
                    toolModel.Location = CurrentMode == EditMode.Block ? SelectedToolInList.Location : toolModel.Location;
                    moveTool.AdsorptionState = false;
                    moveTool = null;
                    pairTool = null;
                }
            }

            // Makes sure the saved entry holds the final list position after a Block drag and
            // marks the configuration as changed.
            if (isMoved)
            {
                toolModel.Location = CurrentMode == EditMode.Block ? SelectedToolInList.Location : toolModel.Location;
                IsMoudlePropertiesModified = true;
                isMoved = false;
            }
            if (CurrentMode == EditMode.Single)
            {
                // Only runs when the piece really moved and the segment shown in the list has more
                // than one piece.
                if (SelectedToolInList.Location != rembMoveTool.Location && ShowListTools.Count > 1)
                {
                    //前面检测到段差
                    if (rembMoveTool.Location == toolModel.Location)
                    {
                        // Matching start positions mean the piece was dragged off the front of its
                        // segment. A same-type, same-name saved entry ending where the piece now
                        // starts is a front neighbour to merge into.
                        var FrontModuleTool = ToolConfiguration_Save.FirstOrDefault(s => Math.Abs(s.End - SelectedToolInList.Location) <= 0.0001 && s.Type == SelectedToolInList.Type && s.ToolName == SelectedToolInList.ToolName);
                        // Merge forward: with a neighbour at 400..800 and a segment at 1000..1600
                        // whose first 200-long piece now sits at 800..1000, the segment becomes
                        // 1200..1600 and the neighbour 400..1000. Its segment list drops the first
                        // entry equal to the piece length and the neighbour's list gains it.
                        if (FrontModuleTool != null)
                        {
                            toolModel.ToolSegmentAarray?.Remove(toolModel.ToolSegmentAarray.FirstOrDefault(s => s == SelectedToolInList.Length));
                            toolModel.Length -= SelectedToolInList.Length;  // 当前分段缩短
                            toolModel.Location += SelectedToolInList.Length;
                            toolModel.IsSelected = false;
                            FrontModuleTool.Length += SelectedToolInList.Length;  // 前段延长
                            FrontModuleTool.ToolSegmentAarray.Add((float)SelectedToolInList.Length);
                            // After the merge the selection is cleared and ShowListTools is
                            // refilled with copies of the Tools that lie within the grown
                            // neighbour.
                            SelectedTool = null;
                            ShowListTools?.Clear();
                            var newStartPosition = FrontModuleTool.Location;
                            foreach (var tool in Tools)
                            {
                                if (tool.IsWithin(FrontModuleTool, 0.0001))
                                {
                                    var itemModel = new ToolModel(tool);
                                    ShowListTools.Add(itemModel);
                                }
                            }
                            SelectedToolInList = null;
                        }
                        else
                        {
                            // Without a front neighbour the piece splits off into a new saved
                            // entry built from SelectedTool, with a one-item segment list holding
                            // its own length. The list then shows only that piece, selected.
                            toolModel.ToolSegmentAarray?.Remove(toolModel.ToolSegmentAarray.FirstOrDefault(s => s == SelectedToolInList.Length));
                            toolModel.Length -= SelectedToolInList.Length;  // 当前分段缩短
                            toolModel.Location += SelectedToolInList.Length;  // 当前开始起点后移
                            toolModel.IsSelected = false;
                            var itemModel = new ToolModel(SelectedTool);
                            itemModel.IsSelected = false;
                            itemModel.ToolSegmentAarray = new() { (float)itemModel.Length };

                            ToolConfiguration_Save.Add(itemModel);
                            ShowListTools?.Clear();
                            ShowListTools.Add(new ToolModel(SelectedTool));
                            SelectedToolInList = ShowListTools[0];
                        }
                    }
                    // 后面检测到段差
                    if (rembMoveTool.End == toolModel.End)
                    {
                        // Matching end positions mean the piece came off the back of its segment;
                        // a same-type, same-name entry starting where the piece now ends is a back
                        // neighbour.
                        var afterModuleTool = ToolConfiguration_Save.FirstOrDefault(s => Math.Abs(s.Location - SelectedToolInList.End) <= 0.0001 && s.Type == SelectedToolInList.Type && s.ToolName == SelectedToolInList.ToolName);
                        // Merge backward: the segment keeps its start and loses the piece length,
                        // while the neighbour grows by that length and its start moves back by it.
                        if (afterModuleTool != null)
                        {
                            toolModel.ToolSegmentAarray?.Remove(toolModel.ToolSegmentAarray.FirstOrDefault(s => s == SelectedToolInList.Length));
                            toolModel.Length -= SelectedToolInList.Length;  // 当前分段缩短
                            toolModel.IsSelected = false;
                            afterModuleTool.Length += SelectedToolInList.Length;  // 后段延长
                            afterModuleTool.Location -= SelectedToolInList.Length;  // 后段开始提前
                            afterModuleTool.ToolSegmentAarray.Add((float)SelectedToolInList.Length);
                            SelectedTool = null;
                            ShowListTools?.Clear();
                            var newStartPosition = afterModuleTool.Location;
                            foreach (var tool in Tools)
                            {
                                if (tool.IsWithin(afterModuleTool, 0.0001))
                                {
                                    var itemModel = new ToolModel(tool);
                                    ShowListTools.Add(itemModel);
                                }
                            }
                            SelectedToolInList = null;
                        }
                        else
                        {
                            // Without a back neighbour the piece becomes a standalone saved entry,
                            // as in the front case, except that the old segment's start stays put.
                            toolModel.ToolSegmentAarray?.Remove(toolModel.ToolSegmentAarray.FirstOrDefault(s => s == SelectedToolInList.Length));
                            toolModel.Length -= SelectedToolInList.Length;  // 当前分段缩短
                            toolModel.IsSelected = false;
                            var itemModel = new ToolModel(SelectedTool);
                            itemModel.IsSelected = false;
                            itemModel.ToolSegmentAarray = new() { (float)itemModel.Length };

                            ToolConfiguration_Save.Add(itemModel);
                            ShowListTools?.Clear();
                            ShowListTools.Add(new ToolModel(SelectedTool));
                            SelectedToolInList = ShowListTools[0];
                        }
                    }
                }
                else if (SelectedToolInList.Location != rembMoveTool.Location && ShowListTools.Count == 1)
                {
                    // When the whole one-piece segment moved, it looks for a same-type, same-name
                    // entry touching its new start or end. A front match absorbs it, a back match
                    // absorbs it and takes its start, and with no match only toolModel moves. With
                    // both neighbours present, none of these branches runs.
                    var frontModuleTool = ToolConfiguration_Save.FirstOrDefault(s => Math.Abs(s.End - SelectedToolInList.Location) <= 0.0001 && s.Type == SelectedToolInList.Type && s.ToolName == SelectedToolInList.ToolName);
                    var afterModuleTool = ToolConfiguration_Save.FirstOrDefault(s => Math.Abs(s.Location - SelectedToolInList.End) <= 0.0001 && s.Type == SelectedToolInList.Type && s.ToolName == SelectedToolInList.ToolName);
                    if (frontModuleTool != null && afterModuleTool == null)
                    {
                        frontModuleTool.Length += SelectedToolInList.Length;  // 前段延长
                        frontModuleTool.ToolSegmentAarray.Add((float)SelectedToolInList.Length);
                        // The merged-away segment is removed from the saved configuration, since
                        // the neighbour now covers its length.
                        ToolConfiguration_Save.Remove(toolModel);
                        SelectedTool = null;
                        ShowListTools?.Clear();
                        var newStartPosition = frontModuleTool.Location;
                        foreach (var tool in Tools)
                        {
                            if (tool.IsWithin(frontModuleTool, 0.0001))
                            {
                                var itemModel = new ToolModel(tool);
                                ShowListTools.Add(itemModel);
                            }
                        }
                        SelectedToolInList = null;
                    }
                    if (frontModuleTool == null && afterModuleTool != null)
                    {
                        afterModuleTool.Location = SelectedToolInList.Location;
                        afterModuleTool.Length += SelectedToolInList.Length;  // 后段延长
                        afterModuleTool.ToolSegmentAarray.Add((float)SelectedToolInList.Length);
                        ToolConfiguration_Save.Remove(toolModel);
                        SelectedTool = null;
                        ShowListTools?.Clear();
                        var newStartPosition = afterModuleTool.Location;
                        foreach (var tool in Tools)
                        {
                            if (tool.IsWithin(afterModuleTool, 0.0001))
                            {
                                var itemModel = new ToolModel(tool);
                                ShowListTools.Add(itemModel);
                            }
                        }
                        SelectedToolInList = null;
                    }
                    if (frontModuleTool == null && afterModuleTool == null)
                    {
                        toolModel.Location = SelectedToolInList.Location;
                    }
                }

                // Single-mode releases raise the flag even when nothing moved.
                IsMoudlePropertiesModified = true;
            }
        }

        /// <summary>
        /// Default mode is Block, with no change callback, so switching modes affects only the next
        /// drag.
        /// </summary>
        public static readonly DependencyProperty CurrentModeProperty =
            DependencyProperty.Register("CurrentMode", typeof(EditMode), typeof(ToolPanel), new PropertyMetadata(EditMode.Block));

        /// <summary>
        /// Defaults to 3000 machine units; changing it does not rescale existing elements.
        /// </summary>
        public static readonly DependencyProperty MachineWidthProperty =
            DependencyProperty.Register("MachineWidth", typeof(int), typeof(ToolPanel), new PropertyMetadata(3000));

        public static readonly DependencyProperty ToolRefProperty =
            DependencyProperty.Register("ToolRef", typeof(double), typeof(ToolPanel), new PropertyMetadata(320d));

        public static readonly DependencyProperty IsMoudlePropertiesModifiedProperty =
            DependencyProperty.Register("IsMoudlePropertiesModified", typeof(bool), typeof(ToolPanel), new PropertyMetadata(false));

        /// <summary>
        /// These three properties have no change callbacks; the handlers read them on each mouse
        /// event, so replacing them takes effect on the next drag.
        /// </summary>
        public static readonly DependencyProperty ToolConfiguration_SaveProperty =
            DependencyProperty.Register("ToolConfiguration_Save", typeof(ObservableCollection<ToolModel>), typeof(ToolPanel), new PropertyMetadata(null, null));

        public static readonly DependencyProperty ShowListToolsProperty =
            DependencyProperty.Register("ShowListTools", typeof(ObservableCollection<ToolModel>), typeof(ToolPanel), new PropertyMetadata(null, null));

        public static readonly DependencyProperty SelectedToolInListProperty =
            DependencyProperty.Register("SelectedToolInList", typeof(ToolModel), typeof(ToolPanel), new PropertyMetadata(null, null));

        /// <summary>
        /// Only this registration wires OnToolsChanged, which moves the CollectionChanged
        /// subscription.
        /// </summary>
        public static readonly DependencyProperty ToolsProperty =
            DependencyProperty.Register("Tools", typeof(ObservableCollection<ToolModel>), typeof(ToolPanel), new PropertyMetadata(null, OnToolsChanged));

        /// <summary>
        /// Its callback refreshes highlights and the drag group whenever the selected model
        /// changes.
        /// </summary>
        public static readonly DependencyProperty SelectedToolProperty =
            DependencyProperty.Register("SelectedTool", typeof(ToolModel), typeof(ToolPanel), new PropertyMetadata(null, OnSelectedToolChanged));
    }
}
