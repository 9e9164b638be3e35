/*
 * States a password moves through: active now, finished, or not yet started.
 */
namespace Ixdelia.E300T.TimeLockTool
{
    public enum PasswordState
    {
        Using,
        Used,
        UnUsed,
    }
}
