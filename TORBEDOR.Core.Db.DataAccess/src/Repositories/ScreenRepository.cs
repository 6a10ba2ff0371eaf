/*
 * Returns every Screen as a materialised list, using the context held under the caller's Guid;
 * unlike the other LoadAll methods, it does not dispose that context first.
 */
namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using TORBEDOR.Core.Db.DomainModelEntities.Entities;
    using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

    public class ScreenRepository : BaseRepository, IScreenRepository
    {
        public ScreenRepository(string connectionString)
            : base(connectionString)
        {
        }

        public IEnumerable<Screen> LoadAll(Guid contextGuid)
        {
            return this.GetDbContext(contextGuid, "LoadAll").Screens.ToList();
        }
    }
}
