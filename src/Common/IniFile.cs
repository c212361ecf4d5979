using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Globalization;
using System.Windows.Forms;

namespace BRATEVEL.Common
{
    public class IniFile
    {
        /// <summary>
        /// No CharSet is given, so these bind to the ANSI entry points and strings are marshalled
        /// in the system code page.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        private static extern int WritePrivateProfileString(
            string pSection,
            string pKey,
            string pValue,
            string pFile);

        [DllImport("kernel32", SetLastError = true)]
        private static extern int GetPrivateProfileString(
            string pSection,
            string pKey,
            string pDefault,
            byte[] pReturn,
            int pBufferLen,
            string pFile);

        [DllImport("kernel32", SetLastError = true)]
        private static extern int GetPrivateProfileString(
            string pSection,
            string pKey,
            string pDefault,
            StringBuilder Value,
            int pBufferLen,
            string pFile);

        /// <summary>
        /// Wide-character entry point; the buffer length is counted in characters, so the
        /// StringBuilder capacity can be passed directly.
        /// </summary>
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, EntryPoint = "GetPrivateProfileStringW")]
        private static extern int GetPrivateProfileStringW(
            string pSection,
            string pKey,
            string pDefault,
            StringBuilder Value,
            int pBufferLen,
            string pFile);


        private readonly string iniFilePath;

        private const int maxReadLen = 65535;
        private const int darkenMask = 0x808080;
        private const int lightenMask = 0x808080;

        /// <summary>
        /// Colours are stored as 0x00BBGGRR with red in the low byte, so vbRed is 0x0000FF and
        /// vbBlue is 0xFF0000.
        /// </summary>
        public const int vbRed = 0x0000FF;
        public const int vbGreen = 0x00FF00;
        public const int vbBlue = 0xFF0000;
        public const int vbCyan = 0xFFFF00;
        public const int vbMagenta = 0xFF00FF;
        public const int vbYellow = 0x00FFFF;
        public const int vbBlack = 0x000000;
        public const int vbWhite = 0xFFFFFF;

        public const int iniLightRed = 0x8080FF;
        public const int iniLightBlue = 0xFF8080;
        public const int iniLightGreen = 0x80FF80;
        public const int iniLightCyan = 0xFFFF80;
        public const int iniLightMagenta = 0xFF80FF;
        public const int iniLightYellow = 0x80FFFF;
        public const int iniDarkRed = 0x000080;
        public const int iniDarkBlue = 0x800000;
        public const int iniDarkGreen = 0x008000;
        public const int iniDarkCyan = 0x808000;
        public const int iniDarkMagenta = 0x800080;
        public const int iniDarkYellow = 0x008080;
        public const int iniGrey = 0x808080;
        public const int iniLightGrey = 0xC0C0C0;
        public const int iniDarkGrey = 0x404040;
        public const int iniGreenyRed = 0x0080FF;
        public const int iniGreenyBlue = 0xFF8000;
        public const int iniBlueyRed = 0x8000FF;
        public const int iniBlueyGreen = 0x80FF00;
        public const int iniReddyBlue = 0xFF0080;
        public const int iniReddyGreen = 0x00FF80;
        /// <summary>
        /// Same value as iniGreenyRed. NameFromColour returns the first listed name for a value,
        /// and only Orange is in the default list.
        /// </summary>
        public const int iniOrange = 0x0080FF;
        public const int iniPinkyPurple = 0xC080FF;
        public const int iniBrown = 0x004080;

        /// <summary>
        /// Read a User-Editable File for initialization.
        /// </summary>
        public IniFile(string IniFilePath)
        {
            iniFilePath = IniFilePath;
        }


        public void Flush()
        {
            // All-null arguments make Windows flush its cached copy of the file to disk.
            WritePrivateProfileString(null, null, null, iniFilePath);
        }

        public void RemoveSection(string Section)
        {
            // A null key deletes the whole section.
            WritePrivateProfileString(Section, null, null, iniFilePath);
        }

        public string[] ReadSections()
        {
            byte[] bytes = new byte[maxReadLen];
            int bytesReturned = GetPrivateProfileString(null, null, null, bytes, bytes.Length, iniFilePath);

            // Returns null, not an empty array, when the file is missing or has no sections.
            if (bytesReturned == 0)
                return null;
                
            // The API separates names with nulls, adds a final extra null, and counts all but that
            // last one. Dropping one more byte stops Split adding an empty trailing entry.
            // Example: "A\0B\0\0" returns 4, and bytes 0..2 give "A\0B", which splits to
            // {"A","B"}.
            return new ASCIIEncoding().GetString(bytes, 0,  bytesReturned - 1).Split((char)0);
        }

        public bool SectionExists(string Section)
        {
            string[] sections;
            byte[] bytes = new byte[maxReadLen];
            int bytesReturned = GetPrivateProfileString(null, null, null, bytes, bytes.Length, iniFilePath);

            if (bytesReturned == 0)
                return false;

            sections = Encoding.ASCII.GetString(bytes, 0, bytesReturned - 1).Split((char)0);
            for (int Ptr = 0; Ptr < sections.GetLength(0); Ptr++)
            {
                // Case-insensitive, matching how the profile API treats section and key names.
                if (String.Compare(sections[Ptr], Section, true) == 0)
                    return true;
            }
            return false;
        }

        public void RemoveKey(string Section, string Key)
        {
            // A null value deletes the key.
            WritePrivateProfileString(Section, Key, null, iniFilePath);
        }

        public string[] ReadKeys(string Section)
        {
            byte[] bytes = new byte[maxReadLen];
            int bytesReturned = GetPrivateProfileString(Section, null, null, bytes, bytes.Length, iniFilePath);
            if (bytesReturned != 0)
                return new ASCIIEncoding().GetString(bytes, 0, bytesReturned - 1).Split((char)0);
            // Returns an empty array, not null, when the section is absent or has no keys.
            return new string[0];
        }

        public bool KeyExists(string Section, string Key)
        {
            byte[] bytes = new byte[maxReadLen];
            int bytesReturned = GetPrivateProfileString(Section, null, null, bytes, bytes.Length, iniFilePath);
            if (bytesReturned == 0)
                return false;
            string[] Keys = new ASCIIEncoding().GetString(bytes, 0, bytesReturned - 1).Split((char)0);

            for (int Ptr = 0; Ptr < Keys.GetLength(0); Ptr++)
            {
                if (String.Compare(Keys[Ptr], Key, true) == 0)
                    return true;
            }
            return false;
        }

        public string ReadString(string Section, string Key, string Default, bool Init)
        {
            const int bufLen = 65535;

            //NOTE: in the Unicode version (using the ...W call), the buffer length is specified in characters, not in bytes. Thus if you were to allocate a 1024-byte buffer, you would pass 1024 as the buffer length parameter. 

            //https://docs.microsoft.com/en-us/windows/win32/api/winbase/nf-winbase-getprivateprofilestringa
            //https://docs.microsoft.com/en-us/windows/win32/api/winbase/nf-winbase-getprivateprofilestringw

            byte[] bytes = new byte[bufLen];
            ASCIIEncoding ascii = new ASCIIEncoding();

            // Passing "" as the API default makes it return 0 both for a missing key and for a key
            // with an empty value. KeyExists tells the two apart.
            int bytesReturned = GetPrivateProfileString(Section, Key, "", bytes, bytes.Length, iniFilePath);
            if (bytesReturned == 0)
            {
                // An existing key with no value returns "" and never Default. Only an absent key
                // returns Default, and writes it when Init is true.
                if (KeyExists(Section, Key))
                    return "";
                else
                {
                    if (Init)
                        WriteString(Section, Key, Default);
                    return Default;
                }
            }
            else
            {
                // Non-ASCII bytes decode as '?'; ReadStringUnicode keeps them.
                return ascii.GetString(bytes, 0, bytesReturned);

            }
        }

        /// <summary>
        /// Gets the value of a key under a section as a string, checking for
        /// keys not being defined; Allows for non-initialised keys, if Init
        /// is set to "False".  Keys without a value will return an empty string,
        /// whereas unregistered keys will return Default, whether Init is 
        /// set to "True" or not.
        /// 
        /// Ansi Version
        /// </summary>
        public string ReadStringAnsi(string Section, string Key, string Default, bool Init)
        {
            const int bufLen = 65535;
            StringBuilder bytes = new StringBuilder(bufLen);

            int bytesReturned = GetPrivateProfileString(Section, Key, "", bytes, bytes.Capacity, iniFilePath);
            if (bytesReturned == 0)
            {
                if (KeyExists(Section, Key))
                    return "";
                else
                {
                    if (Init)
                        WriteString(Section, Key, Default);
                    return Default;
                }
            }
            else
                return bytes.ToString();
        }
        /// <summary>
        /// Unicode Version
        /// </summary>
        public string ReadStringUnicode(string Section, string Key, string Default, bool Init)
        {
            const int bufLen = 65535;
            StringBuilder bytes = new StringBuilder(bufLen);

            int bytesReturned = GetPrivateProfileStringW(Section, Key, "", bytes, bytes.Capacity, iniFilePath);
            if (bytesReturned == 0)
            {
                if (KeyExists(Section, Key))
                    return "";
                else
                {
                    if (Init)
                        WriteString(Section, Key, Default);
                    return Default;
                }
            }
            else
                return bytes.ToString();
        }


        /// <summary>
        /// Writes a key and its value to the current section or create a new section 
        /// and adds the key to the new section; if Key and Value already exist, the 
        /// Value will be overwritten with the new data.
        /// </summary>
        public void WriteString(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, iniFilePath);
        }


        /// <summary>
        /// Gets the value of a Boolean key under a section as a Boolean; Allows for 
        /// non-initialised keys.
        /// </summary>
        public bool ReadBool(string Section, string Key, bool Default, bool Init)
        {
            string Tmp;
            if (Default == true)
                Tmp = "True";
            else
                Tmp = "False";
            // Matching ignores case. Any other text, including an empty value, returns Default
            // without rewriting the key.
            switch (ReadString(Section, Key, Tmp, Init).ToUpper())
            {

                case "TRUE":
                case "ON":
                case "YES":
                case "1":
                    return true;
                case "NO":
                case "OFF":
                case "FALSE":
                case "0":
                    return false;
                default:
                    return Default;
            }
        }

        /// <summary>
        /// Writes a Boolean key and its value to the current section or create a new 
        /// section and adds the key to the new section; if Key and Value already exist, 
        /// the Value will be overwritten with the new data.
        /// </summary>
        public void WriteBool(string Section, string Key, bool Value)
        {
            string Tmp;
            if (Value == true)
                Tmp = "True";
            else Tmp = "False";

            WritePrivateProfileString(Section, Key, Tmp, iniFilePath);
        }

        /// <summary>
        /// Gets the value of an Integer key under a section as an Integer; Allows for 
        /// non-initialised keys.
        /// </summary>
        public int ReadInt(string Section, string Key, int Default, bool Init)
        {
            int Result = 0;

            string SVal = ReadString(Section, Key, Default.ToString(CultureInfo.InvariantCulture), Init);
            // check if this is a hexadecimal number
            if (SVal.Length > 2)
            {
                string hexcheck;

                hexcheck = SVal.Substring(0, 2).ToUpper();
                if (hexcheck == "&H" || hexcheck == "0X") // if hexadecimal
                {
                    // Hex parses as two's complement, so "0xFFFFFFFF" gives -1. The prefix check
                    // needs more than two characters, so a bare "0x" falls through and returns
                    // Default.
                    if (int.TryParse(SVal.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out Result))
                        return Result;
                    return Default;  
                }
            }
            //Otherwise treat as an integer
            if (int.TryParse(SVal, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out Result))
                return Result;
            return Default;  

        }

        /// <summary>
        /// Writes an integer key and its value to the current section or create a new 
        /// section and adds the key to the new section; if Key and Value already exist, 
        /// the Value will be overwritten with the new data.
        /// </summary>
        public void WriteInt(string Section, string Key, int Value)
        {
            WriteString(Section, Key, Value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Gets the value of a Hexadecimal key under a section as an Integer; Allows 
        /// for non-initialised keys.
        /// INT_MIN (-2147483647 - 1)
        /// INT_MAX 2147483647
        /// </summary> 
        public int ReadIntHex(string Section, string Key, int Default, bool Init)
        {
            int Result = 0;
            // The default is written as "0x" plus eight hex digits, so a negative default written
            // with Init reads back through the hex branch.
            string SVal = ReadString(Section, Key, IntHexStr(Default), Init);
            // Check if this is a hexadecimal number.
            if (SVal.Length > 2)
            {
                string hexcheck = SVal.Substring(0, 2).ToUpper();
                if (hexcheck == "&H" || hexcheck == "0X") // if hexadecimal ("0x0....")
                {
                    //We have to be careful here all numbers remaining are base 16 including the 0
                    if (int.TryParse(SVal.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out Result))
                        return Result;
                    return Default;  
                }
            }

            //Otherwise treat as an Int (Base 10 No Hexadecimal character present
            if (int.TryParse(SVal, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out Result))
                return Result;
            return Default;  

        }

        /// <summary>
        /// Writes a hexadecimal key and its value to the current section or create a new 
        /// section and adds the key to the new section; if Key and Value already exist, 
        /// the Value will be overwritten with the new data.
        /// </summary>
        public void WriteIntHex(string Section, string Key, int Value)
        {
            WriteString(Section, Key, IntHexStr(Value));
        }

        /// <summary>
        /// Gets the value of a Long key under a section as an Integer; Allows for 
        /// non-initialised keys.
        /// </summary>
        public long ReadLong(string Section, string Key, long Default, bool Init)
        {
            long Result = 0;

            string SVal = ReadString(Section, Key, Default.ToString(CultureInfo.InvariantCulture), Init);
            // check if this is a hexadecimal number
            if (SVal.Length > 2)
            {
                string hexcheck;

                hexcheck = SVal.Substring(0, 2).ToUpper();
                if (hexcheck == "&H" || hexcheck == "0X") // if hexadecimal
                {
                    // Sixteen hex digits parse as two's complement, so "0xFFFFFFFFFFFFFFFF" gives
                    // -1.
                    if (long.TryParse(SVal.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out Result))
                        return Result;
                    return Default;  
                }
            }
            //Otherwise treat as an long
            if (long.TryParse(SVal, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out Result))
                return Result;
            return Default;  

        }

        /// <summary>
        /// Writes a Long key and its value to the current section or create a new 
        /// section and adds the key to the new section; if Key and Value already exist, 
        /// the Value will be overwritten with the new data.
        /// </summary>
        public void WriteLong(string Section, string Key, long Value)
        {
            WriteString(Section, Key, Value.ToString(CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Gets the value of a Double key under a section as a Double; Allows for 
        /// non-initialised keys.
        /// </summary>
        public double ReadDouble(string Section, string Key, double Default, bool Init)
        {
            double Result;

            string SVal = ReadString(Section, Key, Default.ToString(CultureInfo.InvariantCulture), Init);
            try
            {
                // Any parse failure, including an empty value, returns Default.
                Result = double.Parse(SVal, CultureInfo.InvariantCulture);
            }
            catch
            {
                return Default;
            }
            return Result;
        }

        /// <summary>
        /// Writes a Double key and its value to the current section or create a new 
        /// section and adds the key to the new section; if Key and Value already exist, 
        /// the Value will be overwritten with the new data.
        /// </summary>
        public void WriteDouble(string Section, string Key, double Value)
        {
            WriteString(Section, Key, Value.ToString(CultureInfo.InvariantCulture));
        }



        /// <summary>
        ///  Gets the value of a color key under a section as an OLE Hex; 
        ///  Allows for non-initialised keys.
        /// 
        /// INT_MIN "-2147483647 - 1" to INT_MAX "2147483647" given a value of 0 if greater than 2147483647
        /// </summary>
        public int ReadColour(string Section, string Key, int Default, bool Init, ref string[] ColNames, ref int[] ColValues)
        {
            string read;
            int code;

            // Format the default colour value in Ini Hex.
            read = IntHexStr(Default);  
            // When the default is in the list, its name is what Init writes; otherwise the hex
            // form is written. ColNames and ColValues are parallel, so ColValues must be at least
            // as long as ColNames.
            for (code = ColNames.GetLowerBound(0) ; code <= ColNames.GetUpperBound(0); code++) {
                 if (Default == ColValues[code]) { 
                    read = ColNames[code].Trim();
                    break; // exit here
                }
            }
            // Get the value from the file.
            int tempInt;
            //remove leading and trailing whitespace


            string SVal = ReadString(Section, Key, read, Init).Trim();

            // 1. Check if the returned string is purely an ordinary non-negative integer.
            // No hex or colour string.
            //Also reject > Int32.MaxValue (2147483647)
            if (int.TryParse(SVal, NumberStyles.None, CultureInfo.InvariantCulture, out tempInt))
                return tempInt;
            // 2. Otherwise treat as Hex if it carries a hexadecimal prefix
            string hexcheck = SVal.Length > 2 ? SVal.Substring(0, 2).ToUpper() : "";
            // Order of precedence: plain non-negative decimal, then hex with prefix, then colour
            // name. Anything else returns Default.
            if ((hexcheck == "&H" || hexcheck == "0X") && int.TryParse(SVal.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out tempInt))
                return tempInt;

            // 3. Otherwise it must be a colour string.
            return ColourFromName(ref ColNames, ref ColValues, SVal, Default);

        }


        /// <summary>
        /// Writes a color value to the color values ini Hex section; if Key and Value already exist, 
        /// the Value will be overwritten with the new data.
        /// </summary>
        public void WriteColour(string SectName, string KeyName, int NewValue, ref string[] ColNames, ref int[] ColValues)
        {
            // Listed colours are written by name and others as "0x" with at least six hex digits.
            // ReadColour accepts either form back.
            WriteString(SectName, KeyName, NameFromColour(ref ColNames, ref ColValues, NewValue));
        }


        /// <summary>
        /// Local Functions
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        private string IntHexStr(int Value)
        {
            // Eight uppercase digits, with two's complement for negatives: 255 gives "0x000000FF",
            // and -1 gives "0xFFFFFFFF".
            return ("0x" + Value.ToString("X8", CultureInfo.InvariantCulture));
        }


        /// <summary>
        /// Sets the Colour Names
        /// </summary>
        public void SetDefaultColourNames(out string[] ColNames, out int[] ColVals)
        {
            // lists must be 0 base
            ColNames = new string[25];
            // Zero-based parallel arrays: ColNames[i] names ColVals[i].
            ColVals = new int[25];

            ColNames[0] = "Black";
            ColVals[0] = vbBlack;
            ColNames[1] = "White";
            ColVals[1] = vbWhite;
            ColNames[2] = "Red";
            ColVals[2] = vbRed;
            ColNames[3] = "Blue";
            ColVals[3] = vbBlue;
            ColNames[4] = "Green";
            ColVals[4] = vbGreen;
            ColNames[5] = "Cyan";
            ColVals[5] = vbCyan;
            ColNames[6] = "Magenta";
            ColVals[6] = vbMagenta;
            ColNames[7] = "Yellow";
            ColVals[7] = vbYellow;
            ColNames[8] = "Grey";
            ColVals[8] = iniGrey;
            ColNames[9] = "Light Red";
            ColVals[9] = iniLightRed;
            ColNames[10] = "Light Blue";
            ColVals[10] = iniLightBlue;
            ColNames[11] = "Light Green";
            ColVals[11] = iniLightGreen;
            ColNames[12] = "Light Cyan";
            ColVals[12] = iniLightCyan;
            ColNames[13] = "Light Magenta";
            ColVals[13] = iniLightMagenta;
            ColNames[14] = "Light Yellow";
            ColVals[14] = iniLightYellow;
            ColNames[15] = "Light Grey";
            ColVals[15] = iniLightGrey;
            ColNames[16] = "Dark Red";
            ColVals[16] = iniDarkRed;
            ColNames[17] = "Dark Blue";
            ColVals[17] = iniDarkBlue;
            ColNames[18] = "Dark Green";
            ColVals[18] = iniDarkGreen;
            ColNames[19] = "Dark Cyan";
            ColVals[19] = iniDarkCyan;
            ColNames[20] = "Dark Magenta";
            ColVals[20] = iniDarkMagenta;
            ColNames[21] = "Dark Yellow";
            ColVals[21] = iniDarkYellow;
            ColNames[22] = "Dark Grey";
            ColVals[22] = iniDarkGrey;
            ColNames[23] = "Orange";
            ColVals[23] = iniOrange;
            ColNames[24] = "Brown";
            ColVals[24] = iniBrown;
        }


        /// <summary>
        /// Get a BGR colour from a named colour.
        /// </summary>
        public int ColourFromName(ref string[] ColNames, ref int[] ColValues, string FindName, int Default)
        {
            // Only case and outer spaces of the input are normalised. Listed names are also tried
            // with their spaces removed, so "LightRed" matches "Light Red".
            FindName = FindName.Trim().ToUpper();
            for (int n = ColNames.GetLowerBound(0) ; n <= ColNames.GetUpperBound(0) ; n++)
            {
                string S = (ColNames[n]).Trim().ToUpper();
                if (FindName == S) return ColValues[n];
                // Also allow no spaces in the match for convenience
                S = S.Replace(" ", "");
                if (FindName == S) return ColValues[n];
            }
            return Default;
        }

        /// <summary>
        /// Get the name of a colour, or its hex representation if it is not in the list.
        /// </summary>
        public string NameFromColour(ref string[] ColNames, ref int[] ColValues, int FindCol)
        {
            for (int n = ColNames.GetLowerBound(0) ; n <= ColNames.GetUpperBound(0); n++)
            {
                // First match wins, so when values repeat the earlier name is the one written.
                if (ColValues[n] == FindCol) return ColNames[n];
            }
            // Hex Colour repretation if not in list
            return (string.Format("0x{0:X6}", FindCol));  // upper case hex
        }
    
    }
}
