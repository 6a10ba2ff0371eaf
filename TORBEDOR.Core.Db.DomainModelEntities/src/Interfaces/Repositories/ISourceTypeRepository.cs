using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface ISourceTypeRepository 
    {
        IQueryable LoadAll(Guid contextGuid, string filter);

        void Save(SourceType sourceType);

        void Delete(IList<SourceType> sourceTypes);

        /// <summary>
        /// Determinate if the selectedItem is in Use.
        /// </summary>
        /// <returns>Return False if selectedItem is not in use. Return True if selectedItem is in use.</returns>
        bool CheckIfInUse(IList<SourceType> selectedItems);
    }
}
