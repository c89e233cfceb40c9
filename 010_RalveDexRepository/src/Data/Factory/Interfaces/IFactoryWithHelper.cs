/*
 * Builds a T from a helper value passed to each call.
 */
namespace RalveDex.Repository.Data.Factory.Interfaces
{
    public interface IFactory<T, THelper>
    {
        T Construct(THelper helper);
    }
}
