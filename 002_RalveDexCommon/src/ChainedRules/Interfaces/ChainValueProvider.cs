/*
 * Picks a value by rule: when the predicate accepts the item, the primary provider answers;
 * otherwise the item is handed on to the next provider, which can itself be another chain link.
 */
using RalveDex.Common.ValueProviders.Interfaces;
using RalveDex.Utilities;
using System;

namespace RalveDex.Common.ChainedRules.Interfaces
{
	public class ChainValueProvider<T, TValue> : IChainValueProvider<T, TValue>
	{
		public Func<T, bool> Predicate { get; set; }
		public IValueProvider<T, TValue> ValueProvider { get; set; }
		public IValueProvider<T, TValue> NextValueProvider { get; set; }

		public TValue Provide(T item)
		{
			// A null predicate counts as a rejection, so the item goes straight to the next
			// provider.
			if (Predicate != null && Predicate.Invoke(item)) return ValueProvider.Provide(item);
			return NextValueProvider.Provide(item);
		}
	}
}
