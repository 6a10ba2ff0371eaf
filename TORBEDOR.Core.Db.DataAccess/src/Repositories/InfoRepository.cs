/*
 * Reads and writes name/value rows in the Infos table, matching on InfoName and taking the first
 * row found. Every method except LoadAll opens its own context with GetDbContext and closes it
 * when its using block ends. The defaulting GetInfoValue calls Save, GetInfoBool builds on it, and
 * SetInfoValue reads with GetInfo before calling Save.
 */
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Reflection;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class InfoRepository : BaseRepository, IInfoRepository
    {

        public InfoRepository(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// Returns null both when no row has this name and when the row's value is null, and writes
        /// nothing.
        /// </summary>
        public string GetInfoValue(string infoName)
        {
            using (var context = GetDbContext())
            {
                Info info = context.Infos.FirstOrDefault(item => item.InfoName == infoName);
                if (info != null)
                {
                    return info.InfoValue;
                }
                return null;
            }
        }


        public Info GetInfo(string infoName)
        {
            using (var context = GetDbContext())
            {
                return context.Infos.FirstOrDefault(item => item.InfoName == infoName);
            }
        }

        /// <summary>
        /// Example: with no row named "RETRIES", GetInfoValue("RETRIES", "3") saves RETRIES = "3"
        /// and returns "3", and later calls return whatever the row then holds. With
        /// writeWhenNotFound false, the default is returned and the table is left unchanged.
        /// </summary>
        public string GetInfoValue(string infoName, string defaultValue, bool writeWhenNotFound = true)
        {
            string result;
            using (var context = GetDbContext())
            {
                Info info = context.Infos.FirstOrDefault(item => item.InfoName == infoName);
                if (info != null)
                {
                    result = info.InfoValue;
                }
                else
                {
                    info = new Info { InfoName = infoName, InfoValue = defaultValue };

                    if (writeWhenNotFound)
                    {
                        // Save opens a second context of its own while this one is still open, and
                        // the new row is committed there.
                        Save(info);
                    }

                    result = defaultValue;
                }
            }
            return result;
        }

        public bool GetInfoBool(string infoName, bool defaultValue, bool writeWhenNotFound = true)
        {
            // A missing row is saved as the text "TRUE" or "FALSE", so it reads back under the
            // rule below.
            var defaultValueText = defaultValue ? "TRUE" : "FALSE";
            var textResult = GetInfoValue(infoName, defaultValueText, writeWhenNotFound) ?? defaultValueText;
            // Any stored text other than "TRUE" in any letter case reads as false, including "1",
            // "yes" and an empty value. A stored null reads as the default.
            return textResult.Equals("TRUE", StringComparison.OrdinalIgnoreCase);
        }

        public void SetInfoValue(string infoName, string infoValue)
        {
            // AddOrUpdate matches on the entity key, so the row stored under this name is taken
            // with its InfoId and updated; a new row is added only when the name has none.
            var info = GetInfo(infoName) ?? new Info { InfoName = infoName };
            info.InfoValue = infoValue;
            Save(info);
        }

        public string GetScreenshotsDumpFolder()
        {
            using (var context = GetDbContext())
            {
                var screenDumpPathInfo = context.Infos.FirstOrDefault(item => item.InfoName == "SCREENDUMPPATH");
                return screenDumpPathInfo != null ? screenDumpPathInfo.InfoValue : null;
            }
        }

        public IQueryable LoadAll(Guid contextGuid, string filter)
        {
            DisposeDbContext(contextGuid, MethodBase.GetCurrentMethod().Name);
            // The query is returned unexecuted and runs only when the caller enumerates it.
            // DisposeDbContext and GetDbContext receive the same guid and the method name
            // "LoadAll".
            return GetDbContext(contextGuid, methodName: MethodBase.GetCurrentMethod().Name).Infos.OrderBy(t => t.InfoId);
        }

        public void Save(Info info)
        {
            using (var context = GetDbContext())
            {
                context.Infos.AddOrUpdate(info);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// True when no row other than this one has the same name, since the row with the same
        /// InfoId is excluded. An existing entry saved again under its own name therefore passes.
        /// </summary>
        public bool CheckNameUniqueness(Info info)
        {
            using (var context = GetDbContext())
            {
                return !context.Infos.Any(item => string.Equals(item.InfoName, info.InfoName) && item.InfoId != info.InfoId);
            }
        }

        /// <summary>
        /// Each entry is looked up again by InfoId, ids with no row are skipped, and all removals
        /// go out in one SaveChanges call.
        /// </summary>
        public void Delete(IList<Info> infos)
        {
            using (var context = GetDbContext())
            {
                foreach (var info in infos)
                {
                    var existingEntity = context.Infos.FirstOrDefault(item => item.InfoId == info.InfoId);
                    if (existingEntity != null)
                    {
                        context.Infos.Remove(existingEntity);
                    }
                }
                context.SaveChanges();
            }
        }
    }
}
