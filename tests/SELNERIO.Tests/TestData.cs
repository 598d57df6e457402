using System;
using System.IO;
using SELNERIO.Common;

namespace SELNERIO.Tests
{
    /// <summary>
    /// Points the program's data folder at a fresh temporary folder.
    /// </summary>
    public static class TestData
    {
        public static string newDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "selnerio-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Settings.ApplicationDataDirectory = folder;
            return folder;
        }

        /// <summary>
        /// Runs a program's Main and returns what it printed.
        /// </summary>
        public static string runMain(Type program, params string[] args)
        {
            var output = new StringWriter();
            var original = Console.Out;
            Console.SetOut(output);
            try
            {
                var main = program.GetMethod("Main", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                main.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(original);
            }
            return output.ToString();
        }
    }
}
