/*
 * Interface for displayable items carrying Name and IsSelected; it extends INotifyPropertyChanged,
 * so implementers also provide PropertyChanged.
 */
using System.ComponentModel;

namespace Ixdelia.E300T.Infrastructure.Interfaces
{
    public interface IShow:INotifyPropertyChanged
    {
        /// <summary>
        /// 名称
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// 当前的状态
        /// </summary>
        bool IsSelected { get; set; }
    }
}
