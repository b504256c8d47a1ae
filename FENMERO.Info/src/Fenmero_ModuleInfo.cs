/*
 * Holds one row of the Fenmero_Module table as a serializable object with four get/set properties,
 * and a separate class keeps the table name and column names as string constants. Neither class
 * reads or writes data itself; each column constant's value equals the name of the matching
 * property.
 */
using System;

namespace FENMERO.Info
{
    /// <summary>
    /// 表Fenmero_Module的信息类
    /// </summary>
    [Serializable]
    public class Fenmero_ModuleInfo
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public Fenmero_ModuleInfo()
        {

        }

        /// <summary>
        /// 带主键参数构造函数
        /// </summary>
        public Fenmero_ModuleInfo(String _Flag, Boolean _IsShowInMenu, String _ModuleID, String _ModuleName)
        {
            // Copies every argument into its field without checks, so null strings are stored as
            // given; the parameterless constructor instead leaves the strings null and
            // IsShowInMenu false.
            m_Flag = _Flag;
            m_IsShowInMenu = _IsShowInMenu;
            m_ModuleID = _ModuleID;
            m_ModuleName = _ModuleName;
        }
        #region 属性
        /// <summary>
        /// Each property simply returns or replaces its private field, with no validation or change
        /// notification.
        /// </summary>
        private String m_Flag;
        public String Flag
        {
            get
            {
                return m_Flag;
            }
            set
            {
                m_Flag = value;
            }
        }
        private Boolean m_IsShowInMenu;
        public Boolean IsShowInMenu
        {
            get
            {
                return m_IsShowInMenu;
            }
            set
            {
                m_IsShowInMenu = value;
            }
        }
        private String m_ModuleID;
        public String ModuleID
        {
            get
            {
                return m_ModuleID;
            }
            set
            {
                m_ModuleID = value;
            }
        }
        private String m_ModuleName;
        public String ModuleName
        {
            get
            {
                return m_ModuleName;
            }
            set
            {
                m_ModuleName = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// 表Fenmero_Module的字段,属性集
    /// </summary>
    public class Fenmero_ModuleCols
    {
        /// <summary>
        /// 表名
        /// </summary>
        public const string TableName = "Fenmero_Module";
        /// <summary>
        /// Each value matches a property name of Fenmero_ModuleInfo, so a renamed property and its
        /// constant must change together to stay matched.
        /// </summary>
        public const string FFlag = "Flag";
        public const string FIsShowInMenu = "IsShowInMenu";
        public const string FModuleID = "ModuleID";
        public const string FModuleName = "ModuleName";
    }

}
