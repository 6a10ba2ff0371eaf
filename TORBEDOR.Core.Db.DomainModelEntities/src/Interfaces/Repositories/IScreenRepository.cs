/*
 * Screen repository returning every screen for a context Guid as a plain enumerable.
 */
using System;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IScreenRepository
    {
        IEnumerable<Screen> LoadAll(Guid contextGuid);
    }
}
