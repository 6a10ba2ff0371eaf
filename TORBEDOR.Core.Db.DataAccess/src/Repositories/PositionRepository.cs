/*
 * Loads, saves and deletes Position rows, which refer to an Info and a Screen. Save clears those
 * references on the caller's objects before AddOrUpdate, so only the Position rows with their
 * InfoId and ScreenId keys are written. All items in a list are committed by one SaveChanges call.
 */
using TORBEDOR.Core.Db.DomainModelEntities.Entities;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity.Migrations;
using System;
using System.Data.Entity;
using System.Reflection;
using TORBEDOR.Core.Db.DomainModelEntities.Interfaces.Repositories;

namespace TORBEDOR.Core.Db.DataAccess.Repositories
{
    public class PositionRepository : BaseRepository, IPositionRepository
    {
        public PositionRepository(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// Returns the first Position whose code matches, or null when none does.
        /// </summary>
        public Position GetPosition(string positionCode)
        {
            using (var context = GetDbContext())
            {
                return context.Positions.FirstOrDefault(item => item.PositionCode.Equals(positionCode, StringComparison.CurrentCultureIgnoreCase));
            }
        }


        public IQueryable LoadAll(Guid contextGuid, string filter)
        {
            DisposeDbContext(contextGuid, MethodBase.GetCurrentMethod().Name);
            return GetDbContext(contextGuid, methodName: MethodBase.GetCurrentMethod().Name).Positions
                .Include(item => item.Info)
                .Include(item => item.Screen).OrderBy(t => t.PositionId);
        }

        public void Delete(IList<Position> positions)
        {
            using (var context = GetDbContext())
            {
                foreach (var position in positions)
                {
                    var existingEntity = context.Positions.FirstOrDefault(item => item.PositionId == position.PositionId);
                    if (existingEntity != null)
                    {
                        context.Positions.Remove(existingEntity);
                    }
                }
                context.SaveChanges();
            }
        }


        /// <summary>
        /// After this call the caller's Position objects no longer hold their Info and Screen
        /// objects, only the ids.
        /// </summary>
        public void Save(IList<Position> list)
        {
            using (var context = GetDbContext())
            {
                DetachChildEntities(list);

                foreach (var position in list)
                {
                    context.Positions.AddOrUpdate(position);
                }
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Each id is read before its navigation property is set to null and written back
        /// afterwards, so the key keeps its value even if clearing the navigation changed it.
        /// </summary>
        private void DetachChildEntities(IList<Position> positions)
        {
            foreach (var pos in positions)
            {
                var id = pos.InfoId;
                pos.Info = null;
                pos.InfoId = id;

                var scrId = pos.ScreenId;
                pos.Screen = null;
                pos.ScreenId = scrId;
            }
        }



    }
}
