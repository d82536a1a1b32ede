/*
 * Runs the interactive converter end to end and checks the SQL it writes. Each test writes a
 * pipe-separated cfg file into a fresh temporary working directory, then feeds a mode and the
 * output name "dump" through the console. It compares dump.sql with expected INSERT statements or,
 * for bad input, checks the screen text. Run redirects the console and Insert builds the expected
 * lines, so each expectation shows exactly which values reach the script.
 */
using System;
using System.IO;
using Xunit;

namespace Flatfile2SQLSP.Tests
{
    // One class, so the tests never run in parallel: each changes the process's working directory
    // and console.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this holds the directory from
        /// before the switch.
        /// </summary>
        private readonly string home = Directory.GetCurrentDirectory();
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own random directory
        /// and no cfg or dump.sql carries over.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public ProgramTests()
        {
            Directory.CreateDirectory(dir);
            // Program reads its cfg and writes dump.sql by relative name, so both land in the
            // temporary directory.
            Directory.SetCurrentDirectory(dir);
        }

        public void Dispose()
        {
            // Switching back first means the directory being deleted is no longer the working
            // directory.
            Directory.SetCurrentDirectory(home);
            Directory.Delete(dir, true);
        }

        // Types the mode, the output name "dump" and Enter at the end; returns the screen.
        private static string Run(string mode)
        {
            var screen = new StringWriter();
            Console.SetIn(new StringReader(mode + "\ndump\n\n"));
            Console.SetOut(screen);
            // With no arguments, Program takes everything from the redirected console input.
            Program.Main(new string[0]);
            return screen.ToString();
        }

        // The expected statement: each pipe-separated value quoted, in order.
        private static string Insert(string table, string columns, string values)
        {
            // Split keeps empty pieces, so "41|1||" becomes '41','1','','' and padded records show
            // as empty quoted values.
            return "INSERT INTO `" + table + "` (" + columns + ") VALUES ('"
                + string.Join("','", values.Split('|')) + "');\n";
        }

        [Fact]
        public void HousesConvertsEachRecordUpToTheBlankLineAndFillsMissingFields()
        {
            File.WriteAllText("apartments.cfg",
                "1|2|5|O'Neil Villa|Sam\\Carter|100.5|200.5|10.0|0|300.5|400.5|20.0|0|1|0|0|50000|100|0|0|0|0|0|0|0|0|1|12|1|0|90.0|180.0\n"
                + "0|1|6|Shack|Nobody|1|2|3|4|5|6|7|8|0|1|250|1000|0|1|2|3|4|5|6|7|8|0|13|0|1|45.0|270.0\n"
                + "1|1|8|Tent\n"
                + "\n"
                + "1|1|7|Lost|Nobody|1|2|3|4|5|6|7|8|0|1|250|1000|0|1|2|3|4|5|6|7|8|0|14|0|1|45.0|270.0\n");
            // Conversion stops at the blank line, so the "Lost" record after it must not appear.
            Run("houses");
            const string columns = "`Owned`,`Level`,`HInteriorWorld`,`Description`,`Owner`,"
                + "`ExteriorX`,`ExteriorY`,`ExteriorZ`,`ExteriorR`,`InteriorX`,`InteriorY`,`InteriorZ`,`InteriorR`,"
                + "`Lock`,`Rentable`,`RentFee`,`Value`,`SafeMoney`,`Pot`,`Crack`,`Materials`,"
                + "`Weapons0`,`Weapons1`,`Weapons2`,`Weapons3`,`Weapons4`,`GLUpgrade`,`PickupID`,"
                + "`CustomInterior`,`CustomExterior`,`ExteriorA`,`InteriorA`";
            // The apostrophe is dropped ("ONeil") and the single backslash is doubled. "Tent" has
            // 4 fields, and 28 extra pipes pad it to the 32 columns.
            Assert.Equal(
                Insert("houses", columns, "1|2|5|ONeil Villa|Sam\\\\Carter|100.5|200.5|10.0|0|300.5|400.5|20.0|0|1|0|0|50000|100|0|0|0|0|0|0|0|0|1|12|1|0|90.0|180.0")
                + Insert("houses", columns, "0|1|6|Shack|Nobody|1|2|3|4|5|6|7|8|0|1|250|1000|0|1|2|3|4|5|6|7|8|0|13|0|1|45.0|270.0")
                + Insert("houses", columns, "1|1|8|Tent" + new string('|', 28)),
                File.ReadAllText("dump.sql"));
        }

        [Fact]
        public void DoorsConvertsEachRecordAndFillsMissingFields()
        {
            const string first = "Bank|1|0|0|2|3|1455.1|-1020.5|23.8|180.0|2305.2|-16.1|26.7|270.0|0|0|0|1|0|0|0|1|1318|none|0";
            const string second = "Gym|0|0|0|4|5|2229.9|-1721.4|13.5|90.0|772.1|-3.8|1000.7|0.0|1|1|2|0|3|4|1|0|1239|secret|1";
            File.WriteAllText("dynamicdoors.cfg", first + "\n" + second + "\nShed|0\n");
            Run("doors");
            const string columns = "`Description`,`CustomInterior`,`ExteriorVW`,`ExteriorInt`,`InteriorVW`,`InteriorInt`,"
                + "`ExteriorX`,`ExteriorY`,`ExteriorZ`,`ExteriorA`,`InteriorX`,`InteriorY`,`InteriorZ`,`InteriorA`,"
                + "`CustomExterior`,`VIP`,`Family`,`Faction`,`Admin`,`Wanted`,`VehicleAble`,`Color`,`PickupModel`,`Pass`,`Locked`";
            // "Shed|0" has 2 fields, and 23 pipes pad it to the 25 door columns.
            Assert.Equal(Insert("ddoors", columns, first) + Insert("ddoors", columns, second)
                + Insert("ddoors", columns, "Shed|0" + new string('|', 23)),
                File.ReadAllText("dump.sql"));
        }

        [Fact]
        public void IconsRerunAppendsToTheScriptAndFillsMissingFields()
        {
            const string icon = "31|0|0|0|1500.5|-1650.25|13.5";
            File.WriteAllText("dynamicmapicons.cfg", icon + "\n41|1\n");
            Run("icons");
            // The second run adds to the existing dump.sql instead of replacing it, so every
            // statement appears twice.
            Run("icons");
            const string columns = "`MarkerType`,`Color`,`VW`,`Int`,`PosX`,`PosY`,`PosZ`";
            // "41|1" is padded with 5 pipes to reach the 7 icon columns.
            string statement = Insert("dmapicons", columns, icon) + Insert("dmapicons", columns, "41|1|||||");
            Assert.Equal(statement + statement, File.ReadAllText("dump.sql"));
        }

        [Fact]
        public void MissingCfgEndsWithAMessageAndNoScript()
        {
            Assert.Contains("dynamicdoors.cfg doesn't exist for doors", Run("doors"));
            Assert.False(File.Exists("dump.sql"));
        }

        [Fact]
        public void UnknownModeIsCaseSensitiveAndWritesNothing()
        {
            File.WriteAllText("apartments.cfg", "1|2|5|Villa|Sam|1|2|3|4|5|6|7|8|0|1|250|1000|0|1|2|3|4|5|6|7|8|0|13|0|1|45.0|270.0\n");
            // "Houses" differs from "houses" only in case, yet no script is written and the normal
            // end message still appears.
            Assert.Contains("Program has terminated normally.", Run("Houses"));
            Assert.False(File.Exists("dump.sql"));
        }
    }
}
