// Stand-in for the System.Management (WMI) assembly, backed by the plain-text machine files
// described in the README. This file holds the machine model: finding a host's file, parsing it,
// checking logons, answering methods, rendering values and writing the calls log.

using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>One scope's in-memory copy of a machine file.</summary>
    internal sealed class Machine
    {
        private static readonly object LogLock = new object();
        private static readonly Regex WhenSplit = new Regex(@"(?:^|\s+)when\s+", RegexOptions.CultureInvariant);

        private readonly Dictionary<string, MachineClass> classes = new Dictionary<string, MachineClass>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, ManagementObject> instances = new Dictionary<string, ManagementObject>(StringComparer.OrdinalIgnoreCase);
        private readonly List<KeyValuePair<string, string>> logons = new List<KeyValuePair<string, string>>();
        private readonly string filePath;
        private readonly string logPath;

        private Machine(string filePath, string logPath)
        {
            this.filePath = filePath;
            this.logPath = logPath;
        }

        /// <summary>The folder of the machine files: $WMI_MACHINES, else "machines" beside the executable.</summary>
        internal static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("WMI_MACHINES");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "machines");
                }
                return folder;
            }
        }

        /// <summary>The host of a scope path such as \\host\root\cimv2 (or //host/root/cimv2).</summary>
        internal static string HostOf(string scopePath)
        {
            string path = (scopePath ?? string.Empty).Replace('/', '\\');
            if (!path.StartsWith(@"\\", StringComparison.Ordinal))
            {
                // A path without a server names the local machine, as in WMI.
                return "localhost";
            }
            string rest = path.Substring(2);
            int end = rest.IndexOf('\\');
            return end < 0 ? rest : rest.Substring(0, end);
        }

        /// <summary>The class name of a class path: the part after the last ':' if any.</summary>
        internal static string ClassNameOf(string classPath)
        {
            if (classPath == null)
            {
                return null;
            }
            int colon = classPath.LastIndexOf(':');
            return (colon < 0 ? classPath : classPath.Substring(colon + 1)).Trim();
        }

        internal static Machine Connect(string host, ConnectionOptions options, ManagementScope scope)
        {
            string file = FindFile(host);
            if (file == null)
            {
                throw new COMException("The RPC server is unavailable. (Exception from HRESULT: 0x800706BA)", unchecked((int)0x800706BA));
            }
            string logPath = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + ".calls.log");
            var machine = new Machine(file, logPath);
            machine.Parse(File.ReadAllLines(file, Encoding.UTF8), scope);
            if (!machine.Accepts(options))
            {
                throw new UnauthorizedAccessException("Access is denied. (Exception from HRESULT: 0x80070005 (E_ACCESSDENIED))");
            }
            return machine;
        }

        private static string FindFile(string host)
        {
            string folder = Folder;
            if (string.IsNullOrEmpty(host) || !Directory.Exists(folder))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(folder))
            {
                if (string.Equals(Path.GetExtension(file), ".machine", StringComparison.OrdinalIgnoreCase)
                    && string.Equals(Path.GetFileNameWithoutExtension(file), host, StringComparison.OrdinalIgnoreCase))
                {
                    return file;
                }
            }
            return null;
        }

        private bool Accepts(ConnectionOptions options)
        {
            if (options == null || string.IsNullOrEmpty(options.Username))
            {
                return logons.Exists(l => l.Key == "*");
            }
            string password = options.Password ?? string.Empty;
            foreach (KeyValuePair<string, string> logon in logons)
            {
                if (logon.Key != "*" && UserMatches(logon.Key, options.Username) && logon.Value == password)
                {
                    return true;
                }
            }
            return false;
        }

        private static bool UserMatches(string fileUser, string givenUser)
        {
            if (string.Equals(fileUser, givenUser, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            int slash = givenUser.LastIndexOf('\\');
            return fileUser.IndexOf('\\') < 0 && slash >= 0
                && string.Equals(fileUser, givenUser.Substring(slash + 1), StringComparison.OrdinalIgnoreCase);
        }

        internal MachineClass FindClass(string name)
        {
            MachineClass cls;
            return name != null && classes.TryGetValue(name, out cls) ? cls : null;
        }

        /// <summary>Appends one line for a method call to the host's calls log.</summary>
        internal void LogCall(string className, string id, string methodName, ManagementBaseObject inParameters)
        {
            var line = new StringBuilder();
            line.Append(className).Append(' ').Append(id).Append(' ').Append(methodName);
            if (inParameters != null)
            {
                foreach (KeyValuePair<string, object> p in inParameters.Properties())
                {
                    line.Append(' ').Append(p.Key).Append('=').Append(Render(p.Value));
                }
            }
            line.Append('\n');
            lock (LogLock)
            {
                File.AppendAllText(logPath, line.ToString(), new UTF8Encoding(false));
            }
        }

        /// <summary>Runs a WQL query of the form SELECT * FROM class [WHERE prop = value [AND ...]].</summary>
        internal List<ManagementObject> Select(string queryText)
        {
            WqlQuery query = WqlQuery.Parse(queryText);
            MachineClass cls = FindClass(query.ClassName);
            if (cls == null)
            {
                throw new ManagementException("Invalid class");
            }
            var result = new List<ManagementObject>();
            foreach (ManagementObject instance in cls.Instances)
            {
                if (query.Matches(instance))
                {
                    result.Add(instance);
                }
            }
            return result;
        }

        // ---- rendering -------------------------------------------------------------------

        /// <summary>Renders a value as text, for the calls log, `when` conditions and WQL comparisons.</summary>
        internal static string Render(object value)
        {
            var text = new StringBuilder();
            Render(value, text, new List<object>());
            return text.ToString();
        }

        private static void Render(object value, StringBuilder text, List<object> open)
        {
            if (value == null)
            {
                text.Append("null");
            }
            else if (value is bool)
            {
                text.Append((bool)value ? "true" : "false");
            }
            else if (value is string)
            {
                text.Append((string)value);
            }
            else if (value is Enum)
            {
                object number = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
                text.Append(Convert.ToString(number, CultureInfo.InvariantCulture));
            }
            else if (value is Array)
            {
                text.Append('[');
                bool first = true;
                foreach (object item in (Array)value)
                {
                    if (!first)
                    {
                        text.Append('|');
                    }
                    first = false;
                    Render(item, text, open);
                }
                text.Append(']');
            }
            else if (value is ManagementBaseObject)
            {
                var obj = (ManagementBaseObject)value;
                text.Append('{').Append(obj.ClassName);
                if (open.Contains(obj))
                {
                    // An object that (indirectly) holds itself: stop here.
                    text.Append(" ...}");
                    return;
                }
                open.Add(obj);
                foreach (KeyValuePair<string, object> p in obj.Properties())
                {
                    text.Append(' ').Append(p.Key).Append('=');
                    Render(p.Value, text, open);
                }
                open.Remove(obj);
                text.Append('}');
            }
            else
            {
                text.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        // ---- parsing ---------------------------------------------------------------------

        private void Parse(string[] lines, ManagementScope scope)
        {
            var fixups = new List<Action>();
            var order = 0;
            MachineClass currentClass = null;
            ManagementObject currentInstance = null;
            MethodAnswer currentAnswer = null;

            for (int i = 0; i < lines.Length; i++)
            {
                int lineNumber = i + 1;
                string line = lines[i].Trim();
                if (line.Length == 0 || line.StartsWith("//", StringComparison.Ordinal))
                {
                    continue;
                }
                int pos = 0;
                string keyword = NextToken(line, ref pos);
                switch (keyword)
                {
                    case "logon":
                    {
                        string user = NextToken(line, ref pos);
                        if (user == null)
                        {
                            throw Malformed(lineNumber, "logon needs a user name");
                        }
                        logons.Add(new KeyValuePair<string, string>(user, Rest(line, pos)));
                        break;
                    }
                    case "class":
                    {
                        string name = NextToken(line, ref pos);
                        if (name == null || Rest(line, pos).Length > 0)
                        {
                            throw Malformed(lineNumber, "class needs exactly one name");
                        }
                        if (!classes.TryGetValue(name, out currentClass))
                        {
                            currentClass = new MachineClass(name);
                            classes.Add(name, currentClass);
                        }
                        currentInstance = null;
                        currentAnswer = null;
                        break;
                    }
                    case "instance":
                    {
                        string id = NextToken(line, ref pos);
                        if (currentClass == null)
                        {
                            throw Malformed(lineNumber, "instance outside a class");
                        }
                        if (id == null || Rest(line, pos).Length > 0)
                        {
                            throw Malformed(lineNumber, "instance needs exactly one id");
                        }
                        if (instances.ContainsKey(id))
                        {
                            throw Malformed(lineNumber, "instance id '" + id + "' is used twice");
                        }
                        currentInstance = new ManagementObject(currentClass.Name, scope, this, id);
                        currentInstance.Order = order++;
                        instances.Add(id, currentInstance);
                        currentClass.Instances.Add(currentInstance);
                        currentAnswer = null;
                        break;
                    }
                    case "related":
                    {
                        if (currentInstance == null)
                        {
                            throw Malformed(lineNumber, "related outside an instance");
                        }
                        ManagementObject from = currentInstance;
                        var ids = new List<string>();
                        string id;
                        while ((id = NextToken(line, ref pos)) != null)
                        {
                            ids.Add(id);
                        }
                        if (ids.Count == 0)
                        {
                            throw Malformed(lineNumber, "related needs at least one id");
                        }
                        fixups.Add(() =>
                        {
                            foreach (string relatedId in ids)
                            {
                                ManagementObject to = Resolve(relatedId, lineNumber);
                                from.Related.Add(to);
                                to.Related.Add(from);
                            }
                        });
                        currentAnswer = null;
                        break;
                    }
                    case "method":
                    {
                        if (currentClass == null)
                        {
                            throw Malformed(lineNumber, "method outside a class");
                        }
                        string name = NextToken(line, ref pos);
                        if (name == null)
                        {
                            throw Malformed(lineNumber, "method needs a name");
                        }
                        currentAnswer = new MethodAnswer(name);
                        ParseConditions(Rest(line, pos), currentAnswer, lineNumber);
                        (currentInstance != null ? currentInstance.Answers : currentClass.Answers).Add(currentAnswer);
                        break;
                    }
                    case "out":
                    {
                        if (currentAnswer == null)
                        {
                            throw Malformed(lineNumber, "out outside a method");
                        }
                        ParseProperty(line, pos, currentAnswer.OutParameters, lineNumber, fixups);
                        break;
                    }
                    default:
                    {
                        if (currentInstance == null)
                        {
                            throw Malformed(lineNumber, "property '" + keyword + "' outside an instance");
                        }
                        ParseProperty(line, 0, currentInstance, lineNumber, fixups);
                        currentAnswer = null;
                        break;
                    }
                }
            }

            foreach (Action fixup in fixups)
            {
                fixup();
            }
        }

        private void ParseConditions(string text, MethodAnswer answer, int lineNumber)
        {
            if (text.Length == 0)
            {
                return;
            }
            // Conditions are split on the word "when", so a value may hold spaces.
            string[] parts = WhenSplit.Split(text);
            if (parts[0].Length > 0)
            {
                throw Malformed(lineNumber, "expected 'when <Param>=<Value>' after the method name");
            }
            for (int i = 1; i < parts.Length; i++)
            {
                int equals = parts[i].IndexOf('=');
                string name = equals > 0 ? parts[i].Substring(0, equals).Trim() : string.Empty;
                if (name.Length == 0)
                {
                    throw Malformed(lineNumber, "expected 'when <Param>=<Value>'");
                }
                answer.Conditions.Add(new KeyValuePair<string, string>(name, parts[i].Substring(equals + 1).Trim()));
            }
        }

        /// <summary>Parses "<Name> <type> <value>" from pos on and stores it in target.</summary>
        private void ParseProperty(string line, int pos, ManagementBaseObject target, int lineNumber, List<Action> fixups)
        {
            string name = NextToken(line, ref pos);
            string type = NextToken(line, ref pos);
            if (name == null || type == null)
            {
                throw Malformed(lineNumber, "expected '<Name> <type> <value>'");
            }
            if (target.Has(name))
            {
                throw Malformed(lineNumber, "property '" + name + "' is given twice");
            }
            string text = Rest(line, pos);
            bool isArray = type.EndsWith("[]", StringComparison.Ordinal);
            string baseType = isArray ? type.Substring(0, type.Length - 2) : type;

            if (text == "null")
            {
                if (baseType != "object" && ElementType(baseType) == null)
                {
                    throw Malformed(lineNumber, "unknown type '" + type + "'");
                }
                target.SetValue(name, null);
                return;
            }

            if (baseType == "object")
            {
                // Instances may be declared later in the file: hold the place, resolve after parsing.
                target.SetValue(name, null);
                if (isArray)
                {
                    string[] ids = text.Length == 0 ? new string[0] : text.Split('|');
                    fixups.Add(() =>
                    {
                        var items = new ManagementBaseObject[ids.Length];
                        for (int i = 0; i < ids.Length; i++)
                        {
                            items[i] = Resolve(ids[i].Trim(), lineNumber);
                        }
                        target.SetValue(name, items);
                    });
                }
                else
                {
                    fixups.Add(() => target.SetValue(name, Resolve(text, lineNumber)));
                }
                return;
            }

            Type elementType = ElementType(baseType);
            if (elementType == null)
            {
                throw Malformed(lineNumber, "unknown type '" + type + "'");
            }
            try
            {
                if (isArray)
                {
                    string[] items = text.Length == 0 ? new string[0] : text.Split('|');
                    Array array = Array.CreateInstance(elementType, items.Length);
                    for (int i = 0; i < items.Length; i++)
                    {
                        array.SetValue(ParseScalar(baseType, items[i]), i);
                    }
                    target.SetValue(name, array);
                }
                else
                {
                    target.SetValue(name, ParseScalar(baseType, text));
                }
            }
            catch (FormatException)
            {
                throw Malformed(lineNumber, "'" + text + "' is not a valid " + type);
            }
            catch (OverflowException)
            {
                throw Malformed(lineNumber, "'" + text + "' is out of range for " + type);
            }
        }

        private static Type ElementType(string type)
        {
            switch (type)
            {
                case "string": return typeof(string);
                case "datetime": return typeof(string);
                case "bool": return typeof(bool);
                case "uint8": return typeof(byte);
                case "sint8": return typeof(sbyte);
                case "uint16": return typeof(ushort);
                case "sint16": return typeof(short);
                case "uint32": return typeof(uint);
                case "sint32": return typeof(int);
                case "uint64": return typeof(ulong);
                case "sint64": return typeof(long);
                case "real32": return typeof(float);
                case "real64": return typeof(double);
                default: return null;
            }
        }

        private static object ParseScalar(string type, string text)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            const NumberStyles integer = NumberStyles.Integer;
            const NumberStyles real = NumberStyles.Float;
            switch (type)
            {
                case "string":
                case "datetime":
                    return text;
                case "bool":
                    string t = text.Trim();
                    if (string.Equals(t, "true", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    if (string.Equals(t, "false", StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                    throw new FormatException();
                case "uint8": return byte.Parse(text, integer, c);
                case "sint8": return sbyte.Parse(text, integer, c);
                case "uint16": return ushort.Parse(text, integer, c);
                case "sint16": return short.Parse(text, integer, c);
                case "uint32": return uint.Parse(text, integer, c);
                case "sint32": return int.Parse(text, integer, c);
                case "uint64": return ulong.Parse(text, integer, c);
                case "sint64": return long.Parse(text, integer, c);
                case "real32": return float.Parse(text, real, c);
                case "real64": return double.Parse(text, real, c);
                default: throw new FormatException();
            }
        }

        private ManagementObject Resolve(string id, int lineNumber)
        {
            ManagementObject instance;
            if (!instances.TryGetValue(id, out instance))
            {
                throw Malformed(lineNumber, "no instance with id '" + id + "'");
            }
            return instance;
        }

        private ManagementException Malformed(int lineNumber, string what)
        {
            return new ManagementException("Malformed machine file " + filePath + ", line " + lineNumber + ": " + what);
        }

        /// <summary>The next whitespace-separated token from pos on, or null at the end of the line.</summary>
        private static string NextToken(string line, ref int pos)
        {
            while (pos < line.Length && char.IsWhiteSpace(line[pos]))
            {
                pos++;
            }
            if (pos >= line.Length)
            {
                return null;
            }
            int start = pos;
            while (pos < line.Length && !char.IsWhiteSpace(line[pos]))
            {
                pos++;
            }
            return line.Substring(start, pos - start);
        }

        /// <summary>The rest of the line from pos on, without the separating whitespace.</summary>
        private static string Rest(string line, int pos)
        {
            return pos >= line.Length ? string.Empty : line.Substring(pos).TrimStart();
        }
    }

    internal sealed class MachineClass
    {
        internal MachineClass(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        /// <summary>Class-level ("static") method answers, in file order.</summary>
        internal List<MethodAnswer> Answers { get; } = new List<MethodAnswer>();

        /// <summary>Instances in file order.</summary>
        internal List<ManagementObject> Instances { get; } = new List<ManagementObject>();
    }

    /// <summary>One "method" section of a machine file: conditions on in-parameters and the out-parameters.</summary>
    internal sealed class MethodAnswer
    {
        internal MethodAnswer(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        internal List<KeyValuePair<string, string>> Conditions { get; } = new List<KeyValuePair<string, string>>();

        internal ManagementBaseObject OutParameters { get; } = new ManagementBaseObject("__PARAMETERS");

        /// <summary>The first answer for the method whose conditions hold, searching the lists in order.</summary>
        internal static MethodAnswer Find(string methodName, ManagementBaseObject inParameters, params List<MethodAnswer>[] lists)
        {
            foreach (List<MethodAnswer> list in lists)
            {
                foreach (MethodAnswer answer in list)
                {
                    if (string.Equals(answer.Name, methodName, StringComparison.OrdinalIgnoreCase) && answer.Holds(inParameters))
                    {
                        return answer;
                    }
                }
            }
            return null;
        }

        private bool Holds(ManagementBaseObject inParameters)
        {
            foreach (KeyValuePair<string, string> condition in Conditions)
            {
                object value;
                if (inParameters == null || !inParameters.TryGetValue(condition.Key, out value))
                {
                    return false;
                }
                if (!string.Equals(Machine.Render(value), condition.Value, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        internal ManagementBaseObject CreateOutParameters()
        {
            var result = new ManagementBaseObject("__PARAMETERS");
            foreach (KeyValuePair<string, object> p in OutParameters.Properties())
            {
                object value = p.Value;
                if (value is Array)
                {
                    // Each call gets its own array, so a caller that changes it changes no later answer.
                    value = ((Array)value).Clone();
                }
                result.SetValue(p.Key, value);
            }
            return result;
        }
    }
}
