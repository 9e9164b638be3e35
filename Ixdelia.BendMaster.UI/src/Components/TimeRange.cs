/*
 * Time period choices from today to this year, plus Custom and None.
 */
namespace Ixdelia.BendMaster.UI.Components
{
    public enum TimeRange
    {
        Today,
        ThisWeek,
        ThisMonth,
        ThisYear,
        Custom,
        None
    }
}
