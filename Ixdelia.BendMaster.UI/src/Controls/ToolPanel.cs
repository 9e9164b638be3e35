/*
 * Draws each punch and die model from the bound Tools collection as a Tool element on the
 * template's "canvGrid". Positions are scaled from machine units to pixels: MachineWidth spans
 * ActualWidth and ToolRef spans ActualHeight. The user can drag a tool horizontally. Collection
 * and per-model change events keep the elements in step with the models. A press on a tool selects
 * it, computes drag limits and hooks window-level move and release handlers, which share the drag
 * fields in that order. In Block mode a release can snap to a nearby tool of the other type and
 * then split or merge segments in ToolConfiguration_Save and rebuild ShowListTools.
 */
using Ixdelia.BendMaster.UI.Components;
using Ixdelia.BendMaster.UI.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ToolModel = Ixdelia.BendMaster.UI.Models.ToolModel;

namespace Ixdelia.BendMaster.UI.Controls
{
    /// <summary>
    /// The scale factors scale_x and scale_y are recomputed on every Tools collection change. The
    /// property-change handler and the drag handlers reuse whatever values were last computed
    /// there.
    /// </summary>
    public class ToolPanel : Control
    {
        static ToolPanel()
        {
            // Tells WPF to look up the default style keyed by ToolPanel, so the control template
            // that supplies "canvGrid" comes from that style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolPanel), new FrameworkPropertyMetadata(typeof(ToolPanel)));
        }

        /// <summary>
        /// Chooses how a drag behaves. Single moves only the selected models and never snaps. Block
        /// also moves SelectedToolInList and its saved segment, and may snap and split or merge on
        /// release. The default is Block.
        /// </summary>
        public static readonly DependencyProperty CurrentModeProperty = DependencyProperty.Register(
            nameof(CurrentMode),
            typeof(EditMode),
            typeof(ToolPanel),
            new PropertyMetadata(EditMode.Block));
        public EditMode CurrentMode
        {
            get { return (EditMode)GetValue(CurrentModeProperty); }
            set { SetValue(CurrentModeProperty, value); }
        }
        /// <summary>
        /// Machine length in model units that maps onto ActualWidth. With the default of 3000 and a
        /// 1500-pixel-wide panel, scale_x is 0.5 and a tool at Location 600 sits 300 pixels from
        /// the left. It is also the outer bound for drag limits.
        /// </summary>
        public static readonly DependencyProperty MachineWidthProperty = DependencyProperty.Register(
            "MachineWidth",
            typeof(int),
            typeof(ToolPanel),
            new PropertyMetadata(3000));

        public int MachineWidth {
            get { return (int)GetValue(MachineWidthProperty); }
            set { SetValue(MachineWidthProperty, value); }
        }

        /// <summary>
        /// Model height that maps onto ActualHeight. With the default of 320 and a 160-pixel-high
        /// panel, a tool of Height 80 is drawn 40 pixels high.
        /// </summary>
        public static readonly DependencyProperty ToolRefProperty = DependencyProperty.Register(
            "ToolRef",
            typeof(double),
            typeof(ToolPanel),
            new PropertyMetadata(320.0));

        public double ToolRef {
            get { return (double)GetValue(ToolRefProperty); }
            set { SetValue(ToolRefProperty, value); }
        }

        /// <summary>
        /// Set to true after a move is committed, and after every Block-mode release. It is never
        /// reset to false here.
        /// </summary>
        public static readonly DependencyProperty IsMoudlePropertiesModifiedProperty = DependencyProperty.Register(
            "IsMoudlePropertiesModified",
            typeof(bool), 
            typeof(ToolPanel), 
            new PropertyMetadata(false));

        public bool IsMoudlePropertiesModified {
            get { return (bool)GetValue(IsMoudlePropertiesModifiedProperty); }
            set { SetValue(IsMoudlePropertiesModifiedProperty, value); }
        }

        /// <summary>
        /// Saved segments that drags in Block mode edit. The entry matching SelectedToolInList is
        /// the one shifted, shrunk, removed, or used as the neighbour that absorbs a moved part.
        /// </summary>
        public static readonly DependencyProperty ToolConfiguration_SaveProperty = DependencyProperty.Register(
            "ToolConfiguration_Save", 
            typeof(ObservableCollection<ToolModel>), 
            typeof(ToolPanel), 
            new PropertyMetadata(null));
        public ObservableCollection<ToolModel> ToolConfiguration_Save {
            get { return (ObservableCollection<ToolModel>)GetValue(ToolConfiguration_SaveProperty); }
            set { SetValue(ToolConfiguration_SaveProperty, value); }
        }

