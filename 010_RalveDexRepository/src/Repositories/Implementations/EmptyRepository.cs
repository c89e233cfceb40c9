/*
 * A repository that keeps nothing: Save and Delete do nothing, Get lists nothing, and lookup by id
 * always gives None.
 */
namespace RalveDex.Repository.Repositories.Implementations
{
    using RalveDex.CollectionExtensions;
    using RalveDex.Repository.Repositories.Interfaces;
    using System.Collections.Generic;

    public class EmptyRepository<T> : IRepositoryWithMaybe<T>
    {

        public void Save(T item)
        {
        }

        public void Delete(T item)
        {
        }

        /// <summary>
        /// Each call builds a new list, so a caller adding to it changes nothing here.
        /// </summary>
        public List<T> Get()
        {
            return new List<T>();
        }

        public Maybe<T> Get(string id)
        {
            return Maybe<T>.None();
        }
    }
}
