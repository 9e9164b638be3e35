/*
 * Defines a templated tool control with three dependency properties and a plain ToolData property.
 * Only changes to Type cause a redraw. IsSelected and AdsorptionState just hold values for styles
 * or bindings to use. OnRender adds no drawing beyond the base call.
 */
using Ixdelia.E300T.UI.Components;
using Ixdelia.E300T.UI.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Ixdelia.E300T.UI.Controls
{
    public class Tool : Control
    {
        static Tool()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Tool), new FrameworkPropertyMetadata(typeof(Tool)));
        }

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(Tool), new PropertyMetadata(false));

        public static readonly DependencyProperty AdsorptionStateProperty =
            DependencyProperty.Register(nameof(AdsorptionState), typeof(bool), typeof(Tool), new PropertyMetadata(false));

        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register(nameof(Type), typeof(ToolType), typeof(Tool), new PropertyMetadata(ToolType.Punch, OnPropertyChanged));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool AdsorptionState
        {
            get { return (bool)GetValue(AdsorptionStateProperty); }
            set { SetValue(AdsorptionStateProperty, value); }
        }

        public ToolType Type
        {
            get => (ToolType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tool = d as Tool;

            // InvalidateVisual schedules a new render pass, so OnRender runs again after Type
            // changes.
            tool.InvalidateVisual();
        }

        /// <summary>
        /// ToolData is a plain CLR property, so setting it raises no change notification and causes
        /// no redraw.
        /// </summary>
        public ToolModel ToolData {  get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
        }
    }
}