        /// <summary>
        /// Working list of copies of the Tools entries that lie within one saved segment. It is
        /// rebuilt after a split or merge, and its same-type entries give the Block-mode drag
        /// limits.
        /// </summary>
        public static readonly DependencyProperty ShowListToolsProperty = DependencyProperty.Register(
            "ShowListTools", 
            typeof(ObservableCollection<ToolModel>), 
            typeof(ToolPanel), 
            new PropertyMetadata(null));
        public ObservableCollection<ToolModel> ShowListTools {
            get { return (ObservableCollection<ToolModel>)GetValue(ShowListToolsProperty); }
            set { SetValue(ShowListToolsProperty, value); }
        }

        /// <summary>
        /// The list entry whose IsWithin test picks which Tools models move together. In Block mode
        /// it is shifted along with the drag.
        /// </summary>
        public static readonly DependencyProperty SelectedToolInListProperty = DependencyProperty.Register(
            "SelectedToolInList", 
            typeof(ToolModel), 
            typeof(ToolPanel), 
            new PropertyMetadata(null));
        public ToolModel SelectedToolInList {
            get { return (ToolModel)GetValue(SelectedToolInListProperty); }
            set { SetValue(SelectedToolInListProperty, value); }
        }

        /// <summary>
        /// The OnToolsChanged callback moves the CollectionChanged subscription from the old
        /// collection to the new one.
        /// </summary>
        public static readonly DependencyProperty ToolsProperty = DependencyProperty.Register(
            "Tools", 
            typeof(ObservableCollection<ToolModel>), 
            typeof(ToolPanel), 
            new PropertyMetadata(null, OnToolsChanged));
        public ObservableCollection<ToolModel> Tools {
            get { return (ObservableCollection<ToolModel>)GetValue(ToolsProperty); }
            set { SetValue(ToolsProperty, value); }
        }

        /// <summary>
        /// Any change runs RefreshSelectedToolHighlight. Setting it to null clears the highlight on
        /// every element and its model.
        /// </summary>
        public static readonly DependencyProperty SelectedToolProperty = DependencyProperty.Register(
            "SelectedTool", 
            typeof(ToolModel), 
            typeof(ToolPanel), 
            new PropertyMetadata(null, OnSelectedToolChanged));
        public ToolModel SelectedTool {
            get { return (ToolModel)GetValue(SelectedToolProperty); }
            set { SetValue(SelectedToolProperty, value); }
        }

        /// <summary>
        /// True from the press on a tool until its release, and also set again on every window
        /// mouse move.
        /// </summary>
        public static readonly DependencyProperty DraggingProperty = DependencyProperty.Register(
            "Dragging",
            typeof(bool),
            typeof(ToolPanel),
            new PropertyMetadata(false));

        public bool Dragging {
            get { return (bool)GetValue(DraggingProperty); }
            set { SetValue(DraggingProperty, value); }
        }

        /// <summary>
        /// Template grid that hosts the Tool elements. It stays null until OnApplyTemplate runs,
        /// and afterwards if the template has no part named "canvGrid".
        /// </summary>
        private Grid? canvGrid;
        /// <summary>
        /// Only the "canvGrid" part is picked up. The collection handler defers additions made
        /// before this runs.
        /// </summary>
        public override void OnApplyTemplate()
        {
            canvGrid = GetTemplateChild("canvGrid") as Grid;
        }

        /// <summary>
        /// Items already in a newly assigned collection get no elements from this callback. Only
        /// later Add notifications create them.
        /// </summary>
        private static void OnToolsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolPanel panel = d as ToolPanel;
            //remove old collection changed event
            ObservableCollection<ToolModel>? oldCollection = e.OldValue as ObservableCollection<ToolModel>;
            if (oldCollection != null)
            {
                oldCollection.CollectionChanged -= panel!.OnToolsCollectionChanged;
            }
            ObservableCollection<ToolModel>? newCollection = e.NewValue as ObservableCollection<ToolModel>;
            //add new collection changed event
            if (newCollection != null)
            {
                newCollection.CollectionChanged += panel!.OnToolsCollectionChanged;
            }
        }

