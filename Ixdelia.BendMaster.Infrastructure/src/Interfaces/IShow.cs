/*
 * Extends INotifyPropertyChanged with Name and IsSelected, so implementers can raise change
 * notifications for both.
 */
using System.ComponentModel;

namespace Ixdelia.BendMaster.Infrastructure.Interfaces
{
    public interface IShow : INotifyPropertyChanged
    {
        string Name { get; set; }
        bool IsSelected { get; set; }
    }
}
