/*
 * Bindable model of one digital I/O point: an index, a name, whether it is an input or an output,
 * and an on/off value. Name, direction and value raise change notification when they change; the
 * index does not.
 */
using Ixdelia.BendMaster.Infrastructure.Enums;
using Prism.Mvvm;
using System;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    public class Digital : BindableBase
    {
        public int Index { get; set; }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private IO _ioType;
        public IO IOType
        {
            get { return _ioType; }
            set { SetProperty(ref _ioType, value); }
        }

        private bool _value;
        public bool Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }
    }
}
