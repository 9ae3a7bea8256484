// Stand-in for WMI (System.Management's searcher), which Mono leaves unimplemented: it answers
// "SELECT <Property> FROM <Class>" with one instance whose value is the environment variable
// WMI_<Class>_<Property>, or null when that is unset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var objects = new List<ManagementObject>();
            // Only a query of the form SELECT one property FROM one class matches. Any other
            // query, such as SELECT * or one with WHERE, gives an empty collection here, where
            // real WMI would run it.
            Match match = Regex.Match(_query, @"^\s*SELECT\s+(\w+)\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                string property = match.Groups[1].Value;
                string value = Environment.GetEnvironmentVariable("WMI_" + match.Groups[2].Value + "_" + property);
                objects.Add(new ManagementObject(property, value));
            }
            return new ManagementObjectCollection(objects);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(string property, object value)
        {
            _properties[property] = value;
        }

        public object this[string propertyName]
        {
            get { return _properties[propertyName]; }
        }
    }
}
