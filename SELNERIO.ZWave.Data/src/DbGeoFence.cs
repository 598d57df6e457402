/*
 * Maps geofence rows to a plain class and back. The two getFence overloads look up one row by
 * numeric id or by phone location id and return null when nothing matches. getFences returns all
 * rows sorted by location name. saveGeoFence inserts or updates the row whose phoneLocationId
 * matches, and takes a new numeric id from getNextId for inserts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.ZWave.Data;

namespace SELNERIO.ZWave.Data
{
    public class DbGeoFence
    {
        /// <summary>
        /// getFence(string) and saveGeoFence both treat this as the value that identifies a fence.
        /// </summary>
        public String phoneLocationId { get; set; }
        public int geoFenceId { get; set; }
        public String locationName { get; set; }
        public String deviceId { get; set; }
        
        // get single object
        public static DbGeoFence getFence(int geoFenceId)
        {
            using (var context = Context.getContext())
            {
                return context.Geofences.Where(g => g.geoFenceId == geoFenceId).Select(g => new DbGeoFence()
                {
                    locationName = g.locationName,
                    deviceId = g.deviceId,
                    geoFenceId = g.geoFenceId,
                    phoneLocationId = g.phoneLocationId,
                }).FirstOrDefault();
            }
        }

        // get single by phone  Id
        public static DbGeoFence getFence(string locationId)
        {
            using (var context = Context.getContext())
            {
                return context.Geofences.Where(g => g.phoneLocationId == locationId).Select(g => new DbGeoFence()
                {
                    locationName = g.locationName,
                    deviceId = g.deviceId,
                    geoFenceId = g.geoFenceId,
                    phoneLocationId = g.phoneLocationId,
                }).FirstOrDefault();
            }
        }

        // get all
        public static List<DbGeoFence> getFences()
        {
            using (var context = Context.getContext())
            {
                return context.Geofences.OrderBy(g => g.locationName).Select(g => new DbGeoFence()
                {
                    locationName = g.locationName,
                    deviceId = g.deviceId,
                    geoFenceId = g.geoFenceId,
                    phoneLocationId = g.phoneLocationId,
                }).ToList();
            }
        }

        private static int getNextId()
        {
            try
            {
                using (var context = Context.getContext())
                {
                    // The next id is one more than the highest stored, so ids 3 and 7 give 8; this
                    // runs in its own context, separate from the caller's.
                    return context.Geofences.Select(g => g.geoFenceId).Max() + 1;
                }
            }
            catch
            {
                // On an empty table Max has no value to return and throws, so the first fence gets
                // id 1; any other failure also lands here and returns 1.
                return 1;
            }
        }

        // save
        public static int saveGeoFence(int geoFenceId, string locationname, string phoneLocationId, string phoneDeviceId)
        {
            using (var context = Context.getContext())
            {
                // Existing fences are matched by phone location id alone.
                var fence = context.Geofences.Where(g => g.phoneLocationId == phoneLocationId).FirstOrDefault();
                
                if (fence == null)
                {
                    fence = new Geofence();
                    fence.geoFenceId = getNextId();
                    // The device id is written only on insert; updating an existing fence leaves
                    // its stored deviceId as it is.
                    fence.deviceId = phoneDeviceId;
                    context.Geofences.AddObject(fence);
                }
                fence.locationName = locationname;
                fence.phoneLocationId = phoneLocationId;

                context.SaveChanges();
                // For a new fence this is the id from getNextId, assigned before saving.
                return fence.geoFenceId;
            }
        }
    }
}
