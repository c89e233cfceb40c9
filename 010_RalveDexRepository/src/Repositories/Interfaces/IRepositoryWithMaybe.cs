/*
 * Adds Save and Delete by item to the reads inherited from IGetRepositoryWithMaybe.
 */
namespace RalveDex.Repository.Repositories.Interfaces
{
    public interface IRepositoryWithMaybe<T> : IGetRepositoryWithMaybe<T>
    {
        void Delete(T item);
        void Save(T item);
    }
}
