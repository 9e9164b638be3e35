/*
 * Turns a nullable DieType binding value into display text. It resolves ITranslationManager from
 * the Prism container on each call and looks up the enum member's name as the translation key.
 * ConvertBack only casts the value back to DieType.
 */
namespace Ixdelia.E300T.Infrastructure.Conveters
{
    using Ixdelia.E300T.Infrastructure.Enums;
    using Ixdelia.E300T.UI.Interfaces;
    using Prism.Ioc;
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class DieTypeDisplayConveter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The container must already be set up when the binding first evaluates, because the
            // lookup runs on every call.
            var translationManager = ContainerLocator.Container.Resolve<ITranslationManager>();
            DieType? dieType = (DieType?)value;
            string str = "";
            // A null value, or any member other than the two cases below, falls to default and
            // returns the empty string.
            switch (dieType)
            {
                case DieType.STANDARD_DIE:
                    str = translationManager.GetTranslation("STANDARD_DIE");
                    break;
                case DieType.STANDARD_HEM_DIE:
                    str = translationManager.GetTranslation("STANDARD_HEM_DIE");
                    break;
                default:
                    break;
            }
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value cannot be cast to the non-nullable enum, so this fails rather than
            // returning null.
            DieType dieType = (DieType)value;
            return dieType;
        }
    }
}
