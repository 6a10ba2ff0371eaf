using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IErrorRepository
    {
        IQueryable LoadAll(Guid contextGuid, string filter);

        void Delete(IList<Error> errors);

        void Save(IList<Error> list);

        /// <summary>
        /// Determinate if the selectedItem is in Use.
        /// </summary>
        /// <param name="selectedItems">The Errors to be checked</param>
        /// <returns>Return False if selectedItem is not in use. Return True if selectedItem is in use.</returns>
        bool CheckIfInUse(IList<Error> selectedItems);

        /// <summary>
        /// Check if the given Error object has a Desciption already in the Database
        /// </summary>
        /// <param name="error">The Error object to look for</param>
        /// <returns>True if the desciption is unique</returns>
        bool CheckIfUnique(Error error);
    }
}
