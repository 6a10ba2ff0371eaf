using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface ICustomDictionaryContextRepository 
    {
        IQueryable LoadAll(Guid contextGuid, string filter);

        void Delete(IList<CustomDictionaryContext> customDictionaryContexts);

        void Save(List<CustomDictionaryContext> list);

        bool CheckIfUnique(CustomDictionaryContext customDictionaryContext);

        /// <summary>
        /// Determines if the customDictionaryContext is referenced by any customDictionary
        /// </summary>
        /// <param name="selectedItems"></param>
        /// <returns></returns>
        bool CheckIfInUse(IList<CustomDictionaryContext> selectedItems);

        /// <summary>
        /// Get a list of CustomDictionaryContext from the database
        /// </summary>
        /// <returns></returns>
        IList<CustomDictionaryContext> GetCustomDictionaryContextList();
    }
}
