// Stand-in for Windows' WMI: a class whose instances are kept in memory, per namespace and class.
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementClass
    {
        // The namespace of a class path that names none.
        private const string DefaultNamespace = @"root\cimv2";

        private static readonly Dictionary<string, List<ManagementObject>> s_Instances = new Dictionary<string, List<ManagementObject>>(StringComparer.OrdinalIgnoreCase);

        private readonly string m_Path;

        // path: namespace:Class, or Class alone for root\cimv2
        public ManagementClass(string path)
        {
            m_Path = path.Contains(":") ? path : DefaultNamespace + ":" + path;
        }

        public ManagementObject CreateInstance()
        {
            return new ManagementObject(m_Path);
        }

        public ManagementObjectCollection GetInstances()
        {
            List<ManagementObject> instances = Instances(m_Path);
            lock (instances)
            {
                return new ManagementObjectCollection(instances);
            }
        }

        // The kept instances of the class at path namespace:Class.
        internal static List<ManagementObject> Instances(string path)
        {
            lock (s_Instances)
            {
                List<ManagementObject> instances;
                if (!s_Instances.TryGetValue(path, out instances))
                {
                    instances = new List<ManagementObject>();
                    s_Instances.Add(path, instances);
                }
                return instances;
            }
        }
    }
}
