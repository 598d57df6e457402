/*
 * Lists the stored security passwords as DTOs with their name, id, active flag and view and
 * interact permissions, but without the password itself. A failure gives an empty list, so callers
 * cannot tell an error apart from having no passwords.
 */
using System.Collections.Generic;
using System.Linq;
using SELNERIO.Common;
using SELNERIO.HA.DeviceController.Common;

namespace SELNERIO.ZWave.Data
{
    public class SecurityPasswords
    {
        public static List<SecurityPasswordDto> getSecurityPasswords()
        {
            try
            {                
                using (zwaveEntities context = Context.getContext())
                {
                    return (from p in context.SecurityPasswords 
                            select new SecurityPasswordDto()
                            {   active = p.active, 
                                passwordId = p.passwordId, 
                                passwordName = p.passwordName,
                                interactAllDevices = p.interactAllDevices,
                                viewAllDevices = p.viewAllDevices,
                                viewAllScenes = p.viewAllScenes
                            }).ToList<SecurityPasswordDto>();
                }
            }
            catch
            {
                // Every exception, including one from opening the context, ends up here.
                return new List<SecurityPasswordDto>();
            }
        }
    }
}
