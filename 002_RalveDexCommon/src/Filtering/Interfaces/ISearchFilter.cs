/*
 * Decides whether an item matches given criteria during search filtering.
 */
namespace RalveDex.Common.Filtering.Interfaces
{
    public interface ISearchFilter<T>
    {
        bool Belongs(T item, T criteria);
    }
}
