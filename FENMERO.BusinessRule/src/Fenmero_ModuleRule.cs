using System.Data;
using FENMERO.DataAccess;
using FENMERO.Info;


namespace FENMERO.BusinessRule
{
    /// <summary>
    /// Each call builds a fresh DBAccess from DataAccessFactory and a new Fenmero_Module, so no
    /// connection object is kept between calls.
    /// </summary>
    public class Fenmero_ModuleRule
    {

        public DataSet SelectAll()
        {
            DBAccess dbA = DataAccessFactory.CreateDB();
            return new Fenmero_Module().SelectAll(dbA);
        }

        public void Insert(Fenmero_ModuleInfo info)
        {
                DBAccess dbA = DataAccessFactory.CreateDB();
                new Fenmero_Module().Insert(dbA, info);
        }

        public void Update(Fenmero_ModuleInfo info)
        {
                DBAccess dbA = DataAccessFactory.CreateDB();
                new Fenmero_Module().Update(dbA, info);
        }
    }
}
