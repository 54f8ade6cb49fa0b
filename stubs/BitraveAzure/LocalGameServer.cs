// Stand-in for the game's server behind the Bitrave Azure Mobile Services client: a plain table
// store on this machine, one JSON file per table in DataFolder (the QUARAVIO_SERVER_DATA
// environment variable, else a folder under the user's local application data). The server's own
// API scripts are not rebuilt; a custom API call is served by one plain rule:
//  - a name starting with "Insert" stores the request as a row of the table named after the
//    request's type. A row with the same key (PartitionKey and RowKey when RowKey is set, else
//    UserId, else id) is updated: only the request's values that are set (not null, "", 0 or
//    false) replace the stored ones. The answer is the stored row.
//  - any other name reads the table named after the answer's type: the rows whose columns equal
//    every set, single value of the request that has a column of the same name (other request
//    values are not columns and do not filter); a racer's id (RacerFacebookId) is the column
//    without "Racer" (FacebookId).
// A table never written is empty. Answers reach the caller on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using NativeCallbacks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Bitrave.Azure
{
    public static class LocalGameServer
    {
        public const string DataFolderVariable = "QUARAVIO_SERVER_DATA";

        static string dataFolder;

        static readonly JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            // Rows hold what fastJSON's stand-in writes: public fields and read-write properties.
            ContractResolver = new fastJSON.JSON.ReadWriteMembersResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        });

        /// <summary>The folder that holds the tables; tests may point it at a folder of their own.</summary>
        public static string DataFolder
        {
            get
            {
                if (string.IsNullOrEmpty(dataFolder))
                {
                    string configured = Environment.GetEnvironmentVariable(DataFolderVariable);
                    dataFolder = string.IsNullOrEmpty(configured)
                        ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "QuaraVio", "GameServer")
                        : configured;
                }
                return dataFolder;
            }
            set
            {
                dataFolder = value;
            }
        }

        /// <summary>
        /// Serves a custom API call. The answer (rows read as TResult, or the error) is passed to
        /// the callback on the next frame.
        /// </summary>
        public static void Call<TResult>(string apiName, object request, Action<List<TResult>, Exception> answer)
        {
            List<TResult> rows = null;
            Exception error = null;
            try
            {
                List<JObject> found = apiName != null && apiName.StartsWith("Insert", StringComparison.Ordinal)
                    ? new List<JObject> { Insert(request) }
                    : Where(typeof(TResult).Name, request);
                rows = found.ConvertAll(row => row.ToObject<TResult>(serializer));
            }
            catch (Exception e)
            {
                error = e;
            }
            NativeCallbackQueue.Post(() => answer(rows, error));
        }

        /// <summary>The rows stored in a table, as JSON objects.</summary>
        public static List<JObject> ReadTable(string table)
        {
            string path = TablePath(table);
            List<JObject> rows = new List<JObject>();
            if (File.Exists(path))
            {
                foreach (JToken row in JArray.Parse(File.ReadAllText(path)))
                {
                    rows.Add((JObject)row);
                }
            }
            return rows;
        }

        static void WriteTable(string table, List<JObject> rows)
        {
            Directory.CreateDirectory(DataFolder);
            string path = TablePath(table);
            string temporary = path + ".tmp";
            File.WriteAllText(temporary, new JArray(rows).ToString(Formatting.Indented));
            File.Move(temporary, path, true);
        }

        static string TablePath(string table)
        {
            return Path.Combine(DataFolder, table + ".json");
        }

        static JObject Insert(object request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request), "An insert needs a row");
            }
            string table = request.GetType().Name;
            JObject row = JObject.FromObject(request, serializer);
            List<JObject> rows = ReadTable(table);
            string key = KeyOf(row);
            JObject stored = key == null ? null : rows.Find(r => KeyOf(r) == key);
            if (stored == null)
            {
                rows.Add(row);
                stored = row;
            }
            else
            {
                foreach (JProperty value in row.Properties())
                {
                    if (!IsUnset(value.Value))
                    {
                        stored[value.Name] = value.Value.DeepClone();
                    }
                }
            }
            WriteTable(table, rows);
            return stored;
        }

        static List<JObject> Where(string table, object request)
        {
            List<JObject> rows = ReadTable(table);
            if (request == null)
            {
                return rows;
            }
            JObject filter = JObject.FromObject(request, serializer);
            List<JProperty> conditions = new List<JProperty>();
            foreach (JProperty value in filter.Properties())
            {
                if (value.Value is JValue && !IsUnset(value.Value))
                {
                    conditions.Add(value.Name == "RacerFacebookId" ? new JProperty("FacebookId", value.Value) : value);
                }
            }
            return rows.FindAll(row => conditions.TrueForAll(c => row[c.Name] == null || JToken.DeepEquals(row[c.Name], c.Value)));
        }

        static string KeyOf(JObject row)
        {
            if (!IsUnset(row["RowKey"]))
            {
                return "PartitionKey=" + row["PartitionKey"] + "|RowKey=" + row["RowKey"];
            }
            if (!IsUnset(row["UserId"]))
            {
                return "UserId=" + row["UserId"];
            }
            if (!IsUnset(row["id"]))
            {
                return "id=" + row["id"];
            }
            return null;
        }

        static bool IsUnset(JToken value)
        {
            if (value == null)
            {
                return true;
            }
            switch (value.Type)
            {
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return true;
                case JTokenType.String:
                    return string.IsNullOrEmpty((string)value);
                case JTokenType.Integer:
                    return (long)value == 0;
                case JTokenType.Float:
                    return (double)value == 0.0;
                case JTokenType.Boolean:
                    return !(bool)value;
                default:
                    return false;
            }
        }
    }
}
