/*
 * Builds a sequence of T from one helper value per call.
 */
namespace RalveDex.Repository.Data.Factory.Interfaces
{
    using System.Collections.Generic;

    public interface IManyFactory<T, THelper>
    {
        IEnumerable<T> Construct(THelper helper);
    }
}
