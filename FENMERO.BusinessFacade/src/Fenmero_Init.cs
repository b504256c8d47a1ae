/*
 * Passes database initialization straight through to the business rule layer.
 */
using FENMERO.Info; using FENMERO.BusinessRule;

namespace FENMERO.BusinessFacade
{
    /// <summary>
    /// Fenmero_Init 概要说明。
    /// </summary>
    public class Fenmero_Init
    {        
        public void Do()
        {
			Fenmero_InitRule r = new Fenmero_InitRule();
            // Any failure propagates uncaught to the caller.
            r.InitDB();
        }
    }
}
