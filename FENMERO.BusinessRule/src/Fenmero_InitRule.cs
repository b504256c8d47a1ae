/*
 * Creates a database access object through DataAccessFactory, then discards it.
 */
using FENMERO.DataAccess;


namespace FENMERO.BusinessRule
{
	public class Fenmero_InitRule
	{
		public void InitDB()
		{
			DataAccessFactory.CreateDB();
		}

	}
}
