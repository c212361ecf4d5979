/*
 * Checks the IniFile wrapper against a real file in a fresh temporary folder. Each test writes
 * values through IniFile or as raw text, then reads them back, so both the write format and the
 * parser are covered. The tests pin down several rules. A default is returned for absent keys and
 * is written only when init is true. Empty values count as missing for numbers and bools but not
 * for strings. Colours round-trip by name or by hex. Section and key lookups ignore case.
 */
using System;
using System.IO;
using BRATEVEL.Common;
using Xunit;

namespace BRATEVEL.Tests
{
    public class IniFileTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own random folder and
        /// never sees another test's file.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string path;
        private readonly IniFile ini;

        public IniFileTests()
        {
            Directory.CreateDirectory(folder);
            path = Path.Combine(folder, "Test.ini");
            ini = new IniFile(path);
        }

        public void Dispose()
        {
            // Recursive delete removes the ini file together with the folder.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void WrittenValuesReadBack()
        {
            ini.WriteString("Main", "Name", "Value");
            ini.WriteBool("Main", "Flag", true);
            ini.WriteInt("Main", "Int", -42);
            // -2 is stored as hex text and must read back as -2, which shows the hex form keeps
            // the sign bit.
            ini.WriteIntHex("Main", "Hex", -2);
            // 2^40 is out of int range, so this checks that the long path does not truncate the
            // value.
            ini.WriteLong("Main", "Long", -(1L << 40));
            ini.WriteDouble("Main", "Double", 2.5);

            Assert.Equal("Value", ini.ReadString("Main", "Name", "", false));
            Assert.Equal("Value", ini.ReadStringAnsi("Main", "Name", "", false));
            Assert.Equal("Value", ini.ReadStringUnicode("Main", "Name", "", false));
            Assert.True(ini.ReadBool("Main", "Flag", false, false));
            Assert.Equal(-42, ini.ReadInt("Main", "Int", 0, false));
            Assert.Equal(-2, ini.ReadIntHex("Main", "Hex", 0, false));
            // The plain decimal "-42" read through ReadIntHex still gives -42, so the hex reader
            // also accepts decimal text.
            Assert.Equal(-42, ini.ReadIntHex("Main", "Int", 0, false));
            Assert.Equal(-(1L << 40), ini.ReadLong("Main", "Long", 0, false));
            Assert.Equal(2.5, ini.ReadDouble("Main", "Double", 0, false));
        }

        [Fact]
        public void AbsentKeyGivesDefaultAndIsWrittenOnlyWithInit()
        {
            Assert.Equal("a", ini.ReadString("Main", "Key", "a", false));
            // With init false the default is only returned and nothing is written, so the key
            // stays absent.
            Assert.False(ini.KeyExists("Main", "Key"));
            Assert.Equal(5, ini.ReadInt("Main", "Key", 5, true));
            Assert.Equal("5", ini.ReadString("Main", "Key", "a", false));
        }

        [Fact]
        public void EmptyValueGivesEmptyStringButDefaultForNumbersAndBools()
        {
            // An existing but empty value is different from an absent key, because a default does
            // not replace it for strings.
            File.WriteAllText(path, "[Main]\nEmpty=\n");
            Assert.Equal("", ini.ReadString("Main", "Empty", "x", true));
            Assert.Equal("", ini.ReadStringUnicode("Main", "Empty", "x", true));
            Assert.Equal(3, ini.ReadInt("Main", "Empty", 3, true));
            Assert.True(ini.ReadBool("Main", "Empty", true, true));
            // Init true did not overwrite the empty value in the earlier reads: it is still empty.
            Assert.Equal("", ini.ReadString("Main", "Empty", "x", false));
        }

        [Fact]
        public void TextIsParsedAsBoolHexAndUnicode()
        {
            // The spaces around "Yes" check trimming, and 0xFFFFFFFF checks that a full 32-bit hex
            // value wraps to -1 rather than failing.
            File.WriteAllText(path, "[Main]\nYes = Yes \nOff=off\nOne=1\nHex=0x1F\nBasic=&H10\nMinus=0xFFFFFFFF\nWord=Straße\n");
            Assert.True(ini.ReadBool("Main", "Yes", false, false));
            Assert.False(ini.ReadBool("Main", "Off", true, false));
            Assert.True(ini.ReadBool("Main", "One", false, false));
            Assert.Equal(31, ini.ReadInt("Main", "Hex", 0, false));
            Assert.Equal(16, ini.ReadIntHex("Main", "Basic", 0, false));
            Assert.Equal(-1, ini.ReadInt("Main", "Minus", 0, false));
            Assert.Equal("Straße", ini.ReadStringUnicode("Main", "Word", "", false));
        }

        [Fact]
        public void ColoursAreWrittenByNameOrHexAndReadInEveryForm()
        {
            string[] names;
            int[] values;
            ini.SetDefaultColourNames(out names, out values);

            // Light red is in the name table, so it is stored as its name, while 0x123456 is not
            // and is stored as six hex digits.
            ini.WriteColour("Colours", "Listed", IniFile.iniLightRed, ref names, ref values);
            ini.WriteColour("Colours", "Other", 0x123456, ref names, ref values);
            Assert.Equal("Light Red", ini.ReadString("Colours", "Listed", "", false));
            Assert.Equal("0x123456", ini.ReadString("Colours", "Other", "", false));

            // These lines land under [Colours] because it is the last section in the file; they
            // cover a name without spaces or capitals, decimal 255, VB-style &HFF00 and an unknown
            // name that falls back to the default.
            File.AppendAllText(path, "Spaceless=lightblue\nDecimal=255\nHex=&HFF00\nUnknown=Sky\n");
            Assert.Equal(IniFile.iniLightRed, ini.ReadColour("Colours", "Listed", 0, false, ref names, ref values));
            Assert.Equal(0x123456, ini.ReadColour("Colours", "Other", 0, false, ref names, ref values));
            Assert.Equal(IniFile.iniLightBlue, ini.ReadColour("Colours", "Spaceless", 0, false, ref names, ref values));
            Assert.Equal(IniFile.vbRed, ini.ReadColour("Colours", "Decimal", 0, false, ref names, ref values));
            Assert.Equal(IniFile.vbGreen, ini.ReadColour("Colours", "Hex", 0, false, ref names, ref values));
            Assert.Equal(IniFile.iniBrown, ini.ReadColour("Colours", "Unknown", IniFile.iniBrown, false, ref names, ref values));
        }

        [Fact]
        public void SectionsAndKeysAreListedFoundAndRemoved()
        {
            // Before anything is written there is no file, and ReadSections gives null rather than
            // an empty array.
            Assert.Null(ini.ReadSections());
            ini.WriteString("First", "A", "1");
            ini.WriteString("First", "B", "2");
            ini.WriteString("Second", "C", "3");

            Assert.Equal(new[] { "First", "Second" }, ini.ReadSections());
            for (int n = 0; n < 40; n++)
                ini.WriteString("Section" + n, "Key", "1");
            // 2 named sections plus 40 numbered ones make 42, a longer list than the two-section
            // case.
            Assert.Equal(42, ini.ReadSections().Length);
            Assert.Equal(new[] { "A", "B" }, ini.ReadKeys("First"));
            // An absent section gives an empty key list, not null.
            Assert.Empty(ini.ReadKeys("Absent"));
            // The lowercase and uppercase names show that section and key lookups ignore case.
            Assert.True(ini.SectionExists("second"));
            Assert.True(ini.KeyExists("FIRST", "b"));

            ini.RemoveKey("First", "A");
            ini.RemoveSection("Second");
            ini.Flush();
            Assert.Equal(new[] { "B" }, ini.ReadKeys("First"));
            Assert.False(ini.SectionExists("Second"));
        }
    }
}
