/*
 * Gets all items as a list, or one item by its id as a Maybe.
 */
namespace RalveDex.Repository.Repositories.Interfaces
{
    using System.Collections.Generic;
    using RalveDex.CollectionExtensions;

    public interface IGetRepositoryWithMaybe<T>
    {
        List<T> Get();
        Maybe<T> Get(string id);
    }
}
