// Stand-in for Windows' WMI: an instance of a class, kept in memory by Put().
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly string m_ClassPath;
        private readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ManagementObject(string classPath)
        {
            m_ClassPath = classPath;
        }

        // Reading a property the instance does not have throws, as WMI does.
        public object this[string propertyName]
        {
            get { return m_Properties[propertyName]; }
            // A missing property throws KeyNotFoundException in this stub, unlike
            // System.Management, which throws ManagementException.
            set { m_Properties[propertyName] = value; }
        }

        // Keeps the instance among its class's instances.
        public void Put()
        {
            List<ManagementObject> instances = ManagementClass.Instances(m_ClassPath);
            lock (instances)
            {
                if (!instances.Contains(this))
                {
                    instances.Add(this);
                }
            }
        }
    }
}
