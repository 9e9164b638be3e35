/*
 * Names a target view type and the region it goes into. The region defaults to ContentRegion, and
 * the type name stays null until set.
 */
using Prism.Regions;

namespace Ixdelia.BendMaster.Infrastructure.Models
{
    /// <summary>
    /// Navigation参数注册类
    /// </summary>
    public class NavigationParameter
    {
        public string? TargetTypeName { get; set; }

        public string RegionName { get; set; } = "ContentRegion";
    }
}
