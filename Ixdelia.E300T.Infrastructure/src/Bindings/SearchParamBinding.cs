/*
 * Extends the length binding with its own converter and with extra child bindings that StatePath
 * and ConnectedPath append after the value and LengthUnit children.
 */
using System.Windows;
using System.Windows.Data;
using Ixdelia.E300T.Infrastructure.Conveters;

namespace Ixdelia.E300T.Infrastructure.Bindings
{
    public class SearchParamBinding : LengthBinding
    {
        private string _statePath = string.Empty;
        private string _connectedPath = string.Empty;

        public SearchParamBinding()
        {
            // Replaces the converter set by the base constructor, which runs first.
            Converter = new SearchParameterConveter();
        }

        public string StatePath
        {
            get => _statePath;
            set
            {
                _statePath = value;

                var valueBinding = new Binding
                {
                    Path = new PropertyPath(value)
                };
                // This appends rather than replaces: the Path setter clears every child, so Path
                // must be set before this and ConnectedPath, and setting this twice adds a second
                // binding.
                Bindings.Add(valueBinding);

            }
        }

        public string ConnectedPath
        {
            get => _connectedPath;
            set
            {
                _connectedPath = value;

                var valueBinding = new Binding
                {
                    Path = new PropertyPath(value)
                };
                Bindings.Add(valueBinding);
            }
        }
    }
}
