using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Shared;
using Xunit;

namespace Fokonyv.Tests
{
    /// <summary>
    /// Az adatbeviteli ablakok szabályai: a kódmezők ellenőrzése (CodeValidator.ccw) és a mentés útja (FormController).
    /// </summary>
    public class FormTests
    {
        static List<QueryParameter> CompanyCode()
        {
            return new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371555574), Value = string.Empty } };
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void CodeIsCheckedForLengthPaddingAndExistence(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            TestDatabase.Insert(connection, StringTable.Get(-371555577), StringTable.Get(-371555574), "071", StringTable.Get(-371555588), "Ellenőrzött Kft.");
            var validator = new CodeValidator();
            var form = new FormController { TableName = "SZAMLATUKOR", Mode = EditMode.etpModify };
            string name;

            Assert.True(validator.Validate(form, "KOD", "071", 3, ValidationMode.mdcDefault, StringTable.Get(-371555577), CompanyCode(), StringTable.Get(-371555588), out name));
            Assert.Equal("Ellenőrzött Kft.", name);
            // Számkód: a bevezető nullák pótolódnak
            Assert.True(validator.Validate(form, "KOD", "71", 3, ValidationMode.LeadingZeros, StringTable.Get(-371555577), CompanyCode(), StringTable.Get(-371555588), out name));
            Assert.Equal("Ellenőrzött Kft.", name);
            // Kiegészítés nélkül a rövid kód nem létezik; a hosszú kód hibás; az ismeretlen kód hibás
            Assert.False(validator.Validate(form, "KOD", "71", 3, ValidationMode.mdcDefault, StringTable.Get(-371555577), CompanyCode()));
            Assert.False(validator.Validate(form, "KOD", "0071", 3, ValidationMode.LeadingZeros, StringTable.Get(-371555577), CompanyCode()));
            Assert.False(validator.Validate(form, "KOD", "072", 3, ValidationMode.mdcDefault, StringTable.Get(-371555577), CompanyCode(), StringTable.Get(-371555588), out name));
            Assert.Equal(string.Empty, name);
            // A menüjogok felhasználója: a nem számkód úgy marad, ahogy beírták; az egész számkód csak számjegy lehet
            var user = new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-371561946), Value = string.Empty } };
            Assert.True(validator.Validate(form, "KOD", "admin", 8, ValidationMode.LeadingZeros, StringTable.Get(-371476899), user));
            Assert.False(validator.Validate(form, "KOD", "admin", 8, ValidationMode.Integer, StringTable.Get(-371476899), user));
            // Üres kód csak a nem kötelező mezőben jó
            Assert.False(validator.Validate(form, "KOD", " ", 3, ValidationMode.mdcDefault, StringTable.Get(-371555577), CompanyCode()));
            Assert.True(validator.Validate(form, "KOD", string.Empty, 3, ValidationMode.Optional, StringTable.Get(-371555577), CompanyCode()));
        }

        [Theory]
        [MemberData(nameof(TestDatabase.Engines), MemberType = typeof(TestDatabase))]
        public void NewRecordKeyMustNotExistInItsOwnTable(string engine)
        {
            MyConnect connection = TestDatabase.Open(engine);
            TestDatabase.Insert(connection, StringTable.Get(-371555577), StringTable.Get(-371555574), "072", StringTable.Get(-371555588), "Meglévő Kft.");
            var validator = new CodeValidator();
            var insert = new FormController { TableName = StringTable.Get(-371555577), Mode = EditMode.etpAdd };
            var modify = new FormController { TableName = StringTable.Get(-371555577), Mode = EditMode.etpModify };

            Assert.False(validator.Validate(insert, "KOD", "072", 3, ValidationMode.mdcDefault, StringTable.Get(-371555577), CompanyCode()));
            Assert.True(validator.Validate(insert, "KOD", "073", 3, ValidationMode.mdcDefault, StringTable.Get(-371555577), CompanyCode()));
            Assert.True(validator.Validate(modify, "KOD", "072", 3, ValidationMode.mdcDefault, StringTable.Get(-371555577), CompanyCode()));
        }

        static ViewItem Field(string name, ActionHandler check)
        {
            // A mező beviteli doboz nélkül (a dobozok WPF nélkül nem jönnek létre)
            var item = (ViewItem)RuntimeHelpers.GetUninitializedObject(typeof(ViewItem));
            item.Name = name;
            item.Host = check;
            return item;
        }

        [Fact]
        public void FieldThatFailsItsCheckStopsTheSave()
        {
            bool saved = false, lastChecked = false;
            var form = new FormController { Mode = EditMode.etpModify, Save = () => saved = true };
            form.Fields.Add(Field("ELSO", () => true));
            form.Fields.Add(Field("MASODIK", form.ValidateRequired));
            form.Fields.Add(Field("HARMADIK", () => lastChecked = true));

            // A kötelező, üres második mezőnél megáll: a harmadikat nem ellenőrzi, nem ment
            Assert.False(form.Accept());
            Assert.False(saved);
            Assert.False(lastChecked);
            Assert.Equal(1, form.CurrentIndex);

            form.Fields[1].Host = () => true;
            Assert.True(form.Accept());
            Assert.True(saved);
            Assert.True(lastChecked);
        }
    }
}
