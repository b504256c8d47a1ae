using System.Data;

using FENMERO.Info; using FENMERO.BusinessRule;

namespace FENMERO.BusinessFacade
{
    /// <summary>
    /// Fenmero_Module 概要说明。
    /// </summary>
    public class Fenmero_Module
    {
        /// <summary>
        /// Each call builds a new Fenmero_ModuleRule, so no rule state carries between calls; results
        /// and failures come straight from the rule layer.
        /// </summary>
        public DataSet SelectAll()
        {
            FENMERO.BusinessRule.Fenmero_ModuleRule r = new Fenmero_ModuleRule();
            return r.SelectAll();
        }

        /// <summary>
        /// Nothing is checked here; info goes to the rule layer unchanged.
        /// </summary>
        public void Insert(FENMERO.Info.Fenmero_ModuleInfo info)
        {
            FENMERO.BusinessRule.Fenmero_ModuleRule r = new Fenmero_ModuleRule();
            r.Insert(info);
        }

        public void Update(FENMERO.Info.Fenmero_ModuleInfo info)
        {
            FENMERO.BusinessRule.Fenmero_ModuleRule r = new Fenmero_ModuleRule();
            r.Update(info);
        }


    }
}
