/*
 * Application variation repository with lookup by id, non-generic queries over all variations or
 * one application's, and batch save and delete. Unlike the element and window repositories, it has
 * no SourceUpdated event.
 */
using System.Collections.Generic;
using System.Linq;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IApplicationVariationRepository
    {
        ApplicationVariation GetApplicationVariationById(int applicationVariationId);

        IQueryable LoadAll();

        IQueryable LoadAllWithApplicationId(int applicationId);

        void Save(IList<ApplicationVariation> applicationVariationEntities);

        void Delete(IList<ApplicationVariation> applicationVariationEntities);
    }
}
