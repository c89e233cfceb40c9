/*
 * Adds no members; it marks a value provider as a link in a rule chain.
 */
using RalveDex.Common.ValueProviders.Interfaces;

namespace RalveDex.Common.ChainedRules.Interfaces
{
	public interface IChainValueProvider<in TIn,  out TOut> : IValueProvider<TIn, TOut>
	{

	}
}
