using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IDataCollectorRepository
    {
        IQueryable LoadAll(Guid contextGuid, string filter);

        void Save(DataCollector dataCollector);

        void Delete(IList<DataCollector> dataCollectors);

        /// <summary>
        /// Determinates if the selectedItem is in Use.
        /// </summary>
        /// <returns>Return False if selectedItem is not in use. Return True if selectedItem is in use.</returns>
        bool CheckIfInUse(IList<DataCollector> selectedItems);
    }
}
