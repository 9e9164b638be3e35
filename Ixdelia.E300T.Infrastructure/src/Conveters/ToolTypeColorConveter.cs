using Ixdelia.E300T.UI.Components;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixdelia.E300T.Infrastructure.Conveters
{
    /// <summary>
    /// Show mode gets the highlight colour here, while the ANSI variant below highlights Edit mode
    /// instead. Null and all other modes get the grey.
    /// </summary>
    public class ToolTypeColorConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ButtonState? mode = (ButtonState?)value;
            if (mode == ButtonState.Show)
                return "#CEECFF";
            return "#F2F2F2";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class AnsiToolTypeColorConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ButtonState? mode = (ButtonState?)value;
            if (mode == ButtonState.Edit)
                return "#CEECFF";
            return "#F2F2F2";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns icon-font glyphs. Only Punch gets the first glyph, so null and every other tool type
    /// get the second.
    /// </summary>
    public class ToolTypeIconConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ToolType? type = (ToolType?)value;
            if (type == ToolType.Punch)
                return "\ue632";
            return "\ue631";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
