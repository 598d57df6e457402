/*
 * Exposes the unread-alert check, the list of unread alerts and marking one alert read as static
 * calls that pass straight through to the data-layer Alert class.
 */
using System;
using System.Collections.Generic;
using SELNERIO.Common;
using SELNERIO.ZWave.Data;

namespace SELNERIO.ZWave.BusinessObjects
{
    public class Alerts
    {
        public static bool hasUnreadAlerts()
        {
            return Alert.hasUnreadAlerts();            
        }

        public static List<SELNERIO.Common.AlertDto> getUnreadAlerts()
        {
            return Alert.getUnreadAlerts();
        }

        public static void markRead(Guid guid)
        {
            Alert.markRead(guid);
        }
    }


   
}
