/*
 * Holds plugin catalogue entries and monthly notification counters. InControlHaPlugin compares
 * entries by plugin name and also exposes its version string as a parsed Version.
 */
using System;
using System.Collections.Generic;

namespace SELNERIO.Common
{
    public class InControlaHaPlugins
    {
        public List<InControlHaPlugin> plugins { get; set; }
    }

    public class NotificationInfo
    {
        public int monthlyNotifications { get; set; }
        public int remainingNotifications { get; set; }
    }

    public class InControlHaPlugin : IEquatable<InControlHaPlugin>
    {
        public string pluginName { get; set;}
        public string downloadUrl { get; set; }
        public string masterFileName {get; set;}
        public string currentVersion { get; set; }
        public Version version {
            get
            {
                Version outVersion;
                // Two components are appended before parsing, so "1.2" becomes 1.2.9999.9999. A
                // value that already has three or more parts, or a null one, fails to parse, and
                // the property returns null.
                var verOk = Version.TryParse(currentVersion + ".9999.9999", out outVersion);
                return outVersion;
            }
        }
        public DateTime updatedDate { get; set; }

        /// <summary>
        /// Equality rests on pluginName alone, so entries with different versions count as equal.
        /// </summary>
        public bool Equals(InControlHaPlugin other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return other.pluginName == pluginName;
        }

        /// <summary>
        /// Combines the name hash and the version-string hash with XOR; a null field contributes 0.
        /// </summary>
        public override int GetHashCode()
        {
            int hashPluginName = pluginName == null ? 0 : pluginName.GetHashCode();
            int hashCurrentVersion = currentVersion == null ? 0 : currentVersion.GetHashCode();

            //Calculate the hash code for the product.
            return hashPluginName ^ hashCurrentVersion;
        }
    }
}
