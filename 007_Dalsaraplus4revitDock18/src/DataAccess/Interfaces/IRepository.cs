/*
 * Generic storage contract to load every item, look one up by name as Maybe<T>, delete and save.
 */
using Selnotia.Common;
using System.Collections.Generic;

namespace Dalsara.plus4revitDock18.DataAccess.Interfaces
{
    public interface IRepository<T>
    {
        List<T> Load();
        Maybe<T> Load(string name);
        void Delete(T item);
        void Save(T item);
    }
}
