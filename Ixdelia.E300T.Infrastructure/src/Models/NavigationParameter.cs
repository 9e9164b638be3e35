/*
 * Names the target region, ContentRegion by default, and an optional target type.
 */
namespace Ixdelia.E300T.Infrastructure.Models
{
    public class NavigationParameter
    {
        public string RegionName { get; set; } = "ContentRegion";

        public string? TargetTypeName { get; set; }
    }
}
