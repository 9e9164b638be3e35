/*
 * Six editing stages in declaration order, from Init at 0 to StepsDatadistributeFinished at 5.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum EditPeriod
    {
        Init,
        EditFinished,
        MoudleArrangeFinished,
        StepsManualAssigning,
        StepsGenetationFinished,
        StepsDatadistributeFinished
    }

}
