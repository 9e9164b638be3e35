/*
 * Contract for keeping T items under DirectoryPath with a Suffix: import, save one or many, copy a
 * list to a path, search by predicate, check existence and delete.
 */
using System;
using System.Collections.Generic;

namespace Ixdelia.BendMaster.Infrastructure.Interfaces
{
    public interface IFileManager<T> 
    {
        string DirectoryPath { get; set; }
        List<T> Import();
        void Save(T t);
        void Save(List<T> collection);
        void Copy(List<T> collection,string path);
        bool Exsit(T t);
        List<T> Search(Predicate<T> condition);
        bool Exsit(Func<T,bool> condition);
        bool Delete(T t);
        string Suffix { get; set; }
    }
}
