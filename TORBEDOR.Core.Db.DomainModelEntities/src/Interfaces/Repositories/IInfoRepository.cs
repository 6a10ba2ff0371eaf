using System;
using System.Linq;
using System.Collections.Generic;
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Utility_Entities;

namespace TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories
{
    public interface IInfoRepository
    {
        /// <summary>
        /// Returns the info value for the given infoName
        /// </summary>
        /// <param name="infoName"></param>
        /// <returns>Returns the info value for the given infoName or Null (String.empty) if not found</returns>
        string GetInfoValue(string infoName);

        /// <summary>
        /// Returns the info value for the given infoName
        /// </summary>
        /// <param name="infoName">InfoName</param>
        /// <returns>Info Value for the given infoName</returns>
        Info GetInfo(string infoName);

        string GetInfoValue(string infoName, string defaultValue, bool writeWhenNotFound=true);

        bool GetInfoBool(string infoName, bool defaultValue, bool writeWhenNotFound = true);

        void SetInfoValue(string infoName, string infoValue);

        string GetScreenshotsDumpFolder();

        IQueryable LoadAll(Guid contextGuid, string filter);

        void Save(Info info);

        /// <summary>
        /// Check if there already exists a Info object with the given InfoName
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        bool CheckNameUniqueness(Info info);

        void Delete(IList<Info> info);
    }
}
