namespace RalveDex.Repository.Repositories.Interfaces
{
    /// <summary>
    /// Items kept one file each under a folder, addressed by file name.
    /// </summary>
    public interface IDirectoryRepository<T>
    {
        bool Save(string fileName, T item);
        T Load(string fileName);
        bool Delete(string fileName);
    }
}
