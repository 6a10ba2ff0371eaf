using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IInputTypeRepository
    {
        IQueryable LoadAll(Guid contextGuid, string filter);

        void Delete(IList<InputType> inputTypes);

        void Save(IList<InputType> list);

        /// <summary>
        /// Determinates if the selectedItem is in Use.
        /// </summary>
        /// <param name="selectedItems">The items to be checked</param>
        /// <returns>Return False if selectedItem is not in use. Return True if selectedItem is in use.</returns>
        bool CheckIfInUse(IList<InputType> selectedItems);
    }
}
