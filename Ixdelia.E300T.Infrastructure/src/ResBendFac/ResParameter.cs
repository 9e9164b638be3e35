namespace Ixdelia.E300T.Infrastructure.ResBendFac
{
    public static class ResParameter
    {
        /// <summary>
        /// Mould shape codes of the native mould database (BasicInfo.shapeType). The punch codes
        /// 0 to 2 are the ones UpMoudle(BasicInfo) reads; the die codes follow them.
        /// </summary>
        public enum MouldType
        {
            STANDARD_PUNCH,
            STANDARD_HEM_PUNCH,
            STANDARD_AIR_HEM_PUNCH,
            STANDARD_DIE,
            HEMMING_DIE
        }
    }
}
