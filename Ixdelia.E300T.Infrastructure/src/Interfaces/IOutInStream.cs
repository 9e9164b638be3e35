/*
 * Contract to read a T from a FileInfo and to write a T to a string path.
 */
using System.IO;

namespace Ixdelia.E300T.Infrastructure.Interfaces
{
    public interface IOutInStream<T>
    {
        T Import(FileInfo path);

        void Export(T value, string path);
    }
}
