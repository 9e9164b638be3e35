/*
 * Templated control carrying tool state as dependency properties: selection, on-machine and
 * adsorption flags, a ToolType and a SegmentType, plus a ToolModel in ToolData. Only changes to
 * Type and SegmentType trigger a re-render through InvalidateVisual; the other flags are stored
 * with no callback. OnRender adds nothing of its own, so the look comes from the default style
 * keyed by this type.
 */
using Ixdelia.BendMaster.UI.Components;
using Ixdelia.BendMaster.UI.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class Tool : Control
    {
        static Tool()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Tool), new FrameworkPropertyMetadata(typeof(Tool)));
        }

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(Tool), new PropertyMetadata(false));

        public static readonly DependencyProperty IsOnMachineProperty =
            DependencyProperty.Register("IsOnMachine", typeof(bool), typeof(Tool), new PropertyMetadata(false));

        public static readonly DependencyProperty AdsorptionStateProperty =
            DependencyProperty.Register("AdsorptionState", typeof(bool), typeof(Tool), new PropertyMetadata(false));

        /// <summary>
        /// Type defaults to ToolType.Punch and SegmentType to SegmentType.NONE_SEGMENT, and both
        /// share OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(ToolType), typeof(Tool), new PropertyMetadata(ToolType.Punch, new PropertyChangedCallback(OnPropertyChanged)));

        public static readonly DependencyProperty SegmentTypeProperty =
            DependencyProperty.Register("SegmentType", typeof(SegmentType), typeof(Tool), new PropertyMetadata(SegmentType.NONE_SEGMENT, new PropertyChangedCallback(OnPropertyChanged)));

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because only Tool's properties register this callback.
            var tool = d as Tool;
            tool.InvalidateVisual();
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        
        public bool IsOnMachine
        {
            get { return (bool)GetValue(IsOnMachineProperty); }
            set { SetValue(IsOnMachineProperty, value); }
        }

        public bool AdsorptionState
        {
            get { return (bool)GetValue(AdsorptionStateProperty); }
            set { SetValue(AdsorptionStateProperty, value); }
        }

        public ToolType Type
        {
            get { return (ToolType)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public SegmentType SegmentType
        {
            get { return (SegmentType)GetValue(SegmentTypeProperty); }
            set { SetValue(SegmentTypeProperty, value); }
        }

        /// <summary>
        /// Plain CLR property with no change notification, so a binding cannot target it and
        /// updating it does not trigger a redraw.
        /// </summary>
        public ToolModel ToolData { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Only base rendering runs, so any visuals come from the control template.
            base.OnRender(drawingContext);
        }
    }
}
