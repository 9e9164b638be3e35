/*
 * Templated control for one entry in ProgramDataStepPanel's step strip. It holds the text it shows
 * and three flags. ProgramDataStepPanel creates and updates these instances, marks one as
 * selected, and uses IsPrevious and IsBehind for its two paging controls.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class ProgramDataStep : Control
    {
        static ProgramDataStep()
        {
            // The default style is looked up by this type, so the theme's template supplies the
            // visuals.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProgramDataStep), new FrameworkPropertyMetadata(typeof(ProgramDataStep)));
        }

        /// <summary>
        /// The default is "00". ProgramDataStepPanel writes two-digit numbers here and reads them
        /// back with Convert.ToInt32, so step entries need numeric text.
        /// </summary>
        public static readonly DependencyProperty StepNumberProperty =
            DependencyProperty.Register("StepNumber", typeof(string), typeof(ProgramDataStep), new PropertyMetadata("00"));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(ProgramDataStep), new PropertyMetadata(false));

        public static readonly DependencyProperty IsPreviousProperty =
            DependencyProperty.Register("IsPrevious", typeof(bool), typeof(ProgramDataStep), new PropertyMetadata(false));

        public static readonly DependencyProperty IsBehindProperty =
            DependencyProperty.Register("IsBehind", typeof(bool), typeof(ProgramDataStep), new PropertyMetadata(false));

        /// <summary>
        /// Plain CLR property with no change notification. ProgramDataStepPanel sets it to the
        /// 1-based page being shown so its paging handlers can work out the neighbouring page.
        /// </summary>
        public int PageIndex
        { get; set; }

        /// <summary>
        /// 区域工作序号文字.
        /// </summary>
        public string StepNumber
        {
            get { return (string)GetValue(StepNumberProperty); }
            set { SetValue(StepNumberProperty, value); }
        }

        /// <summary>
        /// 区域工作是否被选中.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// 区域工作是否是当前工作是上一工作.
        /// </summary>
        public bool IsPrevious
        {
            get { return (bool)GetValue(IsPreviousProperty); }
            set { SetValue(IsPreviousProperty, value); }
        }

        /// <summary>
        /// 区域工作是否是当前工作的下一工作.
        /// </summary>
        public bool IsBehind
        {
            get { return (bool)GetValue(IsBehindProperty); }
            set { SetValue(IsBehindProperty, value); }
        }
    }
}
