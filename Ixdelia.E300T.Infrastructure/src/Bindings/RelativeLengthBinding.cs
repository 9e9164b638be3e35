/*
 * Works like the length multi-binding, but its value child is a RelativeBinding, so the value
 * comes from the nearest UserControl ancestor's DataContext while LengthUnit binds against the
 * target's own data context.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ixdelia.E300T.Infrastructure.Conveters;

namespace Ixdelia.E300T.Infrastructure.Bindings;

/// <inheritdoc />
public class RelativeLengthBinding : MultiBinding
{
    // 这是一个基类，公开的属性便也是可被绑定的属性，因此后续需要注意属性名重复！
    // 这是专门用来处理带有LengthUnit的MachineParameter.Value绑定

    protected string _path = string.Empty;

    /// <inheritdoc />
    public RelativeLengthBinding()
    {
        Converter = new LengthUnitConveter();
    }

    /// <inheritdoc />
    public virtual string Path
    {
        get => _path;
        set
        {
            _path = value;
            // Clearing before adding keeps exactly two children per Path assignment, in the order
            // value then LengthUnit, which is the order the converter receives them.
            Bindings.Clear();
            
            // 与LengthUnit绑定，转化器属于本地方法，用于将数值转换为用户需要的单位
            Bindings.Add(new RelativeBinding
            {
                RelativePath = value
            });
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
