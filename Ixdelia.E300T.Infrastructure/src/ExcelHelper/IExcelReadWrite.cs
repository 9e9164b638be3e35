using System;
using System.Collections.Generic;

namespace Ixdelia.E300T.Infrastructure.ExcelHelper
{
    /// <summary>
    /// Spreadsheet storage of a list of T, where T must implement IEquatable so that Delete can
    /// match the stored entry.
    /// </summary>
    public interface IExcelReadWrite<T> where T : IEquatable<T>
    {
        /// <summary>
        /// 导入
        /// </summary>
        /// <returns></returns>
        List<T> Import();

        /// <summary>
        /// 导出
        /// </summary>
        void Save(List<T> list);

        /// <summary>
        /// 删除 根据名称
        /// </summary>
        /// <param name="obj"></param>
        void Delete(T obj);
    }
}
