/*
 * Position repository with lookup by position code string, a non-generic query by context Guid and
 * filter, and batch delete and save.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IPositionRepository
    {
        Position GetPosition(string positionCode);

        IQueryable LoadAll(Guid contextGuid, string filter);

        void Delete(IList<Position> positions);

        void Save(IList<Position> list);
    }
}
