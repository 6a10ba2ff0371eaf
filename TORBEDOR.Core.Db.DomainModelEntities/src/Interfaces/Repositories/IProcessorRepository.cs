using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IProcessorRepository
    {
        IQueryable LoadAll(Guid contextGuid, string filter);

        List<Processor> GetAllProcessors(Guid contextGuid);

        void Save(Processor processor);

        /// <summary>
        /// Determinate if the selectedItem is in Use.
        /// </summary>
        /// <param name="selectedItems">The items to be checked</param>
        /// <returns>Return False if selectedItem is not in use. Return True if selectedItem is in use.</returns>
        bool CheckIfInUse(IList<Processor> selectedItems);

        void Delete(IList<Processor> selectedItems);

        /// <summary>
        /// Returns the description of the corresponding processor
        /// </summary>
        /// <param name="processorId"></param>
        string GetProcessorDescription(int processorId);

        /// <summary>
        /// Returns the filepath of the corresponding processor
        /// </summary>
        /// <param name="processorId"></param>
        string GetProcessorFilepath(int processorId);
    }
}
