// Stands in for Windows Installer's managed API (Microsoft.Deployment.WindowsInstaller), which
// needs msi.dll. A package here is a zip archive; its tables are IDT text files inside it
// ("Property.idt": one "name<TAB>value" row a line). A session logs to a list, records the
// messages it is sent and holds the properties it is given (its custom action data among them).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Deployment.WindowsInstaller
{
    public enum InstallMessage
    {
        FatalExit = 0x00000000,
        Error = 0x01000000,
        Warning = 0x02000000,
        User = 0x03000000,
        Info = 0x04000000,
        ActionStart = 0x08000000,
        ActionData = 0x09000000,
        Progress = 0x0A000000
    }

    public enum MessageResult
    {
        None = 0,
        OK = 1
    }

    public enum DatabaseOpenMode
    {
        ReadOnly = 0
    }

    public enum ActionResult
    {
        Success = 0,
        UserExit = 1,
        Failure = 2,
        NotExecuted = 3
    }

    /// <summary>
    /// Marks a method the installer calls as a custom action.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
    }

    /// <summary>
    /// The data handed to a deferred custom action: "key=value" pairs parted by ';'.
    /// </summary>
    public class CustomActionData : Dictionary<string, string>
    {
        public CustomActionData(string keyValueList)
        {
            foreach (var pair in (keyValueList ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                this[equals < 0 ? pair : pair.Substring(0, equals)] = equals < 0 ? "" : pair.Substring(equals + 1);
            }
        }
    }

    public class Session
    {
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>();

        public List<string> LogLines { get; } = new List<string>();

        public string this[string property]
        {
            get => _properties.TryGetValue(property, out string value) ? value : "";
            set => _properties[property] = value;
        }

        public CustomActionData CustomActionData => new CustomActionData(this["CustomActionData"]);
        public List<Tuple<InstallMessage, Record>> Messages { get; } = new List<Tuple<InstallMessage, Record>>();

        public void Log(string msg) => LogLines.Add(msg);

        public void Log(string format, params object[] args) => LogLines.Add(string.Format(format, args));

        /// <summary>
        /// Always answers OK and shows nothing; Windows Installer's answer depends on the message
        /// and the user interface level.
        /// </summary>
        public MessageResult Message(InstallMessage messageType, Record record)
        {
            Messages.Add(Tuple.Create(messageType, record));
            return MessageResult.OK;
        }
    }

    public class Record
    {
        private readonly object[] _fields;

        public Record(int fieldCount)
        {
            _fields = new object[fieldCount + 1];
        }

        public Record(params object[] fields)
        {
            _fields = new object[fields.Length + 1];
            fields.CopyTo(_fields, 1);
        }

        public object this[int field]
        {
            get => _fields[field];
            set => _fields[field] = value;
        }

        public string GetString(int field) => _fields[field]?.ToString() ?? "";
    }

    public class Database : IDisposable
    {
        private readonly string _path;

        public Database(string filePath, DatabaseOpenMode mode)
        {
            if (!File.Exists(filePath)) throw new FileNotFoundException("Package not found", filePath);
            _path = filePath;
        }

        /// <summary>
        /// Takes "SELECT col FROM table WHERE key=?" on a two-column table.
        /// </summary>
        public View OpenView(string sql)
        {
            // Only this query shape is accepted, and anything else throws NotSupportedException,
            // unlike Windows Installer's SQL subset; the table is read here, not at Execute.
            var m = Regex.Match(sql, @"^\s*SELECT\s+(\w+)\s+FROM\s+(\w+)\s+WHERE\s+(\w+)\s*=\s*\?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success) throw new NotSupportedException(sql);
            using (var zip = ZipFile.OpenRead(_path))
            {
                var entry = zip.GetEntry(m.Groups[2].Value + ".idt") ?? throw new InvalidDataException("No table " + m.Groups[2].Value);
                using (var reader = new StreamReader(entry.Open()))
                {
                    var rows = reader.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(l => l.TrimEnd('\r').Split('\t')).Where(r => r.Length >= 2).ToList();
                    return new View(rows);
                }
            }
        }

        public void Dispose()
        {
        }
    }

    public class View : IDisposable
    {
        private readonly List<string[]> _rows;
        private IEnumerator<string[]> _found;

        internal View(List<string[]> rows)
        {
            _rows = rows;
        }

        public void Execute(Record parameters)
        {
            string key = parameters.GetString(1);
            // Query column names are ignored: the key is matched against a row's first field and
            // Fetch returns its second, unlike Windows Installer, which uses the columns the query
            // names.
            _found = _rows.Where(r => r[0] == key).GetEnumerator();
        }

        public Record Fetch() => _found != null && _found.MoveNext() ? new Record(_found.Current[1]) : null;

        public void Dispose()
        {
        }
    }
}
