/*
 * Picks the application-level image resource that shows a RobotStatus, with one image each for
 * Running, Paused and Stopped.
 */
using Ixdelia.BendMaster.UI.Components;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ixdelia.BendMaster.Infrastructure.Conveters
{
    public class RunStateToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is RobotStatus)
            {
                switch ((RobotStatus)value)
                {
                    case RobotStatus.Running:
                        // TryFindResource returns null when the key is missing, so an absent
                        // resource leaves the target empty instead of throwing.
                        return Application.Current.TryFindResource("___35DrawingImage");
                    case RobotStatus.Paused:
                        return Application.Current.TryFindResource("PausedDrawingImage");
                    case RobotStatus.Stopped:
                        return Application.Current.TryFindResource("stopDrawingImage");
                }
            }
            // Any other status, or a value that isn't a RobotStatus, shows the stopped image.
            return Application.Current.TryFindResource("stopDrawingImage");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
