/*
 * Reads and writes the program's settings, a JSON file beside the program.
 */
using System;
using System.IO;
using CaiShen.Model;
using Newtonsoft.Json;

namespace Tools
{
    public static class ConfigHelper
    {
        public static Config config;

        private static string ConfigPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "config.json"); }
        }

        /// <summary>
        /// Loads the settings; config stays null when there is no file.
        /// </summary>
        public static void ReadConfig()
        {
            config = File.Exists(ConfigPath) ? JsonConvert.DeserializeObject<Config>(File.ReadAllText(ConfigPath)) : null;
        }

        public static void SaveConfig()
        {
            File.WriteAllText(ConfigPath, JsonConvert.SerializeObject(config, Formatting.Indented));
        }
    }
}
