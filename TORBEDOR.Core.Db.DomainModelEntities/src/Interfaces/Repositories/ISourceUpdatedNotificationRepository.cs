/*
 * Change notification contract: a SourceUpdated event plus a flag for whether database
 * notification is available.
 */
using System;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface ISourceUpdatedNotificationRepository
    {
        event EventHandler SourceUpdated;
        bool IsDatabaseNotificationAvailable { get; }
    }
}
