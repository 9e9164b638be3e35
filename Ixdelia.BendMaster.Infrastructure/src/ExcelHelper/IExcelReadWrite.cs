/*
 * Contract for importing, saving and deleting lists of T, where T must implement IEquatable<T>.
 */
using System;
using System.Collections.Generic;

namespace Ixdelia.BendMaster.Infrastructure.ExcelHelper
{
    public interface IExcelReadWrite<T> where T : IEquatable<T>
    {
        List<T> Import();
        void Save(List<T> list);

        void Delete(T obj);
    }
}
