/*
 * Contract for a single stored item: Load and Delete take no argument.
 */
namespace RalveDex.Repository.Repositories.Interfaces
{
    public interface IRepository<T>
    {
        void Save(T item);
        T Load();
        void Delete();
    }
}
