/*
 * Turns a Fenmero_ModuleInfo, an id or a Hashtable into SqlParameter arrays and runs the matching
 * usp_Fenmero_Module stored procedure through the DBAccess the caller passes in. Insert, Update
 * and Delete return the int from ExecuteNonQuery, and the select methods return the DataSet from
 * ExecuteDataSet. The class keeps no state and opens nothing itself, so the caller decides whether
 * several calls share one DBAccess. Every parameter built here is an input declared as
 * DbType.String.
 */
using System;
using System.Data;
using System.Collections;
using FENMERO.DataAccess;
using FENMERO.Info;
using System.Data.SqlClient;

namespace FENMERO.BusinessRule
{
    public class Fenmero_Module
    {
        /// <summary>
        /// 构造函数。初始化 Fenmero_Module 类的新实例
        /// </summary>
        public Fenmero_Module()
        {
        }
        #region 成员方法
        /// <summary>
        /// The info argument must not be null, because all four of its properties are read before
        /// the procedure runs.
        /// </summary>
        public int Insert(DBAccess dbA, Fenmero_ModuleInfo _Fenmero_ModuleInfo)
        {
            // Parameters are matched to usp_Fenmero_Module_Insert by name; the array order here is
            // alphabetical.
            IDataParameter[] parameters =  new SqlParameter[4];

            parameters[0] = new SqlParameter();
            parameters[0].ParameterName = "@Flag";
            parameters[0].Direction = ParameterDirection.Input;
            parameters[0].DbType = DbType.String;
            // A null property is not turned into DBNull.Value here, so ADO.NET treats it as a
            // parameter that was never supplied.
            parameters[0].Value = _Fenmero_ModuleInfo.Flag;

            parameters[1] = new SqlParameter();
            parameters[1].ParameterName = "@IsShowInMenu";
            parameters[1].Direction = ParameterDirection.Input;
            parameters[1].DbType = DbType.String;
            parameters[1].Value = _Fenmero_ModuleInfo.IsShowInMenu;

            parameters[2] = new SqlParameter();
            parameters[2].ParameterName = "@ModuleID";
            parameters[2].Direction = ParameterDirection.Input;
            parameters[2].DbType = DbType.String;
            parameters[2].Value = _Fenmero_ModuleInfo.ModuleID;

            parameters[3] = new SqlParameter();
            parameters[3].ParameterName = "@ModuleName";
            parameters[3].Direction = ParameterDirection.Input;
            parameters[3].DbType = DbType.String;
            parameters[3].Value = _Fenmero_ModuleInfo.ModuleName;


            return dbA.ExecuteNonQuery("usp_Fenmero_Module_Insert", parameters);
        }

        /// <summary>
        /// Builds the same four parameters as Insert and differs only in the procedure it calls.
        /// Which of these fields picks the row is up to usp_Fenmero_Module_Update.
        /// </summary>
        public int Update(DBAccess dbA, Fenmero_ModuleInfo _Fenmero_ModuleInfo)
        {
            IDataParameter[] parameters =  new SqlParameter[4];

            parameters[0] = new SqlParameter();
            parameters[0].ParameterName = "@Flag";
            parameters[0].Direction = ParameterDirection.Input;
            parameters[0].DbType = DbType.String;
            parameters[0].Value = _Fenmero_ModuleInfo.Flag;

            parameters[1] = new SqlParameter();
            parameters[1].ParameterName = "@IsShowInMenu";
            parameters[1].Direction = ParameterDirection.Input;
            parameters[1].DbType = DbType.String;
            parameters[1].Value = _Fenmero_ModuleInfo.IsShowInMenu;

            parameters[2] = new SqlParameter();
            parameters[2].ParameterName = "@ModuleID";
            parameters[2].Direction = ParameterDirection.Input;
            parameters[2].DbType = DbType.String;
            parameters[2].Value = _Fenmero_ModuleInfo.ModuleID;

            parameters[3] = new SqlParameter();
            parameters[3].ParameterName = "@ModuleName";
            parameters[3].Direction = ParameterDirection.Input;
            parameters[3].DbType = DbType.String;
            parameters[3].Value = _Fenmero_ModuleInfo.ModuleName;


            return dbA.ExecuteNonQuery("usp_Fenmero_Module_Update", parameters);
        }

        /// <summary>
        /// Only ModuleID is read from info, so the other fields can be left unset when deleting.
        /// </summary>
        public int Delete(DBAccess dbA, Fenmero_ModuleInfo _Fenmero_ModuleInfo)
        {
            IDataParameter[] parameters =  new SqlParameter[1];

            parameters[0] = new SqlParameter();
            parameters[0].ParameterName = "@ModuleID";
            parameters[0].Direction = ParameterDirection.Input;
            parameters[0].DbType = DbType.String;
            parameters[0].Value = _Fenmero_ModuleInfo.ModuleID;


            return dbA.ExecuteNonQuery("usp_Fenmero_Module_Delete", parameters);
        }

        public DataSet SelectByID(DBAccess dbA, string id)
        {
            IDataParameter[] parameters =  new SqlParameter[1];

            parameters[0] = new SqlParameter();
            parameters[0].ParameterName = "@ModuleID";
            parameters[0].Direction = ParameterDirection.Input;
            parameters[0].DbType = DbType.String;
            // The id string is passed through as given, with no trimming or check for empty.
            parameters[0].Value = id;


            return dbA.ExecuteDataSet("usp_Fenmero_Module_SelectOne", parameters);
        }

        public DataSet SelectAll(DBAccess dbA)
        {

            // Uses the ExecuteDataSet overload that takes no parameter array, since the procedure
            // takes no arguments.
            return dbA.ExecuteDataSet("usp_Fenmero_Module_SelectAll");
        }

        /// <summary>
        /// Every Hashtable key becomes a parameter named "@" plus the key, so keys must match
        /// usp_Fenmero_Module_Select parameter names, without the "@". Parameter order follows
        /// Hashtable enumeration, which is not insertion order; the names carry the binding.
        /// </summary>
        public DataSet Select(DBAccess dbA, Hashtable paramTable)
        {
            // The array is sized to the entry count. An empty Hashtable gives a zero-length array,
            // so the procedure runs with no arguments. A null Hashtable throws here, before any
            // query runs.
            IDataParameter[] parameters =  new SqlParameter[paramTable.Count];
            int i = 0;
            foreach (DictionaryEntry item in paramTable)
            {
                parameters[i] = new SqlParameter();
                // Each key is converted with ToString, so a key of "ModuleName" becomes
                // @ModuleName. Two keys with the same string form would make duplicate parameter
                // names.
                parameters[i].ParameterName = "@" + item.Key.ToString();
                parameters[i].Direction = ParameterDirection.Input; 
                parameters[i].DbType = DbType.String;
                // Values are stored as objects without conversion, even though the parameter is
                // declared as a String.
                parameters[i].Value = item.Value;
                i++;
            }

            return dbA.ExecuteDataSet("usp_Fenmero_Module_Select", parameters);
        }
        #endregion
    }
}
