/*
 * Identifies a device by its manufacturer, product and firmware codes, and resolves readable names
 * for them from a JSON catalogue on disk. Each name lookup reads and deserializes the whole file
 * again on every call, into the MInfo, ManufacturerSpecificData, Manufacturer and Product classes,
 * whose shape mirrors the file. Any failure during a lookup, such as a missing file, a null code
 * or no matching entry, yields an empty name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace SELNERIO.HA.DeviceController.Common
{
    public class ManufacturerInfo
    {
        public string manufacturerId { get; set; }
        public string productId { get; set; }
        public string productType { get; set; }
        public string firmwareId { get; set; }
        public int firmwareChecksum { get; set; }

        public string manufacturerName { 
            get
            {
                // Pairs the looked-up name with the id stripped of spaces, e.g. id "ab cd" gives
                // "Name (abcd)"; if the lookup fails the result is " (abcd)".
                return String.Format("{0} ({1})", getManufactureName(), (manufacturerId == null ? "" : manufacturerId.Replace(" ", "")));
            } 
        }

        public string productName
        {
            get
            {
                return String.Format("{0} ({1})", getProductName(), (productId == null ? "" : productId.Replace(" ", "")));
            }
        }

        public string getManufactureName()
        {
            try
            {
                // The relative path resolves against the process's current working directory.
                var manufacturerSpecificData = JsonConvert.DeserializeObject<MInfo>(File.ReadAllText("OpenZwave-Config\\manufacturer_specific.json"));

                // The id is matched case-insensitively after spaces are stripped; with no match
                // FirstOrDefault returns null, the ._name access throws, and the catch turns that
                // into an empty string.
                return manufacturerSpecificData.ManufacturerSpecificData.Manufacturer.Where(n => n._id.ToLower() == manufacturerId.ToLower().Replace(" ", "")).FirstOrDefault()._name;
            }
            catch (Exception e) { }
            return "";
        }

        public string getProductName()
        {
            try
            {
                var manufacturerSpecificData = JsonConvert.DeserializeObject<MInfo>(File.ReadAllText("OpenZwave-Config\\manufacturer_specific.json"));

                // Product id and type are matched case-sensitively, with spaces stripped only from
                // this object's values.
                return manufacturerSpecificData.ManufacturerSpecificData.Manufacturer.Where(n => n._id.ToLower() == manufacturerId.ToLower().Replace(" ", "")).FirstOrDefault().Product.Where(p => p._id == productId.Replace(" ", "") && p._type == productType.Replace(" ", "")).FirstOrDefault()._name;
            }
            catch (Exception e) { }

            return "";
        }

        public String firmewareChecksumString { get; set; }
    }

    public class MInfo
    {
        public ManufacturerSpecificData ManufacturerSpecificData { get; set; }
    }

    public class ManufacturerSpecificData
    {
        public List<Manufacturer> Manufacturer { get; set; }
    }


    public class Manufacturer
    {
        public string _id { get; set; }
        public string _name { get; set; }
        public List<Product> Product { get; set; }
    }

    public class Product
    {
        public string _type { get; set; }
        public string _id { get; set; }
        public string _name { get; set; }
        public string _config { get; set; }
    }
}
