// Stand-in for the accounting system's SDK (Sage.ObjectStore, Sage.Common.Data and the sign-in
// client Sage.MMS.SAA.Client), which can't be had here.
using System.Collections.Generic;
using System.Reflection;

namespace Sage.Common.Data
{
    public enum FilterOperator
    {
        EqualTo,
    }
}

namespace Sage.ObjectStore
{
    using Sage.Common.Data;

    public class Filter
    {
        public Filter(string column, object value)
            : this(column, FilterOperator.EqualTo, value)
        {
        }

        public Filter(string column, FilterOperator filterOperator, object value)
        {
            Column = column;
            Value = value;
        }

        public string Column { get; }

        public object Value { get; }
    }

    public class Query
    {
        public List<Filter> Filters { get; } = new List<Filter>();
    }

    /// <summary>The stand-in stores nothing, so there is nothing to commit or roll back.</summary>
    public class PersistentObjectTransaction : System.IDisposable
    {
        public void Commit()
        {
        }

        public void Dispose()
        {
        }
    }

    public class ClientPortal
    {
        public static ClientPortal Portal { get; } = new ClientPortal();

        /// <summary>Calls the target's parameterless method of that name; false where it has none.</summary>
        public bool CheckAndCallMethod(object target, string methodName)
        {
            MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
            if (method == null)
            {
                return false;
            }
            method.Invoke(target, null);
            return true;
        }
    }
}

namespace Sage.MMS.SAA.Client
{
    public class LogonFlags
    {
        public bool UnattendedMode { get; set; }
    }

    /// <summary>Sign-in stand-in: there is no sign-in service here, so logging on does nothing.</summary>
    public static class SAAClientAPI
    {
        public static void Logon(LogonFlags flags)
        {
        }
    }
}
