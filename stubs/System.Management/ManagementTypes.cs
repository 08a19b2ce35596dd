// Stand-in for the System.Management (WMI) assembly, backed by the plain-text machine files
// described in the README. It implements only the members the program calls; every answer
// comes from the machine file of the host, nothing is asked of a real Windows machine.

using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    public class ConnectionOptions
    {
        public ConnectionOptions()
        {
        }

        public string Username { get; set; }

        public string Password { get; set; }
    }

    public class ManagementPath
    {
        public ManagementPath()
        {
        }

        public ManagementPath(string path)
        {
            Path = path;
        }

        public string Path { get; set; }

        public override string ToString()
        {
            return Path ?? string.Empty;
        }
    }

    public class ManagementScope
    {
        private readonly object sync = new object();
        private Machine machine;

        public ManagementScope(string path)
            : this(path, null)
        {
        }

        public ManagementScope(string path, ConnectionOptions options)
        {
            Path = new ManagementPath(path);
            Options = options ?? new ConnectionOptions();
        }

        public ManagementPath Path { get; }

        public ConnectionOptions Options { get; }

        public bool IsConnected
        {
            get
            {
                lock (sync)
                {
                    return machine != null;
                }
            }
        }

        /// <summary>Reads and parses the host's machine file afresh and checks the credentials.</summary>
        public void Connect()
        {
            lock (sync)
            {
                machine = Machine.Connect(Machine.HostOf(Path.Path), Options, this);
            }
        }

        /// <summary>The scope's copy of the machine, connecting first when not yet connected.</summary>
        internal Machine GetMachine()
        {
            lock (sync)
            {
                if (machine == null)
                {
                    machine = Machine.Connect(Machine.HostOf(Path.Path), Options, this);
                }
                return machine;
            }
        }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; }
    }

    public class ObjectGetOptions
    {
        public ObjectGetOptions()
        {
        }
    }

    public class InvokeMethodOptions
    {
        public InvokeMethodOptions()
        {
        }
    }

    public class ManagementBaseObject : IDisposable
    {
        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementBaseObject(string className)
        {
            ClassName = className;
        }

        internal string ClassName { get; }

        /// <summary>Holds nothing outside the process, so there is nothing to release.</summary>
        public void Dispose()
        {
        }

        public object this[string propertyName]
        {
            get
            {
                lock (values)
                {
                    object value;
                    if (propertyName == null || !values.TryGetValue(propertyName, out value))
                    {
                        throw new ManagementException("Not found");
                    }
                    return value;
                }
            }
            set
            {
                if (propertyName == null)
                {
                    throw new ManagementException("Not found");
                }
                SetValue(propertyName, value);
            }
        }

        internal void SetValue(string name, object value)
        {
            lock (values)
            {
                if (!values.ContainsKey(name))
                {
                    names.Add(name);
                }
                values[name] = value;
            }
        }

        internal bool Has(string name)
        {
            lock (values)
            {
                return values.ContainsKey(name);
            }
        }

        internal bool TryGetValue(string name, out object value)
        {
            lock (values)
            {
                return values.TryGetValue(name, out value);
            }
        }

        /// <summary>A snapshot of the properties in the order they were first set.</summary>
        internal List<KeyValuePair<string, object>> Properties()
        {
            lock (values)
            {
                var list = new List<KeyValuePair<string, object>>(names.Count);
                foreach (string name in names)
                {
                    list.Add(new KeyValuePair<string, object>(name, values[name]));
                }
                return list;
            }
        }

        public override string ToString()
        {
            return Machine.Render(this);
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(string className, ManagementScope scope, Machine owner, string id)
            : base(className)
        {
            Scope = scope;
            Owner = owner;
            Id = id;
        }

        public ManagementScope Scope { get; }

        /// <summary>The machine copy this instance was read into; null for classes and created objects.</summary>
        internal Machine Owner { get; }

        /// <summary>The instance id from the machine file; null for classes and created objects.</summary>
        internal string Id { get; }

        /// <summary>Position of the instance in the machine file.</summary>
        internal int Order { get; set; }

        internal List<MethodAnswer> Answers { get; } = new List<MethodAnswer>();

        internal HashSet<ManagementObject> Related { get; } = new HashSet<ManagementObject>();

        /// <summary>Instances are held by reference, so the values set are already kept.</summary>
        public void Put()
        {
        }

        public ManagementObjectCollection GetRelated(string relatedClass)
        {
            var list = new List<ManagementObject>();
            foreach (ManagementObject other in Related)
            {
                if (string.IsNullOrEmpty(relatedClass)
                    || string.Equals(other.ClassName, relatedClass, StringComparison.OrdinalIgnoreCase))
                {
                    list.Add(other);
                }
            }
            list.Sort((a, b) => a.Order.CompareTo(b.Order));
            return new ManagementObjectCollection(list);
        }

        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject("__PARAMETERS");
        }

        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters, InvokeMethodOptions options)
        {
            Machine machine = Owner;
            if (machine == null)
            {
                if (Scope == null)
                {
                    throw new ManagementException("Invalid scope");
                }
                machine = Scope.GetMachine();
            }
            MachineClass cls = machine.FindClass(ClassName);
            machine.LogCall(cls != null ? cls.Name : ClassName, Id ?? "-", methodName, inParameters);
            if (cls == null)
            {
                throw new ManagementException("Invalid class");
            }
            MethodAnswer answer = MethodAnswer.Find(methodName, inParameters, Answers, cls.Answers);
            if (answer == null)
            {
                throw new ManagementException("Invalid method");
            }
            return answer.CreateOutParameters();
        }
    }

    public class ManagementClass : ManagementObject
    {
        /// <summary>A class without scope, only good for creating (embedded) objects.</summary>
        public ManagementClass(string className)
            : base(className, null, null, null)
        {
        }

        public ManagementClass(ManagementScope scope, ManagementPath path, ObjectGetOptions options)
            : base(Machine.ClassNameOf(path != null ? path.Path : null), scope ?? new ManagementScope(@"root\cimv2"), null, null)
        {
        }

        public ManagementObjectCollection GetInstances()
        {
            if (Scope == null)
            {
                throw new ManagementException("Invalid scope");
            }
            MachineClass cls = Scope.GetMachine().FindClass(ClassName);
            if (cls == null)
            {
                throw new ManagementException("Invalid class");
            }
            return new ManagementObjectCollection(new List<ManagementObject>(cls.Instances));
        }

        public ManagementObject CreateInstance()
        {
            return new ManagementObject(ClassName, Scope, null, null);
        }
    }

    public class ManagementObjectCollection : ICollection, IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public int Count
        {
            get { return items.Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)items).CopyTo(array, index);
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(items);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
        }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private readonly List<ManagementObject> items;
            private int index = -1;

            internal ManagementObjectEnumerator(List<ManagementObject> items)
            {
                this.items = items;
            }

            public ManagementBaseObject Current
            {
                get
                {
                    if (index < 0 || index >= items.Count)
                    {
                        throw new InvalidOperationException();
                    }
                    return items[index];
                }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                if (index < items.Count)
                {
                    index++;
                }
                return index < items.Count;
            }

            public void Reset()
            {
                index = -1;
            }

            public void Dispose()
            {
            }
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ManagementScope scope;
        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.scope = scope ?? new ManagementScope(@"root\cimv2");
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            Machine machine = scope.GetMachine();
            return new ManagementObjectCollection(machine.Select(query != null ? query.QueryString : null));
        }

        public void Dispose()
        {
        }
    }

    public class ManagementException : SystemException
    {
        public ManagementException()
        {
        }

        public ManagementException(string message)
            : base(message)
        {
        }

        public ManagementException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
