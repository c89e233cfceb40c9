/*
 * Wraps an inner repository with an in-memory dictionary keyed by the getID function. The
 * dictionary exists only after a parameterless Get has loaded it; until then Save only reaches the
 * inner repository and Get(id) asks the inner repository directly. Once the dictionary is loaded,
 * Save also writes into it, Get returns its values, and Get(id) answers from it alone, returning
 * None for any id it lacks.
 */
using RalveDex.CollectionExtensions;
using RalveDex.Repository.Repositories.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories
{
	public class CachedRepository<T> : IRepositoryWithMaybe<T>, IGetRepositoryWithMaybe<T>
	{
		private IRepositoryWithMaybe<T> _familyRepository;

		private Maybe<IDictionary<string, T>> _cache;

		private Func<T, string> _getID;

		public CachedRepository(IRepositoryWithMaybe<T> familyRepository, Func<T, string> getID)
		{
			_familyRepository = familyRepository;
			_getID = getID;
			_cache = Maybe<IDictionary<string, T>>.None();
		}

		public void Delete(T item)
		{
			// A cached entry is dropped, then the delete always reaches the inner repository.
			_cache.Do(delegate(IDictionary<string, T> c)
			{
				if (c.ContainsKey(_getID(item)))
				{
					c.Remove(_getID(item));
				}
			});
			_familyRepository.Delete(item);
		}

		public List<T> Get()
		{
			List<T> familyModels = new List<T>();
			_cache.Do(delegate(IDictionary<string, T> c)
			{
				familyModels = c.Values.ToList();
			});
			// An empty dictionary counts as a miss, so Get reloads from the inner repository
			// whenever no items are cached.
			if (familyModels.Count > 0)
			{
				return familyModels;
			}
			familyModels = _familyRepository.Get();
			IDictionary<string, T> cachedFamilies = new Dictionary<string, T>();
			familyModels.ForEach(delegate(T f)
			{
				// Ids must be unique, because Dictionary.Add throws on a duplicate key before the
				// cache is set.
				cachedFamilies.Add(_getID(f), f);
			});
			_cache = Maybe<IDictionary<string, T>>.Some(cachedFamilies);
			return familyModels;
		}

		public Maybe<T> Get(string id)
		{
			Maybe<T> familyModel = Maybe<T>.None();
			_cache.Do(delegate(IDictionary<string, T> c)
			{
				if (c.ContainsKey(id))
				{
					familyModel = Maybe<T>.Some(c[id]);
				}
			});
			_cache.WhenNoneDo(delegate
			{
				familyModel = _familyRepository.Get(id);
			});
			return familyModel;
		}

		public void Save(T item)
		{
			_cache.Do(delegate(IDictionary<string, T> c)
			{
				c[_getID(item)] = item;
			});
			_familyRepository.Save(item);
		}
	}
}
