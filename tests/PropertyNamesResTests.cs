/*
 * Checks by reflection that each static non-public string property of PropertyNamesRes returns the
 * part of its name after the last underscore. It runs once under the current culture, then with
 * Culture set to fr-FR, and resets Culture to null afterwards.
 */
using System.Globalization;
using System.Linq;
using System.Reflection;
using DevExpress.XtraPivotGrid;
using Xunit;

namespace FENMERO.Tests
{
    /// <summary>
    /// Every getter of PropertyNamesRes gives the text of its key.
    /// </summary>
    public class PropertyNamesResTests
    {
        static void AssertEveryGetterGivesItsText()
        {
            PropertyInfo[] getters = typeof(PropertyNamesRes).GetProperties(BindingFlags.Static | BindingFlags.NonPublic)
                .Where(p => p.PropertyType == typeof(string)).ToArray();
            // The fixed count of 199 makes the test fail when a getter is added or removed.
            Assert.Equal(199, getters.Length);
            foreach (PropertyInfo getter in getters)
                Assert.Equal(getter.Name.Substring(getter.Name.LastIndexOf('_') + 1), getter.GetValue(null));
        }

        [Fact]
        public void EveryGetterGivesItsTextAlsoForACultureWithoutSatellite()
        {
            AssertEveryGetterGivesItsText();
            PropertyNamesRes.Culture = new CultureInfo("fr-FR");
            try
            {
                AssertEveryGetterGivesItsText();
            }
            finally
            {
                PropertyNamesRes.Culture = null;
            }
        }
    }
}
