// Stand-in for Windows' WMI: a WQL query over the instances kept in memory.
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ConnectionOptions
    {
    }

    public class ManagementScope
    {
        internal readonly string m_Path;

        public ManagementScope(string path, ConnectionOptions options)
        {
            // Options are ignored in this stub, unlike System.Management, which connects with
            // them.
            m_Path = path;
        }
    }

    public class ObjectQuery
    {
        internal readonly string m_QueryString;

        public ObjectQuery(string query)
        {
            m_QueryString = query;
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly ManagementScope m_Scope;
        private readonly ObjectQuery m_Query;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            m_Scope = scope;
            m_Query = query;
        }

        // All instances of the class named after the query's FROM, in the scope's namespace.
        public ManagementObjectCollection Get()
        {
            // WHERE and SELECT are ignored in this stub; System.Management applies them.
            Match from = Regex.Match(m_Query.m_QueryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase);
            return new ManagementClass(m_Scope.m_Path + ":" + from.Groups[1].Value).GetInstances();
        }
    }
}
