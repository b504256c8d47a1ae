using System;
using System.Data;
using FENMERO.BusinessFacade;
using FENMERO.Info;

namespace FENMERO.Example
{
    /// <summary>
    /// Does what a front end does: starts up, adds two modules, changes one and lists them all.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            new Fenmero_Init().Do();
            Fenmero_Module modules = new Fenmero_Module();
            modules.Insert(new Fenmero_ModuleInfo("A", true, "M01", "Orders"));
            modules.Insert(new Fenmero_ModuleInfo("A", false, "M02", "Reports"));
            modules.Update(new Fenmero_ModuleInfo("B", true, "M02", "Monthly reports"));
            foreach (DataRow row in modules.SelectAll().Tables[0].Rows)
                Console.WriteLine("{0} | {1} | {2} | {3}", row["ModuleID"], row["ModuleName"], row["Flag"], row["IsShowInMenu"]);
        }
    }
}
