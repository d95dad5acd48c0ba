/*
 * Fills MainWindow.ClsGeneral's shared DataSet and its tables from the Mapping resource XML once
 * per test run. It also turns off parallel test runs, because tests change that static state.
 */
using System.IO;
using Unicode_Converter.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Unicode_Converter.Tests
{
    /// <summary>
    /// Loads Properties.Resources.Mapping into MainWindow.ClsGeneral once, as LoadMapping does.
    /// </summary>
    public static class Mapping
    {
        /// <summary>
        /// Runs once, the first time Mapping is used; a table missing from the XML leaves its field
        /// null.
        /// </summary>
        static Mapping()
        {
            using var stream = new StringReader(Resources.Mapping);
            MainWindow.ClsGeneral.mapDs.ReadXml(stream);
            MainWindow.ClsGeneral.groupDt = MainWindow.ClsGeneral.mapDs.Tables["GroupDt"];
            MainWindow.ClsGeneral.regexDt = MainWindow.ClsGeneral.mapDs.Tables["RegexDt"];
            MainWindow.ClsGeneral.charDt = MainWindow.ClsGeneral.mapDs.Tables["CharDt"];
            MainWindow.ClsGeneral.UnicodeMeta = MainWindow.ClsGeneral.mapDs.Tables["UnicodeMeta"];
        }

        /// <summary>
        /// Calling this is enough to make the static constructor run first.
        /// </summary>
        public static void Load()
        {
        }
    }
}
