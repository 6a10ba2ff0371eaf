using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;


namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IProductionRepository : IBaseRepository
    {
        Production GetProductionById(int productionId);
    
        IQueryable<Production> LoadAllProductionEnvironment(Guid contextGuid, string filter = null);

        void Save(IList<Production> productions);

        void Delete(IList<Production> productions);

        /// <summary>
        /// Determinate if the selectedItem is in Use.
        /// </summary>
        /// <param name="selectedItems">The Items to be checked</param>
        /// <returns>Return False if selectedItem is not in use. Return True if selectedItem is in use.</returns>
        bool CheckIfInUse(IList<Production> selectedItems);

        /// <summary>
        /// Returns a count of the clients of the productionenvironments (supports filter)
        /// </summary>
        /// <param name="filter">Filters a string of the IQueriable</param>
        /// <returns>Returns an int of the count of the clients</returns>
        int ProductionEnvironmentClientsCount(string filter);
    }
}
