using System;
using System.Configuration;

namespace FENMERO.DataAccess
{
    /// <summary>
    /// Builds the DBAccess that the calling program's settings name.
    /// </summary>
    public class DataAccessFactory
    {
        /// <summary>
        /// Reads appSettings "DBType" (the DBAccess class of this namespace, such as SqlServer) and
        /// "DBKey" (the name of its connection string) and builds that class with both.
        /// </summary>
        public static DBAccess CreateDB()
        {
            string dbType = ConfigurationManager.AppSettings["DBType"];
            string dbKey = ConfigurationManager.AppSettings["DBKey"];
            Type type = typeof(DBAccess).Assembly.GetType(typeof(DBAccess).Namespace + "." + dbType, true);
            return (DBAccess)Activator.CreateInstance(type, dbKey, dbType);
        }
    }
}
