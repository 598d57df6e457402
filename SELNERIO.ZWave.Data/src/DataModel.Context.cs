/*
 * Builds the Entity Framework connection for a zwaveEntities context. The Settings.usingVistaDb
 * flag chooses both the ADO.NET provider name and the storage-schema (.ssdl) metadata resource,
 * while the provider connection string always comes from Settings.connectionString.
 */
#pragma warning disable 1591

namespace SELNERIO.ZWave.Data
{
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.EntityClient;
    using SELNERIO.Common;
    
    public class Context
    {
        public static zwaveEntities getContext()
        {
            string provider = Settings.usingVistaDb ? "System.Data.VistaDB" : "System.Data.SqlServerCe.4.0";
            string model = "";
            // Only the storage schema differs between the two providers; the conceptual (.csdl)
            // and mapping (.msl) resources are the same for both.
            if (Settings.usingVistaDb)
                model = "res://*/DataModel.csdl|res://*/SELNERIO.ZWave.Data.vdbSsdl.ssdl|res://*/DataModel.msl";
            else
                model = "res://*/DataModel.csdl|res://*/DataModel.ssdl|res://*/DataModel.msl";

            EntityConnectionStringBuilder connectionBuilder = new EntityConnectionStringBuilder()
            {
                Provider = provider,
                ProviderConnectionString = Settings.connectionString,
                Metadata = model
            };
            // Each call returns a new context that the caller owns and must dispose, as every data
            // method shown here does with a using block.
            return new zwaveEntities(connectionBuilder.ToString());
        }
    }
}
