/*
 * Picks a ParameterCommand member by rewriting the number after the last underscore in its name,
 * and compares commands by name with that number ignored.
 */
using System;
using System.Text;

namespace Ixdelia.E300T.Infrastructure.Extensions
{
    public static class ParameterCommandExtension
    {
        /// <summary>
        /// 将command的index修改成指定的index
        /// 未做判断修改的位置合不合法，会修改想要修改从的位置!!!包括通过Index的修改
        /// </summary>
        /// <param name="command"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static ParameterCommand GetTargetIndexCommand(this ParameterCommand command, int index)
        {
            try
            {
                string str = command.ToString();
                if (!str.Contains("_"))
                {
                    return command;
                }
                var arr = str.Split('_');
                if (arr.Length == 1) return command;
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < arr.Length - 1; i++)
                {
                    builder.Append(arr[i] + "_");
                }
                // The suffix is zero-based and index is one-based: for a member named A_B_0 and
                // index 3 this parses A_B_2. If no such member exists, Enum.Parse throws and the
                // catch returns the command unchanged.
                builder.Append(index - 1);
                return (ParameterCommand)Enum.Parse(typeof(ParameterCommand), builder.ToString());
            }
            catch (Exception)
            {
                return command;
            }
        }

        public static bool Equal(this ParameterCommand command1, ParameterCommand command2)
        {
            // Both sides are rewritten to suffix 0, so members that differ only in their last
            // segment compare equal.
            return command1.GetTargetIndexCommand(1) == command2.GetTargetIndexCommand(1);
        }
    }
}
