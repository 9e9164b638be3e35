using System;
using System.Collections.Generic;

namespace Ixdelia.E300T.Infrastructure.Interfaces
{
    /// <summary>
    /// File-backed store of T items kept in DirectoryPath, with the file type given by Suffix. The
    /// two Save overloads take one item or a whole list. Search takes a Predicate while the second
    /// Exsit takes a Func, so a lambda fits both, but a stored delegate of one type does not
    /// convert to the other. Delete reports its result as a bool.
    /// </summary>
    public interface IFileManager<T>
    {
        /// <summary>
        /// 获取 或设置当前储存的文件夹
        /// </summary>
        string DirectoryPath { get; set; }

        /// <summary>
        /// 导入
        /// </summary>
        List<T> Import();

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="t"></param>
        void Save(T t);

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="collection"></param>
        void Save(List<T> collection);

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="collection">需要复制的集合</param>
        /// <param name="path">复制到目标路径</param>
        void Copy(List<T> collection, string path);

        /// <summary>
        /// 判断是否存在 T
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        bool Exsit(T t);

        /// <summary>
        /// 模糊查询
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        List<T> Search(Predicate<T> condition);

        /// <summary>
        /// 判断文件是否存在
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        bool Exsit(Func<T, bool> condition);

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        bool Delete(T t);

        /// <summary>
        /// 文件类型后缀
        /// </summary>
        string Suffix { get; set; }
    }
}
