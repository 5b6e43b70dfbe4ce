using System;
using System.Linq;
using System.Management;

namespace Intel.Utilities.WMI
{
    /// <summary>
    /// This class let us retrieve a raw SMBios from a system using WMI
    /// The first person to call this versions already knows what the version of the property in the array and call appropriate functions for handling it properly.
    /// </summary>
    public class WmiRawSMBiosData
    {
        protected string m_WmiNamespace;
        protected string m_WqlQuery;
        protected string m_PropertyInOutput;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="wmiNamespace"></param>
        /// <param name="wqlQuery"></param>
        /// <param name="propertyInterested"></param>
        public WmiRawSMBiosData(string wmiNamespace, string wqlQuery, string propertyInterested)
        {
            m_WmiNamespace = wmiNamespace;
            m_WqlQuery = wqlQuery;
            m_PropertyInOutput = propertyInterested;
        }

        /// <summary>
        /// The main function, which executes the query and returns an array of byte
        /// </summary>
        /// <returns></returns>
        public byte[] GetRawSmbiosData()
        {
            // If several objects match, the property of the last one wins. With no match, or a
            // property that is not a byte array, null is returned.
            object retValFromWMI = null;

            ConnectionOptions connOpt = new ConnectionOptions();

            // Default connection options: the query runs as the current user against the given
            // namespace path.
            ManagementScope scope = new ManagementScope(m_WmiNamespace, connOpt);

            // Construct the object query
            ObjectQuery query = new ObjectQuery(m_WqlQuery);

            //Create a management search object
            ManagementObjectSearcher bdSearcher = new ManagementObjectSearcher(scope, query);

            ManagementObjectCollection mgmtObjectCollection = bdSearcher.Get();

            foreach (ManagementObject result in mgmtObjectCollection)
            {
                retValFromWMI = result[m_PropertyInOutput];
            }

            return retValFromWMI as byte[];

        }
    }

    public static class WmiQuery
    {
        /// <summary>
        /// Returns the property of the first instance converted to T. No instance, a null property
        /// that T cannot hold, a failed conversion or any WMI error all give default(T), so a
        /// caller cannot tell a failure from a real default value.
        /// </summary>
        public static T GetPropertyValue<T>(string managementClass, string propertyName) {
            T value = default(T);
            try
            {
                ManagementClass managementObject = new ManagementClass(managementClass);
                foreach (ManagementObject info in managementObject.GetInstances())
                {
                    value = (T)Convert.ChangeType(info[propertyName], typeof(T));
                    break;
                }
            }
            catch 
            {
                value = default(T);
            }
            
            return value;
        }

    }
}
