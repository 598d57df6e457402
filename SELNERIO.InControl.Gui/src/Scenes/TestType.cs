/*
 * Supplies static lists for binding: an empty list, and the names of every DeviceType value.
 */
using SELNERIO.HA.DeviceController.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SELNERIO.InControl.Gui.Scenes
{
    public class TestType
    {
        public static List<string> test { get { return new List<string> { }; } }

        public static List<string> deviceTypesList
        {
            get
            {
                List<string> result = new List<string>();
                // Enum.GetValues returns values ordered by their underlying number, and a new list
                // is built on each read.
                foreach (var dt in Enum.GetValues(typeof(DeviceType)))
                {
                    result.Add(dt.ToString());
                }
                return result;
            }
        }
    }
}
