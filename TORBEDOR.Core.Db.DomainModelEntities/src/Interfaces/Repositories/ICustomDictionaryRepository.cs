/*
 * Custom dictionary repository returning a typed IQueryable scoped by context Guid and filter,
 * with batch delete and save.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface ICustomDictionaryRepository
    {
        IQueryable<CustomDictionary> LoadAll(Guid contextGuid, string filter);

        void Delete(IList<CustomDictionary> customDictionaries);

        void Save(List<CustomDictionary> list);
    }
}
