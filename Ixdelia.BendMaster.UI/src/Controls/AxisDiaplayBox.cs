/*
 * Extends Button with bindable display state for one axis: a selection flag plus name, coordinate
 * and depth text. All three texts are strings that default to empty, so any number formatting has
 * to happen before the values are bound here.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class AxisDiaplayBox : Button
    {
        /// <summary>
        /// Defaults to false, and the control itself never changes it, so selection state comes
        /// only from whoever sets or binds it.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register
           (
            "IsSelected", typeof(bool), typeof(AxisDiaplayBox),
            new PropertyMetadata(false));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty AxisNameProperty = DependencyProperty.Register
            (
             "AxisName", typeof(string), typeof(AxisDiaplayBox),
             new PropertyMetadata(""));
        public string AxisName
        {
            get { return (string)GetValue(AxisNameProperty); }
            set { SetValue(AxisNameProperty, value); }
        }

        public static readonly DependencyProperty AxisCoordinatesProperty = DependencyProperty.Register
           (
            "AxisCoordinates", typeof(string), typeof(AxisDiaplayBox),
            new PropertyMetadata(""));
  
        public string AxisCoordinates
        {
            get { return (string)GetValue(AxisCoordinatesProperty); }
            set { SetValue(AxisCoordinatesProperty, value); }
        }

        /// <summary>
        /// Held as text like AxisCoordinates, so it defaults to an empty string rather than zero.
        /// </summary>
        public static readonly DependencyProperty YDepthProperty = DependencyProperty.Register
           (
            "YDepth", typeof(string), typeof(AxisDiaplayBox),
            new PropertyMetadata(""));

        public string YDepth
        {
            get { return (string)GetValue(YDepthProperty); }
            set { SetValue(YDepthProperty, value); }
        }

    }
}
