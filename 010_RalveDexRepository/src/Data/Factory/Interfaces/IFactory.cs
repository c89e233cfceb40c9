/*
 * Builds a T with no input, such as default settings.
 */
namespace RalveDex.Repository.Data.Factory.Interfaces
{
    public interface IFactory<T>
    {
        T Construct();
    }
}
