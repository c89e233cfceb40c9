/*
 * One-way conversion contract that turns a TFrom value into a TTo value.
 */
namespace Dalsara.plus4revitDock18.Helpers.Mappers
{
    public interface IMapper<TFrom, TTo>
    {
        TTo Map(TFrom from);
    }
}
