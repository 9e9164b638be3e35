/*
 * Contract that reads a T from a FileInfo and writes a T to a path string.
 */
namespace Ixdelia.BendMaster.Infrastructure.Interfaces
{
    public interface IOutInStream<T>
    {
        T Import(System.IO.FileInfo path);
        void Export(T value, string path);
    }
}
