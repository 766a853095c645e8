// Stand-in for the Realm package (the local database), which no registry here serves. A store is
// one JSON file, {"SchemaVersion": n, "Tables": {"ClassName": [records]}}, kept in
// RealmConfiguration.DefaultFolder, so what one run writes is there in the next.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Realms
{
    public abstract class RealmObject
    {
    }

    public delegate void MigrationCallbackDelegate(Migration migration, ulong oldSchemaVersion);

    public class RealmConfiguration
    {
        /// <summary>Where the store file lies; the start and the tests may point it elsewhere.</summary>
        public static string DefaultFolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        public ulong SchemaVersion { get; set; }
        public MigrationCallbackDelegate MigrationCallback { get; set; }
    }

    public class Migration
    {
        /// <summary>The records as stored, read through All("ClassName").</summary>
        public Realm OldRealm { get; internal set; }

        /// <summary>The same records as the new classes; what is set on them is kept.</summary>
        public Realm NewRealm { get; internal set; }
    }

    public class Realm
    {
        readonly string path;
        readonly JObject data;
        readonly Dictionary<string, IList> tables = new Dictionary<string, IList>();

        Realm(string path)
        {
            this.path = path;
            data = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject { ["Tables"] = new JObject() };
        }

        public static Realm GetInstance(RealmConfiguration config)
        {
            var path = Path.Combine(RealmConfiguration.DefaultFolder, "default.realm");
            var realm = new Realm(path);
            var oldVersion = (ulong?)realm.data["SchemaVersion"] ?? config.SchemaVersion;
            if (oldVersion < config.SchemaVersion)
            {
                config.MigrationCallback?.Invoke(new Migration { OldRealm = new Realm(path), NewRealm = realm }, oldVersion);
            }
            realm.data["SchemaVersion"] = config.SchemaVersion;
            realm.Save();
            return realm;
        }

        /// <summary>A live query: every enumeration reads the records as they are then.</summary>
        public IEnumerable<T> All<T>() where T : RealmObject
        {
            foreach (var item in Table<T>().ToList())
            {
                yield return item;
            }
        }

        public IEnumerable<dynamic> All(string className) => (IEnumerable<JToken>)data["Tables"][className] ?? new JArray();

        public void Write(Action action)
        {
            action();
            Save();
        }

        public void Add<T>(T obj) where T : RealmObject => Table<T>().Add(obj);

        public void RemoveAll<T>() where T : RealmObject => Table<T>().Clear();

        List<T> Table<T>()
        {
            var name = typeof(T).Name;
            if (!tables.TryGetValue(name, out var table))
            {
                tables[name] = table = data["Tables"][name]?.ToObject<List<T>>() ?? new List<T>();
            }
            return (List<T>)table;
        }

        void Save()
        {
            foreach (var table in tables)
            {
                data["Tables"][table.Key] = JArray.FromObject(table.Value);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, data.ToString());
        }
    }
}
