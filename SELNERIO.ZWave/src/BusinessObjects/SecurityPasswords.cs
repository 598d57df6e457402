/*
 * Static data-access helpers for password records and their per-device and per-scene permission
 * rows, backed by the entity context from Context.getContext(). Each method opens its own context,
 * runs one query or one change, maps entities to DTOs where it reads, and disposes the context, so
 * no state is shared between calls. Saves are upserts that return the row's Guid, and removes
 * delete a matching row only if one exists. Every method except getPasswordScenes catches all
 * exceptions and returns an empty list, Guid.Empty, null or nothing, so callers cannot tell a
 * failure from an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELNERIO.ZWave.Data;
using SELNERIO.HA.DeviceController.Common;
using SELNERIO.Common;
using SELNERIO.ZWave.Controller;


namespace SELNERIO.ZWave.BusinessObjects
{
    public class SecurityPasswords
    {
        /// <summary>
        /// Returns every password row, active or not; the Select projection runs inside the query,
        /// so only the mapped columns are read.
        /// </summary>
        public static List<SecurityPasswordDto> getSecurityPasswords()
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {

                    return context.SecurityPasswords.Select(p => new SecurityPasswordDto()
                    {
                        active = p.active,
                        passwordId = p.passwordId,
                        passwordName = p.passwordName,
                        password = p.password,
                        interactAllDevices = p.interactAllDevices,
                        viewAllDevices = p.viewAllDevices,
                        viewAllScenes = p.viewAllScenes
                    }).ToList();
                }
            }
            catch
            {
                // A failure anywhere, including creating the context, yields the same empty list
                // as a table with no rows.
                return new List<SecurityPasswordDto>();
            }
        }

        public static List<SecurityPasswordDeviceDto> getPasswordDevices(Guid passwordId)
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {

                    // deviceName is read through the ZWaveDevice navigation as part of the same
                    // projected query, so no separate device lookup is needed.
                    return context.SecurityPasswordDevices.Where(d => d.passwordId == passwordId).Select(d => new SecurityPasswordDeviceDto()
                    {
                        id = d.id,
                        interact = d.interact,
                        passwordId = d.passwordId,
                        deviceId = d.deviceId,
                        view = d.view,
                        deviceName = d.ZWaveDevice.deviceName
                    }).ToList();
                }
            }
            catch
            {
                return new List<SecurityPasswordDeviceDto>();
            }
        }

        /// <summary>
        /// Unlike the other readers this one has no try/catch, so a query or connection failure
        /// propagates to the caller instead of returning an empty list.
        /// </summary>
        public static List<SecurityPasswordSceneDto> getPasswordScenes(Guid passwordId)
        {
            using (zwaveEntities context = Context.getContext())
            {

                return context.SecurityPasswordScenes.Where(s => s.passwordId == passwordId).
                    Select(s => new SecurityPasswordSceneDto()
                    {
                        id = s.id,
                        passwordId = s.passwordId,
                        sceneId = s.sceneId,
                        view = s.view,
                        sceneName = s.Scene.sceneName
                    }).ToList();
            }

        }

        /// <summary>
        /// Updates the row whose id matches passwordId, or inserts a new one when passwordId is
        /// null or matches nothing; the new row always gets a fresh Guid rather than the one passed
        /// in.
        /// </summary>
        public static Guid saveSecurityPassword(Guid? passwordId, string password, string passwordName, bool viewAllDevices,
            bool interactAllDevices, bool viewAllScenes, bool active)
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {
                    // passwordId is a nullable Guid compared against a non-null key, so a null
                    // argument matches no row and always leads to an insert.
                    var savePassword = context.SecurityPasswords.Where(p => p.passwordId == passwordId).FirstOrDefault();

                    if (savePassword == null)
                    {
                        savePassword = new SecurityPassword();
                        // Example: passing an id that was deleted earlier creates a row with a new
                        // Guid, and that new Guid, not the argument, is what gets returned.
                        savePassword.passwordId = Guid.NewGuid();
                        // Registering the entity before its fields are set is fine because the
                        // values are only written when SaveChanges runs.
                        context.AddToSecurityPasswords(savePassword);
                    }

                    savePassword.active = active;
                    savePassword.password = password;
                    savePassword.passwordName = passwordName;
                    savePassword.viewAllDevices = viewAllDevices;
                    savePassword.viewAllScenes = viewAllScenes;
                    savePassword.interactAllDevices = interactAllDevices;

                    // One SaveChanges writes either the insert or the update; if it throws, the
                    // catch returns Guid.Empty, which callers can treat as a failure marker.
                    context.SaveChanges();
                    return savePassword.passwordId;
                }
            }
            catch
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Upsert keyed on the (passwordId, deviceId) pair, so calling it again for the same pair
        /// only changes view and interact instead of adding a second row.
        /// </summary>
        public static Guid addPasswordDevice(Guid passwordId, Guid deviceId, bool view, bool interact)
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {
                    var savePassword = context.SecurityPasswordDevices.Where(d => d.passwordId == passwordId && d.deviceId == deviceId).FirstOrDefault();

                    if (savePassword == null)
                    {
                        savePassword = new SecurityPasswordDevice();
                        savePassword.id = Guid.NewGuid();
                        context.AddToSecurityPasswordDevices(savePassword);
                    }

                    savePassword.view = view;
                    savePassword.interact = interact;
                    // On an existing row these key assignments rewrite the values it was just
                    // matched on; they matter only for the newly created entity.
                    savePassword.passwordId = passwordId;
                    savePassword.deviceId = deviceId;

                    context.SaveChanges();
                    return savePassword.id;
                }
            }
            catch
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Same pair-keyed upsert as addPasswordDevice, for scenes, carrying only a view flag.
        /// </summary>
        public static Guid addPasswordScene(Guid passwordId, Guid sceneId, bool view)
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {
                    var savePassword = context.SecurityPasswordScenes.Where(d => d.passwordId == passwordId && d.sceneId == sceneId).FirstOrDefault();

                    if (savePassword == null)
                    {
                        savePassword = new SecurityPasswordScene();
                        savePassword.id = Guid.NewGuid();
                        context.AddToSecurityPasswordScenes(savePassword);
                    }

                    savePassword.view = view;
                    savePassword.passwordId = passwordId;
                    savePassword.sceneId = sceneId;

                    context.SaveChanges();
                    return savePassword.id;
                }
            }
            catch
            {
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Deletes the row for this password and device pair; a missing pair is a silent no-op, and
        /// any error is swallowed.
        /// </summary>
        public static void removePasswordDevice(Guid passwordId, Guid deviceId)
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {
                    var savePassword = context.SecurityPasswordDevices.Where(d => d.passwordId == passwordId && d.deviceId == deviceId).FirstOrDefault();

                    if (savePassword != null)
                    {
                        context.DeleteObject(savePassword);
                        context.SaveChanges();
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Scene counterpart of removePasswordDevice, with the same silent handling of a missing
        /// pair or a failure.
        /// </summary>
        public static void removePasswordScene(Guid passwordId, Guid sceneId)
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {
                    var savePassword = context.SecurityPasswordScenes.Where(d => d.passwordId == passwordId && d.sceneId == sceneId).FirstOrDefault();

                    if (savePassword != null)
                    {
                        context.DeleteObject(savePassword);
                        context.SaveChanges();
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Deletes only the SecurityPassword entity itself; this method does not touch its device
        /// or scene rows.
        /// </summary>
        public static void removePassword(Guid passwordId)
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {
                    var savePassword = context.SecurityPasswords.Where(p =>
                                                                       p.passwordId == passwordId).
                        FirstOrDefault();

                    if (savePassword != null)
                    {
                        context.DeleteObject(savePassword);

                    }

                    // SaveChanges runs even when no row matched, which then has nothing to write.
                    context.SaveChanges();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Looks a record up by its password text and returns the first match; the active flag is
        /// not checked here, so callers must test it themselves.
        /// </summary>
        public static SecurityPasswordDto getSecurityPassword(string password)
        {
            try
            {
                using (zwaveEntities context = Context.getContext())
                {

                    return context.SecurityPasswords.Where(p => p.password == password).Select(p => new SecurityPasswordDto()
                    {
                        active = p.active,
                        passwordId = p.passwordId,
                        passwordName = p.passwordName,
                        password = p.password,
                        interactAllDevices = p.interactAllDevices,
                        viewAllDevices = p.viewAllDevices,
                        viewAllScenes = p.viewAllScenes
                    }).FirstOrDefault();
                }
            }
            catch
            {
            }

            // Reached only when the query throws, since a successful query returns from inside the
            // try, with null when nothing matched.
            return null;
        }

    }
}
