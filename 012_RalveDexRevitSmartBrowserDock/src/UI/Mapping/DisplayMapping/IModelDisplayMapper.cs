/*
 * Contract that converts a model object into its display model counterpart.
 */
namespace RalveDex.Revit.SmartBrowserDock.UI.Mapping.DisplayMapping
{
    public interface IModelDisplayMapper<TModel, TDisplayModel>
    {
        TDisplayModel Map(TModel model);
    }
}