        /// <summary>
        /// Mirrors collection changes on the grid. Add builds one Tool element per punch or die
        /// model, Remove deletes the matching elements, and Reset empties the grid. Other actions
        /// leave the grid unchanged.
        /// </summary>
        private void OnToolsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Both scales are taken from the panel's current size. An element's size and offset
            // are fixed from these values when it is added.
            scale_x = this.ActualWidth / this.MachineWidth;
            scale_y = this.ActualHeight / this.ToolRef;
            // Each added model gets a PropertyChanged subscription, which keeps its element's
            // size, offset and IsOnMachine in step later.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (Models.ToolModel tool in e.NewItems)
                {
                    tool.PropertyChanged += OnToolModelPropertyChanged;
                    // Punch elements are top-aligned and die elements bottom-aligned, so the two
                    // kinds face each other across the panel height.
                    if (tool.Type == ToolType.Punch)
                    {
                        Tool myTool = new Tool();
                        myTool.ToolData = tool;
                        myTool.Type = tool.Type;
                        myTool.Width = tool.Length * scale_x;
                        myTool.Height = tool.Height * scale_y;
                        myTool.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                        myTool.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        // The left margin is the horizontal position. With scale_x 0.5, Location
                        // 400 puts the element 200 pixels from the left edge.
                        myTool.Margin = new System.Windows.Thickness(tool.Location*scale_x, 0, 0, 0);
                        myTool.MouseDown += Border_MouseDown;
                        if (tool.IsSelected)
                        {
                            myTool.IsSelected = true;
                        }
                        // Before the template is applied there is no grid. The add is then queued
                        // on the dispatcher and retried once, and it is dropped if the grid is
                        // still missing.
                        if (canvGrid != null)
                        {
                            canvGrid.Children.Add(myTool);
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (canvGrid != null)
                                {
                                    canvGrid.Children.Add(myTool);
                                }
                            }));
                        }
                    }

                    if (tool.Type == ToolType.Die)
                    {
                        Tool myTool = new Tool();
                        myTool.ToolData = tool;
                        myTool.Type = tool.Type;
                        // Die elements additionally get SegmentType NONE_SEGMENT. Otherwise they
                        // are built the same way as punch elements.
                        myTool.SegmentType = SegmentType.NONE_SEGMENT;
                        myTool.Width = tool.Length * scale_x;
                        myTool.Height = tool.Height * scale_y;
                        myTool.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
                        myTool.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                        myTool.Margin = new System.Windows.Thickness(tool.Location * scale_x, 0, 0, 0);
                        myTool.MouseDown += Border_MouseDown;
                        if (tool.IsSelected)
                        {
                            myTool.IsSelected = true;
                        }
                        if (canvGrid != null)
                        {
                            canvGrid.Children.Add(myTool);
                        }
                        else
                        {
                            this.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (canvGrid != null)
                                {
                                    canvGrid.Children.Add(myTool);
                                }
                            }));
                        }
                    }
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                // Each removed model is unsubscribed, and every element whose ToolData equals it
                // is removed.
                foreach (Models.ToolModel oldTool in e.OldItems)
                {
                    oldTool.PropertyChanged -= OnToolModelPropertyChanged;
                    // The matches are copied to a list first because the Children collection
                    // cannot be modified while it is being enumerated.
                    var list = canvGrid!.Children.OfType<System.Windows.UIElement>()
                    .Where(t => t is Tool t2 && t2.ToolData == oldTool)
                    .ToList();
                    foreach (var component in list)
                    {
                        canvGrid.Children.Remove(component);
                    }
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                // Reset clears every element, but models from the cleared collection keep their
                // PropertyChanged subscriptions.
                canvGrid!.Children.Clear();
            }
        }

        /// <summary>
        /// Maps a model's property change onto the first element bound to that model. Only Length,
        /// Location, Height and IsOnMachine are handled, and other names are ignored.
        /// </summary>
        private void OnToolModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var myTool = sender as ToolModel;
            // The explicit cast in this foreach requires every child of the grid to be a Tool
            // element.
            foreach (Tool tool in canvGrid!.Children)
            {
                if (tool.ToolData == myTool)
                {
                    if (e.PropertyName == "Length")
                    {
                        tool.Width = myTool!.Length * scale_x;
                    }
                    if (e.PropertyName == "Location")
                    {
                        // The pixel offset is rounded to two decimals, the same rounding the drag
                        // handler applies when it sets a margin directly.
                        tool.Margin = new System.Windows.Thickness(Math.Round(myTool!.Location * scale_x, 2), 0, 0, 0);
                    }
                    if (e.PropertyName == "Height")
                    {
                        tool.Height = myTool!.Height * scale_y;
                    }
                    if (e.PropertyName == "IsOnMachine")
                    {
                        tool.IsOnMachine = myTool!.IsOnMachine;
                    }
                    // Stops after the first matching element, so a model bound to several elements
                    // updates only one of them.
                    break;
                }
            }
        }

        /// <summary>
        /// WPF calls this only when SelectedTool actually changes. Border_MouseDown therefore also
        /// calls the refresh directly.
        /// </summary>
        private static void OnSelectedToolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolPanel panel = d as ToolPanel;
            panel!.RefreshSelectedToolHighlight();
        }

        /// <summary>
        /// Recomputes which models are selected and which will move together. moveToolModelList
        /// ends up holding every Tools entry that passes IsWithin against SelectedToolInList.
        /// </summary>
        private void RefreshSelectedToolHighlight()
        {
            
            // With no selection, every element and its model are deselected, and moveToolModelList
            // is kept as it was.
            if (SelectedTool == null)
            {
                foreach (Tool tool in canvGrid!.Children)
                {
                    tool.IsSelected = false;
                    tool.ToolData.IsSelected= false;
                }
                return;
            }

            // The list is rebuilt from scratch each time so that a previous selection's models are
            // not dragged too.
            this.moveToolModelList?.Clear();
            foreach (var tool in Tools!)
            {
                // A model is first deselected when SelectedTool does not pass IsWithin against it.
                // The next test can select it again, so membership in SelectedToolInList wins.
                if (!SelectedTool.IsWithin(tool, 0.0001))
                {
                    tool.IsSelected = false;
                }
                if (tool.IsWithin(SelectedToolInList!, 0.0001))
                {
                    tool.IsSelected = true;
                    moveToolModelList.Add(tool);
                }
                // The element's highlight is copied from its model after both tests, for every
                // model in Tools.
                foreach(Tool t in canvGrid!.Children)
                {
                    if(t.ToolData == tool)
                    {
                        t.IsSelected = tool.IsSelected;
                    }
                }
            }
        }

        /// <summary>
        /// Drag state shared by press, move and release. The dragged element and the opposite-type
        /// element it may snap to are held here.
        /// </summary>
        private Tool? moveTool;
        private double scale_x;
        private double scale_y;
        private Tool? pairTool;
        /// <summary>
        /// Models shifted by each move step. RefreshSelectedToolHighlight fills this list.
        /// </summary>
        private List<Models.ToolModel> moveToolModelList = new List<Models.ToolModel>();
        /// <summary>
        /// Last mouse position in panel coordinates. It is reset after every step, so each step
        /// moves only by the latest delta.
        /// </summary>
        private Point startPoint;
        /// <summary>
        /// Drag limits in model units. moveMin bounds the dragged tool's Location and moveMax
        /// bounds its End.
        /// </summary>
        private double moveMin;
        private double moveMax;
        private bool isMoved = false;
        /// <summary>
        /// The ToolConfiguration_Save entry matching SelectedToolInList, together with a copy of
        /// the dragged model taken at press and that entry's Location at press.
        /// </summary>
        private Models.ToolModel toolModel;
        private Models.ToolModel rembMoveTool;
        private double toolModelStartLocation;

        /// <summary>
        /// Starts a drag. It selects the pressed element and its model, snapshots the model,
        /// computes the limits from the same-type tools' edges, then hooks window-level move and
        /// release handlers.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Dragging = true;
           
            foreach (Tool tool in canvGrid!.Children)
            {
                tool.IsSelected = false;
            }
            moveTool = sender as Tool;
            moveTool!.IsSelected = true;
            moveTool.ToolData!.IsSelected = true;
            // A copy taken before any move, so the release handler can compare the original
            // Location and End.
            rembMoveTool = new Models.ToolModel(moveTool.ToolData);
            this.SelectedTool = moveTool.ToolData;
            SelectedTool!.IsSelected = true;
            // Called explicitly because assigning the same SelectedTool raises no change callback,
            // and moveToolModelList must be rebuilt for this drag.
            RefreshSelectedToolHighlight();
            startPoint = e.GetPosition(this);

            // Sorted list of edges: the machine ends 0 and MachineWidth plus the Location and End
            // of every same-type tool. The neighbours of the dragged span's edges become the
            // limits.
            List<double> data = new List<double>() { 0, MachineWidth};

            if(this.CurrentMode == EditMode.Block)
            {
                foreach (var tool in ShowListTools!)
                {
                    if (tool.Type == SelectedTool.Type)
                    {
                        data.Add(tool.Location);
                        data.Add(tool.End);
                    }
                }
                data.Sort();
                // LastIndexOf is used so that when a neighbour's End equals the span's Location,
                // the value one place lower is that neighbour's End. For edges
                // {0,500,800,800,1200,3000} and a span 800–1200, index 3 minus one gives 800. The
                // difference SelectedTool.Location − SelectedToolInList.Location converts the
                // limit into the dragged tool's coordinates. Both edges of the span must be among
                // the collected values, or the index falls outside the list.
                this.moveMin = data[data.LastIndexOf(SelectedToolInList!.Location) - 1] + SelectedTool.Location - SelectedToolInList.Location;
                // IndexOf picks the first occurrence of the span's End, so the next value is the
                // right-hand neighbour's Location or MachineWidth. In the example that is 3000,
                // which becomes the limit for the dragged tool's End after the same offset.
                this.moveMax = data[data.IndexOf(SelectedToolInList.End) + 1] - SelectedToolInList.End + SelectedTool.End;
                // The saved entry is the first one SelectedToolInList passes IsWithin against. Its
                // Location is remembered so that a split can restore it on release.
                this.toolModel = ToolConfiguration_Save!.FirstOrDefault(s => SelectedToolInList.IsWithin(s, 0.0001))!;
                this.toolModelStartLocation = this.toolModel?.Location ?? 0;
            }
            else
            {
                foreach (var tool in Tools!)
                {
                    if (tool.Type == SelectedTool.Type)
                    {
                        data.Add(tool.Location);
                        data.Add(tool.End);
                    }
                }
                data.Sort();
                // Single mode uses the same neighbour-edge rule, but over all Tools and against
                // SelectedTool itself, with no offset.
                this.moveMin = data[data.LastIndexOf(SelectedTool!.Location) - 1];
                this.moveMax = data[data.IndexOf(SelectedTool.End) + 1];
                // Falls back to the previous toolModel when no saved entry matches.
                this.toolModel = ToolConfiguration_Save!.FirstOrDefault(s => SelectedToolInList!.IsWithin(s, 0.0001))! == null ? toolModel : ToolConfiguration_Save!.FirstOrDefault(s => SelectedToolInList!.IsWithin(s, 0.0001))!;
            }  

            // Move and release are taken from the window so the drag continues when the pointer
            // leaves this control. Border_MouseUp removes both handlers.
            Window.GetWindow(this).MouseMove += Border_MouseMove;
            Window.GetWindow(this).MouseUp += Border_MouseUp;
        }
        /// <summary>
        /// Turns the pointer delta into a Location change for every model in moveToolModelList,
        /// clamped to moveMin and moveMax. Nothing happens unless a tool was pressed and the left
        /// button is still down.
        /// </summary>
        private void Border_MouseMove(object sender, MouseEventArgs e)
        {
            Dragging = true;
            if (moveTool != null && Mouse.LeftButton == MouseButtonState.Pressed)
            {
                
                double changeValue = 0;
                
                Point movePoint = e.GetPosition(this);
                // Proposed pixel offset: the element's current left margin plus the horizontal
                // movement since the last step.
                double moveToolLocation = moveTool.Margin.Left + (movePoint.X - startPoint.X);

                switch (this.CurrentMode)
                {
                    case EditMode.Single:
                        {
                            // Because startPoint is reset inside this branch, the rightward test
                            // below then sees a zero delta, so at most one direction is applied
                            // per event.
                            if (movePoint.X - startPoint.X < 0)
                            {
                                if (moveToolLocation >= moveMin * scale_x)
                                {
                                    moveTool.Margin = new Thickness(Math.Round(moveToolLocation, 2), 0, 0, 0);
                                    changeValue = Math.Round(moveToolLocation / scale_x, 2) - moveTool.ToolData!.Location;
                                    startPoint = movePoint;
                                }
                                else
                                {
                                    changeValue = moveMin - moveTool.ToolData!.Location;
                                    startPoint = movePoint;
                                }
                            }
                            // A rightward step does not set the margin here. The element follows
                            // through OnToolModelPropertyChanged when its model's Location
                            // changes.
                            if (movePoint.X - startPoint.X > 0)
                            {
                                if (moveToolLocation <= moveMax * scale_x - moveTool.Width)
                                {
                                    changeValue = Math.Round(moveToolLocation / scale_x, 2) - moveTool.ToolData!.Location;
                                    startPoint = movePoint;
                                }
                                else
                                {
                                    // Clamps so that End lands exactly on moveMax. With moveMax
                                    // 1200, Length 300 and Location 850, changeValue is 50, giving
                                    // Location 900 and End 1200.
                                    changeValue = moveMax - moveTool.ToolData!.Length - moveTool.ToolData.Location;
                                    startPoint = movePoint;
                                }
                            }

                            // The same change is applied to every model in the list. isMoved is
                            // set even when changeValue is 0.
                            foreach (var tool in this.moveToolModelList!)
                            {
                                tool.Location += changeValue;
                            }
                            // In Single mode the list entry is aligned with the dragged tool, and
                            // any snap state is cleared, so a release never snaps.
                            this.SelectedToolInList!.Location = SelectedTool!.Location;

                            moveTool.AdsorptionState = false;
                            this.pairTool = null;
                            this.isMoved = true;
                        }
                        break;
                    case EditMode.Block:
                        {
                            if (movePoint.X - startPoint.X < 0)
                            {
                                if (moveToolLocation >= moveMin * scale_x)
                                {
                                    moveTool.Margin = new Thickness(Math.Round(moveToolLocation, 2), 0, 0, 0);
                                    changeValue = Math.Round(moveToolLocation / scale_x, 2) - moveTool.ToolData!.Location;
                                    startPoint = movePoint;
                                }
                                else
                                {
                                    changeValue = moveMin - moveTool.ToolData!.Location;
                                    startPoint = movePoint;
                                }
                            }
                            if (movePoint.X - startPoint.X > 0)
                            {
                                if (moveToolLocation <= moveMax * scale_x - moveTool.Width)
                                {
                                    changeValue = Math.Round(moveToolLocation / scale_x, 2) - moveTool.ToolData!.Location;
                                    startPoint = movePoint;
                                }
                                else
                                {
                                    changeValue = this.moveMax - this.moveTool.ToolData!.Length - moveTool.ToolData.Location;
                                    startPoint = movePoint;
                                }
                            }
                            foreach (var tool in this.moveToolModelList!)
                            {
                                tool.Location += changeValue;
                            }
                            // Block mode shifts the list entry by the same delta and copies its
                            // Location to the saved entry.
                            this.SelectedToolInList!.Location += changeValue;
                            this.toolModel.Location = SelectedToolInList.Location;
                            // Snap check: the first element of the other type whose left margin
                            // lies within 30 pixels of the dragged element's becomes pairTool.
                            // Elements that do not match clear the state until a match ends the
                            // loop.
                            foreach (Tool tool in canvGrid!.Children!)
                            { 
                                double distance = Math.Abs(tool.Margin.Left-moveTool.Margin.Left);
                                if(tool.ToolData.Type != moveTool.ToolData.Type && distance < 30)
                                {
                                    moveTool.AdsorptionState = true;
                                    pairTool = tool;
                                    break;
                                }
                                else
                                {
                                    moveTool.AdsorptionState = false;
                                    pairTool = null;
                                }
                            }

                            this.isMoved = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Ends a drag. It unhooks the window handlers, may snap to pairTool, marks the
        /// configuration modified, and in Block mode splits or merges the saved segment around the
        /// moved span.
        /// </summary>
        private void Border_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Window.GetWindow(this).MouseMove -= Border_MouseMove;
            Window.GetWindow(this).MouseUp -= Border_MouseUp;
            // A release without a pressed tool only ends Dragging.
            if (moveTool == null)
            {
                Dragging = false;
                return;
            }
            
            if (pairTool != null)
            {

                // Offset in model units from the pair's Location. For example, 510 against 500
                // gives 10, and subtracting it aligns both.
                double distanceChange =  moveTool.ToolData!.Location - pairTool.ToolData!.Location;
                List<double> data = new List<double>() { 0, MachineWidth };
                switch (this.CurrentMode)
                {
                    // Single mode discards the snap. Clearing moveTool skips the alignment block
                    // below.
                    case EditMode.Single:
                        {
                            this.pairTool = null;
                            moveTool.AdsorptionState = false;
                            this.moveTool = null;
                        }
                        break;
                    case EditMode.Block:
                        {
                            // Collects the edges of the other same-type list entries. Any edge
                            // strictly inside the span shifted by −distanceChange cancels the
                            // snap.
                            foreach (var tool in ShowListTools!)
                            {
                                if (tool.Type == SelectedToolInList!.Type && !tool.IsWithin(SelectedToolInList, 0.0001))
                                {
                                    data.Add(tool.Location);
                                    data.Add(tool.Location + tool.Length);
                                }
                            }
                            data.Sort();
                            foreach (var value in data)
                            {
                                if (value > SelectedToolInList!.Location - distanceChange && value < SelectedToolInList.End - distanceChange)
                                {
                                    this.pairTool = null;
                                    moveTool.AdsorptionState = false;
                                    this.moveTool = null;
                                    break;
                                }
                            }

                            // The snap is also cancelled when the shifted span would start below 0
                            // or above MachineWidth.
                            if(moveTool != null && (SelectedToolInList!.Location - distanceChange < 0 || SelectedToolInList.Location - distanceChange > MachineWidth))
                            {
                                this.pairTool = null;
                                moveTool.AdsorptionState = false;
                                this.moveTool = null;
                            }
                            
                        }
                        break;
                }
                if (moveTool != null)
                {
                    // Applies the snap: the element takes the pair's left margin, and every moving
                    // model and the list entry shift by −distanceChange.
                    moveTool.Margin = new Thickness(pairTool.Margin.Left, 0, 0, 0);
                    foreach (var tool in this.moveToolModelList!)
                    {
                        tool.Location -= distanceChange;
                    }
                    this.SelectedToolInList!.Location -= distanceChange;
                    this.toolModel.Location = this.CurrentMode == EditMode.Block ? SelectedToolInList.Location : this.toolModel.Location;
                    moveTool.AdsorptionState = false;
                    this.moveTool = null;
                    this.pairTool = null;
                }
            }
            // Commits a real move by syncing the saved entry in Block mode and raising the
            // modified flag.
            if (this.isMoved)
            {
                this.toolModel.Location = this.CurrentMode == EditMode.Block ? SelectedToolInList!.Location : this.toolModel.Location;
                this.IsMoudlePropertiesModified = true;
                isMoved = false;
            }

            // The Block-mode result depends on whether the list entry's Location now differs from
            // the dragged model's Location at press, and whether the list had more than one entry
            // (a part moved) or exactly one (the whole segment moved).
            if (this.CurrentMode == EditMode.Block)
            {
                if (SelectedToolInList!.Location != rembMoveTool.Location && ShowListTools!.Count > 1)
                {
                    // The segment stays where it was; only the moved part leaves it.
                    this.toolModel.Location = this.toolModelStartLocation;
                    // Left-edge case: the dragged model started where the saved segment starts, so
                    // the moved part is cut off that segment's left side.
                    if (rembMoveTool.Location == this.toolModel.Location)
                    {
                        // A left neighbour is a saved entry of the same Type and ToolName whose
                        // End lies within 0.0001 of the moved part's new Location.
                        var leftNextTool = ToolConfiguration_Save!.FirstOrDefault(s => Math.Abs(s.End - SelectedToolInList!.Location) <= 0.0001 && s.Type == SelectedToolInList!.Type && s.ToolName == SelectedToolInList.ToolName);
                        if (leftNextTool != null)
                        {
                            // Cuts the part from the left of the segment. A segment at 0 with
                            // Length 900 and a 300-long part becomes Location 300 with Length 600,
                            // and the neighbour grows by 300.
                            this.toolModel.Length -= SelectedToolInList.Length;
                            this.toolModel.Location = this.toolModel.Location + SelectedToolInList.Length;
                            this.toolModel.IsSelected = false;

                            leftNextTool.Length += SelectedToolInList.Length;
                            SelectedTool = null;
                            ShowListTools?.Clear();
                            var leftNextToolLocation = leftNextTool!.Location;
                            // Clearing SelectedTool removes all highlights. ShowListTools is then
                            // refilled with copies of the Tools entries that lie within the
                            // enlarged neighbour.
                            foreach (Models.ToolModel tool in this.Tools!)
                            {

                                if (tool.IsWithin(leftNextTool, 0.0001))
                                {
                                    var data = new Models.ToolModel(tool);
                                    this.ShowListTools!.Add(data);
                                }
                            }
                            SelectedToolInList = null;
                        }
                        else
                        {
                            // With no neighbour, the part becomes its own saved entry: a
                            // deselected copy of SelectedTool. It also becomes the only, selected,
                            // list entry.
                            this.toolModel.Length -= SelectedToolInList.Length; 
                            this.toolModel.Location = this.toolModel.Location + SelectedToolInList.Length;
                            this.toolModel.IsSelected = false;

                            var data = new ToolModel(SelectedTool!);
                            data.IsSelected = false;
                            ToolConfiguration_Save!.Add(data);
                            ShowListTools?.Clear();
                            ShowListTools!.Add(new ToolModel(SelectedTool));
                            SelectedToolInList = ShowListTools![0];
                        }
                    }

                    // Right-edge case, evaluated against toolModel as the left-edge step may have
                    // left it. Cutting from the left keeps End unchanged.
                    if (rembMoveTool.End == toolModel.End)
                    {
                        // A right neighbour starts within 0.0001 of the moved part's End and has
                        // the same Type and ToolName.
                        var rightNextTool = ToolConfiguration_Save!.FirstOrDefault(s => Math.Abs(s.Location - SelectedToolInList!.End) <= 0.0001 && s.Type == SelectedToolInList!.Type && s.ToolName == SelectedToolInList.ToolName);
                        if (rightNextTool != null)
                        {
                            // Cuts the part from the right, so only Length shrinks. The neighbour
                            // grows leftwards by the same amount, keeping its End fixed.
                            this.toolModel.Length -= SelectedToolInList.Length;
                            this.toolModel.IsSelected = false;
                            rightNextTool.Length += SelectedToolInList.Length;
                            rightNextTool.Location -= SelectedToolInList.Length;
                            SelectedTool = null;
                            ShowListTools?.Clear();
                            var location = rightNextTool.Location;
                            foreach (Models.ToolModel tool in this.Tools!)
                            {
                                if (tool.IsWithin(rightNextTool, 0.0001))
                                {
                                    var data = new Models.ToolModel(tool);
                                    this.ShowListTools!.Add(data);
                                }
                            }
                            SelectedToolInList = null;
                        }
                        else
                        {
                            this.toolModel.Length -= SelectedToolInList.Length;
                            this.toolModel.IsSelected = false;

                            var data = new ToolModel(SelectedTool!);
                            data.IsSelected = false;
                            ToolConfiguration_Save!.Add(data);
                            ShowListTools?.Clear();
                            ShowListTools!.Add(new ToolModel(SelectedTool));
                            SelectedToolInList = ShowListTools![0];
                        }
                    }
                }
                else if(SelectedToolInList!.Location != rembMoveTool.Location && ShowListTools!.Count == 1)
                {
                    // The whole segment moved. Its saved entry merges into a single touching
                    // neighbour on one side, or simply takes the new Location when no neighbour
                    // touches. When both neighbours touch, nothing is merged here.
                    var leftNextTool = ToolConfiguration_Save!.FirstOrDefault(s => Math.Abs(s.End - SelectedToolInList!.Location) <= 0.0001 && s.Type == SelectedToolInList!.Type && s.ToolName == SelectedToolInList.ToolName);
                    var rightNextTool = ToolConfiguration_Save!.FirstOrDefault(s => Math.Abs(s.Location - SelectedToolInList!.End) <= 0.0001 && s.Type == SelectedToolInList!.Type && s.ToolName == SelectedToolInList.ToolName);
                    // The left neighbour absorbs the segment's length, and the segment's saved
                    // entry is removed.
                    if(leftNextTool != null && rightNextTool == null)
                    {
                        leftNextTool.Length += SelectedToolInList.Length;
                        ToolConfiguration_Save.Remove(toolModel);
                        SelectedTool = null;
                        ShowListTools?.Clear();
                        var leftNextToolLocation = leftNextTool!.Location;
                        foreach (Models.ToolModel tool in this.Tools!)
                        {

                            if (tool.IsWithin(leftNextTool, 0.0001))
                            {
                                var data = new Models.ToolModel(tool);
                                this.ShowListTools!.Add(data);
                            }
                        }
                        SelectedToolInList = null;
                    }
                    else if(leftNextTool == null && rightNextTool != null)
                    {
                        // The right neighbour starts where the segment now starts and absorbs its
                        // length, so its End stays fixed.
                        rightNextTool.Location = SelectedToolInList.Location;
                        rightNextTool.Length += SelectedToolInList.Length;
                        ToolConfiguration_Save.Remove(toolModel);
                        SelectedTool = null;
                        ShowListTools?.Clear();
                        var rightNextToolLocation = rightNextTool!.Location;
                        foreach (Models.ToolModel tool in this.Tools!)
                        {
                            if (tool.IsWithin(rightNextTool, 0.0001))
                            {
                                var data = new Models.ToolModel(tool);
                                this.ShowListTools!.Add(data);
                            }
                        }
                        SelectedToolInList = null;
                    }
                    else if(leftNextTool == null && rightNextTool == null)
                    {
                        // With no touching neighbour, the saved entry just follows the list
                        // entry's new Location.
                        this.toolModel.Location = SelectedToolInList.Location;
                    }
                }
                // Every Block-mode release that reached this point marks the configuration
                // modified, whether or not anything moved.
                this.IsMoudlePropertiesModified = true;
            }
            this.Dragging = false;
        }
    }
}
