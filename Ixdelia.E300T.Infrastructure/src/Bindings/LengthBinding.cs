/*
 * Multi-binding that gets a LengthUnitConveter in its constructor and rebuilds its child bindings
 * each time Path is set: one to the given path, then one to LengthUnit.
 */
using System.Windows;
using System.Windows.Data;
using Ixdelia.E300T.Infrastructure.Conveters;

namespace Ixdelia.E300T.Infrastructure.Bindings
{
    public class LengthBinding : MultiBinding
    {
        // 这是一个基类，公开的属性便也是可被绑定的属性，因此后续需要注意属性名重复！
        // 这是专门用来处理带有LengthUnit的MachineParameter.Value绑定
        protected string _path = string.Empty;

        public LengthBinding()
        {
            Converter = new LengthUnitConveter();
        }

        public virtual string Path
        {
            get => _path;
            set
            {
                _path = value;
                // Clearing first means that setting Path again replaces both children instead of
                // stacking them; the converter receives the value first and the unit second.
                Bindings.Clear();

                // 与LengthUnit绑定，转化器属于本地方法，用于将数值转换为用户需要的单位
                AddBinding(value);
                AddBinding("LengthUnit");
            }
        }

        private void AddBinding(string path)
        {
            var valueBinding = new Binding
            {
                Path = new PropertyPath(path)
            };
            Bindings.Add(valueBinding);
        }
    }
}
