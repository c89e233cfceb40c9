/*
 * Presents the FamilyModel entries of every Families record from an inner repository as one flat
 * list. Only the parameterless Get reads any data: Delete and Save do nothing, and Get(id) returns
 * None for every id.
 */
using RalveDex.CollectionExtensions;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using System.Collections.Generic;

namespace RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories
{
	public class FamilyRepository : IRepositoryWithMaybe<FamilyModel>, IGetRepositoryWithMaybe<FamilyModel>
	{
		private IRepositoryWithMaybe<Families> _familiesRepository;

		public FamilyRepository(IRepositoryWithMaybe<Families> familiesRepository)
		{
			_familiesRepository = familiesRepository;
		}

		public void Delete(FamilyModel item)
		{
		}

		public List<FamilyModel> Get()
		{
			List<FamilyModel> list = new List<FamilyModel>();
			foreach (Families item in ((IGetRepositoryWithMaybe<Families>)_familiesRepository).Get())
			{
				// Each record's families are appended in turn, so the list keeps record order and
				// any repeated entries.
				list.AddRange(item.Family);
			}
			return list;
		}

		public Maybe<FamilyModel> Get(string id)
		{
			return Maybe<FamilyModel>.None();
		}

		public void Save(FamilyModel item)
		{
		}
	}
}
