/*
 * Input definition repository with a non-generic query scoped by context Guid and filter, plus
 * batch delete and save.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IInputDefRepository
    {
        IQueryable LoadAll(Guid contextGuid, string filter);

        void Delete(IList<InputDef> inputDefs);

        void Save(IList<InputDef> list);
    }
}
