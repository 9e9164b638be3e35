/*
 * Two die kinds numbered 0 and 1, so reordering them changes stored numbers.
 */
namespace Ixdelia.E300T.Infrastructure.Enums
{
    public enum DieType
    {
        STANDARD_DIE,   //标准V型下模
        STANDARD_HEM_DIE //标准压平下模

    }
}
