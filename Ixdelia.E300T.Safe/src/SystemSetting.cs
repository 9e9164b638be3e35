/*
 * Holds shared statics: the encoding AesFileHelper uses for text, and a key string.
 */
namespace Ixdelia.E300T.Safe;

using System.Text;

public class SystemSetting
{
   
    public static Encoding DefaultEnconding = Encoding.UTF8;
    public static string SafeKey = "<safe-key>";
}
