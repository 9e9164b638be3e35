/*
 * Turns a nullable DieType into display text by asking the translation manager for the text keyed
 * by the enum member's name. Only STANDARD_DIE and STANDARD_HEM_DIE are mapped, so null or any
 * other member yields an empty string. ConvertBack unboxes the value as a DieType.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Ixdelia.BendMaster.UI.Interfaces;
using Prism.Ioc;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Ixdelia.BendMaster.Infrastructure.Conveters
{
    public class DieTypeDisplayConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Resolved from the Prism container on every call, so the container must be set up
            // before the binding first evaluates.
            var tr = ContainerLocator.Container.Resolve<ITranslationManager>();
            DieType? dieType = ((DieType?)value);
            string res = "";
            if (dieType.HasValue)
            {
                switch (dieType.Value)
                {
                    case DieType.STANDARD_DIE:
                        res = tr.GetTranslation(nameof(DieType.STANDARD_DIE));
                        break;

                    case DieType.STANDARD_HEM_DIE:
                        res = tr.GetTranslation(nameof(DieType.STANDARD_HEM_DIE));
                        break;

                    default:
                        break;
                }
            }
            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (DieType)value;
        }
    }
}
