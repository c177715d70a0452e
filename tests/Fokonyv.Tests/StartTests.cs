using System;
using System.Collections.Generic;
using System.Linq;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// A program indulásának szabályai: a bejelentkezés felhasználója és jelszava, a kulcsfájl,
    /// a felhasználó menüpontjai (jogok, rejtett menük) és a menüparancsok.
    /// </summary>
    public class StartTests
    {
        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void LoginFindsTheSeededUserAndChecksThePassword(string engine)
        {
            // Ahogy a LoginWindow: a felhasználó a nevével, a jelszó a tárolt titkosított jelszóból
            QueryService service = TestDatabase.Service(engine);
            UserRecord user = service.LoadRecordDetails(null, StringTable.Get(-371474136));
            Assert.Equal("ADMIN", Formatter.nwz(user.alw()));
            // A felhasználó szerkesztője (UserEditWindow) a nagybetűs jelszó titkosítását menti: a belépés ezt fejti vissza
            Assert.Equal("TITOK", Formatter.nwz(Formatter.Encrypt("TITOK")));
            Assert.True(user.GetCheckRights());
            Assert.Equal(string.Empty, Formatter.nwz("nem titkosított"));
            Assert.Equal(string.Empty, service.LoadRecordDetails(null, "nincsilyen").alw());
        }

        [Fact]
        public void KeyFileSectionsAndValues()
        {
            string text = "[MASIK]\nKULCS=rossz\n[TANUSITVANY]\r\nKULCS = ugyfel.key\r\nFAJL=ugyfel.pem\n";
            string section = Formatter.bli(text, StringTable.Get(-371474180));
            Assert.Equal("ugyfel.key", Formatter.nxd(section, StringTable.Get(-371474196)));
            Assert.Equal("ugyfel.pem", Formatter.nxd(section, StringTable.Get(-371474212)));
            Assert.Equal(string.Empty, Formatter.nxd(Formatter.bli(text, "NINCS"), StringTable.Get(-371474196)));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void SeededAdminMayRunEveryMenuRowAndAUserWithoutRightsMayNot(string engine)
        {
            // Ahogy a MenuBuilder.RunMenuAction: a felhasználó jogai a menüponthoz (a 4. vagy 5. jel I: futhat); jog nélkül "00000"
            MyConnect connection = TestDatabase.Open(engine);
            QueryService service = TestDatabase.Service(engine);
            MyQuery rows = connection.AddQuery(StringTable.Get(-371513411), new List<QueryParameter>(), true);
            int count = 0;
            for (; rows.Status; rows.Skip(), count++)
            {
                string rights = service.FindFieldValue(connection, "admin", rows.FieldGet(StringTable.Get(-371561666)));
                Assert.True(rights[3] == 'I' || rights[4] == 'I', rows.FieldGet(StringTable.Get(-371561695)));
            }
            rows.FreeQuery();
            Assert.True(count > 0);
            string none = service.FindFieldValue(connection, "kovacs", "301");
            Assert.False(none[3] == 'I' || none[4] == 'I');
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void UserEditorListsEveryMenuOnceWithTheEditedUsersRights(string engine)
        {
            // Ahogy a UserEditWindow: a menük a szerkesztett felhasználó jogaival; az új felhasználónak minden menü, jog nélkül
            MyConnect connection = TestDatabase.Open(engine);
            Func<string, List<string>> rights = user =>
            {
                MyQuery query = connection.AddQuery(StringTable.Get(-371514336), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371562637), Value = user } }, true);
                var result = new List<string>();
                for (; query.Status; query.Skip())
                    result.Add(query.FieldGet(StringTable.Get(-371562706)));
                query.FreeQuery();
                return result;
            };
            MyQuery menus = connection.AddQuery("SELECT COUNT(*) AS DB FROM MENU", new List<QueryParameter>(), true);
            int count = (int)menus.FieldGetDouble("DB");
            menus.FreeQuery();
            Assert.Equal(Enumerable.Repeat(string.Empty, count), rights("kovacs"));
            Assert.Equal(Enumerable.Repeat("IIIII", count), rights("admin"));
        }

        [Fact]
        public void HiddenMenusComeFromTheCompanySetting()
        {
            ConnectionDescriptor descriptor = new ConnectionDescriptor(StringTable.Get(-371581407), "NEV=Minta Kft.;REJTETT_MENUK=12,14;");
            Assert.Equal("12,14", descriptor.vz(StringTable.Get(-371499438)));
            Assert.Equal(string.Empty, new ConnectionDescriptor(StringTable.Get(-371581407), string.Empty).vz(StringTable.Get(-371499438)));
        }

        [Fact]
        public void UnknownMenuActionHasNoProgram()
        {
            Assert.Null(ActionRegistry.nyi("NINCS_ILYEN"));
        }
    }
}
