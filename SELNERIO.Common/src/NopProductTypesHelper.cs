using System;
using System.Collections.Generic;
using System.Linq;

namespace SELNERIO.Common
{
    public class NopProductTypesHelper
    {
        /// <summary>
        /// The underlying int of every NopProductTypes member, in enum order.
        /// </summary>
        public static List<int> getValues()
        {
            return Enum.GetValues(typeof(NopProductTypes)).Cast<int>().ToList();
        }

        public static List<int> getProductVariantValues()
        {
            // Pro variants come before standard ones, and a value present in both enums appears
            // twice.
            var list = Enum.GetValues(typeof(ProMaintenanceVariants)).Cast<int>().ToList();
            var standardList = Enum.GetValues(typeof(StandardMaintenanceVariants)).Cast<int>().ToList();
            list.AddRange(standardList);
            return list;
        }


        /// <summary>
        /// Folds each product type into Standard, Trial or Pro. Types with no case here are
        /// returned unchanged.
        /// </summary>
        public static NopProductTypes getSimpleType(NopProductTypes prodType)
        {
            switch (prodType)
            {
                case NopProductTypes.Standard:
                case NopProductTypes.StandardWithUsb:
                    prodType = NopProductTypes.Standard;
                    break;
                case NopProductTypes.Trial:
                case NopProductTypes.TrialVariant:
                    prodType = NopProductTypes.Trial;
                    break;
                case NopProductTypes.Pro:
                case NopProductTypes.GarageDoor:
                case NopProductTypes.StarterKit:
                case NopProductTypes.UsbSoftwareBundle:
                case NopProductTypes.FoscamBundle:
                case NopProductTypes.FoscamBundleBlack:
                case NopProductTypes.FoscamBundleWhite:
                    prodType = NopProductTypes.Pro;
                    break;
            }

            return prodType;
        }
    }
}
