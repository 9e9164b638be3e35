/*
 * Carries the outcome of a password check: validity, message text and days left.
 */
namespace Ixdelia.E300T.TimeLockTool
{
    public class CheckResult
    {
        public bool IsValid { get; set; }
        public string MessageKey { get; set; }
        public int RemainDays { get; set; }
    }
}
