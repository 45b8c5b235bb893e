using Newtonsoft.Json;
using System;
using System.IO;
using Xunit;
using ZendaTro.Conf;

// Every test writes the program's config.json, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZendaTro.Tests
{
    static class Settings
    {
        /// <summary>
        /// The shipped config.json, changed as the test needs, saved as the program's settings.
        /// </summary>
        public static ConfigEntities Save(Action<ConfigEntities> change)
        {
            ConfigEntities configEntities = JsonConvert.DeserializeObject<ConfigEntities>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "shipped.json")));
            change(configEntities);
            Config.save(configEntities);
            return configEntities;
        }
    }
}
