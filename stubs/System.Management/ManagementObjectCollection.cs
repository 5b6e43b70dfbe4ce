// Stand-in for Windows' WMI: the instances that a class or a query returns.
using System.Collections;
using System.Collections.Generic;

namespace System.Management
{
    /// <summary>
    /// Lacks Count and Dispose, which System.Management's collection has.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> m_Objects;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects)
        {
            m_Objects = new List<ManagementObject>(objects);
        }

        public IEnumerator GetEnumerator()
        {
            return m_Objects.GetEnumerator();
        }
    }
}
