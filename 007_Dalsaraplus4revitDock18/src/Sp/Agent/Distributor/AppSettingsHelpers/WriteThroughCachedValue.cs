/*
 * Caches a reference value that is read lazily from a getter, and writes every assignment through
 * the setter before caching it.
 */
using System;

namespace Sp.Agent.Distributor.AppSettingsHelpers
{
	internal class WriteThroughCachedValue<T> where T : class
	{
		private readonly Action<T> _set;
		private readonly Func<T> _get;
		private T _cachedValue;

		public WriteThroughCachedValue(Action<T> update, Func<T> retrieve)
		{
			if (update == null)
			{
				throw new ArgumentNullException("update");
			}
			if (retrieve == null)
			{
				throw new ArgumentNullException("retrieve");
			}
			_set = update;
			_get = retrieve;
		}

		public T Value
		{
			get
			{
				// Null means the value is not loaded yet, so a getter that returns null is called
				// again on every read.
				if (_cachedValue == null)
				{
					_cachedValue = _get.Invoke();
				}

				return _cachedValue;
			}
			set
			{
				_set.Invoke(value);
				_cachedValue = value;
			}
		}
	}
}
