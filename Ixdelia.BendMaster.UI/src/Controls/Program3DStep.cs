/*
 * Defines a single step tab for Program3DStepPanel, styled through its own default style key. Its
 * flags are dependency properties that the panel sets while rebuilding: selected, lying before the
 * selected tab, first, passed and calculated. The panel also uses it for page tabs labelled with
 * an ellipsis, which carry a page number in PageIndex.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ixdelia.BendMaster.UI.Controls
{
    public class Program3DStep : Control
    {
        /// <summary>
        /// The default style key points WPF at the theme style keyed by this type rather than the
        /// Control style.
        /// </summary>
        static Program3DStep()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Program3DStep), new FrameworkPropertyMetadata(typeof(Program3DStep)));
        }

        /// <summary>
        /// Holds the label as text. The panel writes two-digit numbers such as 07 and parses them
        /// back with Convert.ToInt32, or writes an ellipsis for page tabs.
        /// </summary>
        public static readonly DependencyProperty StepNumberProperty =
            DependencyProperty.Register("StepNumber", typeof(string), typeof(Program3DStep), new PropertyMetadata("00"));

        /// <summary>
        /// 是否选择
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(Program3DStep), new PropertyMetadata(false));

        /// <summary>
        /// 前步
        /// </summary>
        public static readonly DependencyProperty IsPreviousProperty =
               DependencyProperty.Register("IsPrevious", typeof(bool), typeof(Program3DStep), new PropertyMetadata(false));

        /// <summary>
        /// 第一步
        /// </summary>
        public static readonly DependencyProperty IsFirstStepProperty =
               DependencyProperty.Register("IsFirstStep", typeof(bool), typeof(Program3DStep), new PropertyMetadata(false));
        
        /// <summary>
        ///合格
        /// </summary>
        public static readonly DependencyProperty IsPassProperty =
           DependencyProperty.Register("IsPass", typeof(bool), typeof(Program3DStep), new PropertyMetadata(true));

        /// <summary>
        /// 是否已计算
        /// </summary>
        public static readonly DependencyProperty IsCalculatedProperty =
           DependencyProperty.Register("IsCalculated", typeof(bool), typeof(Program3DStep), new PropertyMetadata(false));

        /// <summary>
        /// A plain CLR property rather than a dependency property, so it cannot be bound or styled.
        /// The panel sets it on page tabs to the one-based page that the tab opens.
        /// </summary>
        public int PageIndex
        {
            get;set;
        }

        public string StepNumber
        {
            get { return (string)GetValue(StepNumberProperty); }
            set { SetValue(StepNumberProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsPrevious
        {
            get { return (bool)GetValue(IsPreviousProperty); }
            set { SetValue(IsPreviousProperty, value); }
        }

        public bool IsFirstStep
        {
            get { return (bool)GetValue(IsFirstStepProperty); }
            set { SetValue(IsFirstStepProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so a step counts as passed unless the panel finds a nonzero entry for
        /// it in IsPassList.
        /// </summary>
        public bool IsPass
        {
            get { return (bool)GetValue(IsPassProperty); }
            set { SetValue(IsPassProperty, value); }
        }

        public bool IsCalculated
        {
            get { return (bool)GetValue(IsCalculatedProperty); }
            set { SetValue(IsCalculatedProperty, value); }
        }
    }
}
