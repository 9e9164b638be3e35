/*
 * Six stages in declaration order, from Init to StepsDatadistributeFinished, numbered 0 to 5.
 */
namespace Ixdelia.BendMaster.Infrastructure.Enums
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
