/*
 * Binding that, once RelativePath is set, reads that path from the DataContext of the nearest
 * UserControl ancestor instead of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Ixdelia.E300T.Infrastructure.Bindings
{
    public class RelativeBinding : Binding
    {
        public string RelativePath
        {
            get => _relativePath;
            set
            {
                _relativePath = value;
                // For example, RelativePath "Speed.Value" becomes the path
                // DataContext.Speed.Value, resolved against the ancestor search set up next.
                Path = new PropertyPath($"DataContext.{_relativePath}");
                RelativeSource = new RelativeSource
                {
                    Mode = RelativeSourceMode.FindAncestor,
                    AncestorType = typeof(UserControl),
                };
            }
        }

        private string _relativePath = string.Empty;
        
    }
}
