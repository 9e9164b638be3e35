/*
 * Turns a PunchType into display text by looking up a translation key named after the enum member;
 * converting back throws.
 */
using Ixdelia.E300T.Infrastructure.Enums;
using Ixdelia.E300T.UI.Interfaces;
using Prism.Ioc;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Ixdelia.E300T.Infrastructure.Conveters
{
    public class PunchTypeDisplayConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The translation manager is resolved from the Prism container on every conversion.
            var translate = ContainerLocator.Container.Resolve<ITranslationManager>();
            // A null value passes the cast and falls to the default branch, giving an empty
            // string, as does any punch type other than the three listed; a value of another type
            // makes the cast throw.
            var _ = (PunchType?)value;
            string result = "";
            switch (_)
            {
                case PunchType.STANDARD_PUNCH:
                    result = translate.GetTranslation("STANDARD_PUNCH");
                    break;
                case PunchType.STANDARD_HEM_PUNCH:
                    result = translate.GetTranslation("STANDARD_HEM_PUNCH");
                    break;
                case PunchType.STANDARD_AIR_HEM_PUNCH:
                    result = translate.GetTranslation("STANDARD_AIR_HEM_PUNCH");
                    break;
                default:
                    break;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
