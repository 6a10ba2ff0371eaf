/*
 * Lets callers release a repository context identified by its Guid.
 */
using System;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IBaseRepository
    {
        void DisposeContext(Guid contextId);
    }
}
