namespace RalveDex.Common.ValueProviders.Interfaces
{
	public interface IValueProvider<in TIn, out TOut>
	{
		TOut Provide(TIn item);
	}
}
