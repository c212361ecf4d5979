/*
 * Keeps one setting, a language name, in an XML file named after the application's product name
 * inside a caller-given folder. Read creates the file from the passed-in language when it is
 * absent. Otherwise it checks the root name, namespace and FileVersion attribute, then loads the
 * file again under schema validation and copies the Language text into the ref argument. The
 * schema is built in memory by a chain of XmlWriter helpers, written to a MemoryStream and
 * compiled through an XmlSchemaSet. A wrong root, an unsupported version, or any validation
 * warning or error ends in an exception.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Windows.Forms;

namespace BRATEVEL.XMLServerAdminSettings
{
    class XMLServerAdminSettings
    {
        //2.0.0.0 Added Language Selection.

        private const string bratevelNameSpace = "http://www.vendor.example/LWServerAdminSettings";
        /// <summary>
        /// Used as the root element written by Write, the name checked when reading the version,
        /// and the root declared in the schema.
        /// </summary>
        private const string rootNodeName = "LWServerAdminSettings";
        private const string schemaTypePrefix = "xs";



        private const string schemaNameSpace = "http://www.w3.org/2001/XMLSchema";

        /// <summary>
        /// Static, so it is computed once from Application.ProductName; a product named X gives "X
        /// Settings.xml".
        /// </summary>
        private static string ServerAdminXMLFileName = Application.ProductName + " Settings.xml";
        
        private string _xMLFileFolderPath;


        public XMLServerAdminSettings(string xMLFileFolderPath)
        {
            _xMLFileFolderPath = xMLFileFolderPath;
        }

        /// <summary>
        /// Static so the path can be built without an instance; the instance methods also go
        /// through it.
        /// </summary>
        public static string XMLFilePath(string xMLFileFolderPath) 
        {
            return Path.Combine(xMLFileFolderPath, XMLServerAdminSettings.ServerAdminXMLFileName);
        }

        /// <summary>
        /// XmlWriter.Create with a path overwrites any existing file. FileVersion "1.0" must stay
        /// inside the range Read accepts and equal the single value the schema's FileVersionType
        /// allows.
        /// </summary>
        public void Write(string languageName)
        {
            string FileVersion = "1.0";
            string filePath = XMLFilePath(_xMLFileFolderPath);

            XmlWriterSettings filewriteSettings = new XmlWriterSettings();
            filewriteSettings.Indent = true;
            filewriteSettings.IndentChars = "  ";

            using (XmlWriter writer = XmlWriter.Create(filePath, filewriteSettings))
            {
                writer.WriteStartElement(rootNodeName, bratevelNameSpace);
                writer.WriteAttributeString("FileVersion", FileVersion);
                writer.WriteAttributeString("xmlns", bratevelNameSpace);

                // The Settings and Language elements are started with no namespace. The writer
                // then keeps the default namespace from the root, so they land in the namespace
                // that the schema's qualified elementFormDefault requires.
                WriteSettings(writer, languageName);

                writer.WriteEndElement();
            }
        }

        public void WriteSettings(XmlWriter writer, string languageName)
        {
            writer.WriteStartElement("Settings");
            writer.WriteElementString("Language", languageName);
            writer.WriteEndElement();
        }

        /// <summary>
        /// languageName is both input and output. On first run with "English", the file is created
        /// holding English, languageName stays "English", and xMLFileMissing is true. When the file
        /// exists, the value from the file replaces it.
        /// </summary>
        public void Read(ref string languageName, out bool xMLFileMissing)
        {
            //default to false, set to true if necessary
            xMLFileMissing = false;

            string filePath = XMLFilePath(_xMLFileFolderPath);

            if (!File.Exists(filePath))
            {
                Write(languageName);

                //default to true, as we just create the file.
                xMLFileMissing = true;
                return;
            }


            double fileVersion;
            // The version string is parsed with the invariant culture. "1.0" gives 1.0, while text
            // that is not a number throws here.
            if (!double.TryParse(ReadSettingsXMLFileVersion(filePath),
                NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint |
                NumberStyles.AllowThousands | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out fileVersion))
            {
                throw new ArgumentException("ServerAdmin settings invalid value", "FileVersion");
            }

            // Accepts 1.0 up to but not including 2.0. "2.0" is rejected below. "1.5" passes this
            // range check but then fails validation, because the schema allows only "1.0".
            if (fileVersion >= 1.0 && fileVersion < 2.0)
            {
                ReadSettingsXMLVersion1(filePath, ref languageName);
                return;
            }
            throw new ArgumentException("ServerAdmin settings invalid value", "FileVersion");

        }

        /// <summary>
        /// Loads the file without validation, only to read the version before choosing a reader.
        /// </summary>
        public string ReadSettingsXMLFileVersion(string filePath)
        {
            XmlDocument doc = new XmlDocument();
            using (XmlReader reader = XmlReader.Create(filePath))
            {
                doc.Load(reader);
            }


            // DocumentElement.Name is the qualified name, so a root written with a prefix such as
            // "p:LWServerAdminSettings" fails here even in the right namespace.
            if (doc.DocumentElement.Name != rootNodeName)
            {
                throw new ArgumentException("ServerAdmin settings invalid value", rootNodeName);
            }

            if (doc.DocumentElement.NamespaceURI != bratevelNameSpace)
            {
                throw new ArgumentException("ServerAdmin settings invalid value", "LWServerAdminSettings Name Space");
            }


            XmlAttribute fileVersionNode = doc.DocumentElement.GetAttributeNode("FileVersion");

            if (fileVersionNode == null)
            {
                throw new ArgumentException("ServerAdmin settings invalid value", "FileVersion");
            }

            // For an attribute, InnerText is its value, returned as raw text for the caller to
            // parse.
            return fileVersionNode.InnerText;

        }



        /// <summary>
        /// The file is read a second time here, this time validated against a schema that is
        /// rebuilt on each call.
        /// </summary>
        public void ReadSettingsXMLVersion1(string filePath, ref string languageName)
        {

            XmlReaderSettings settings = new XmlReaderSettings();

            XmlSchema schema;
            
            try
            {
                // Any failure while building the schema is rethrown with a fixed message, and the
                // cause is kept as the inner exception.
                schema = GetSchema();
            }
            catch (Exception ex)
            {
                throw new Exception("Error getting settings schema:", ex);
            }
            settings.Schemas.Add(schema);
            settings.ValidationEventHandler += new ValidationEventHandler(settings_ValidationEventHandler);
            // Warnings are reported only with this flag. The handler throws on them too, so a
            // warning fails the load just as an error does.
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            settings.ValidationType = ValidationType.Schema;


            XmlDocument doc = new XmlDocument();

            using (XmlReader reader = XmlReader.Create(filePath, settings))
            {
                doc.Load(reader);
            }


            // Schema validation has already required exactly one Settings element holding one
            // Language element, so both indexer lookups find a node.
            ReadSettingsXMLVersion1(doc.DocumentElement["Settings"], ref languageName);
        }

        private void ReadSettingsXMLVersion1(XmlNode settingsNode, ref string languageName)
        {
            languageName = settingsNode["Language"].InnerText;
        }

        #region XMLSchemaGenerator

        private XmlSchema GetSchema()
        {
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            XmlSchema schema;


            MemoryStream stream = new MemoryStream();

            using (XmlWriter writer = XmlWriter.Create(stream, GetXmlWriterSettings()))
            {
                generateXMLSchemaWrite(writer);
            }
            stream.Flush();
            // The stream must be rewound after writing; otherwise the reader would start at the
            // end and find no schema.
            stream.Position = 0;

            using (XmlReader reader = XmlReader.Create(stream))
            {
                // Add checks the schema against the given target namespace and returns the
                // compiled XmlSchema.
                schema = schemaSet.Add(bratevelNameSpace, reader);
            }


            return schema;

        }

        private XmlWriterSettings GetXmlWriterSettings()
        {
            return new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "  "
            };
        }

        private void generateXMLSchemaWrite(XmlWriter writer)
        {

            //Build the XML Schema

            writer.WriteStartElement(schemaTypePrefix, "schema", schemaNameSpace);
            writer.WriteAttributeString("attributeFormDefault", "unqualified");
            writer.WriteAttributeString("elementFormDefault", "qualified");
            writer.WriteAttributeString("targetNamespace", bratevelNameSpace);
            // Declaring the target namespace as the default namespace lets the unprefixed
            // "FileVersionType" reference on the FileVersion attribute resolve to the type
            // declared in this schema.
            writer.WriteAttributeString("xmlns", bratevelNameSpace);

            

            generateXMLSchemaWriteFileVersionType(writer);



            // With a null namespace and the "xs" prefix, the writer uses the namespace already
            // bound to xs on the schema element.
            writer.WriteStartElement(schemaTypePrefix, "element", null);
            writer.WriteAttributeString("name", rootNodeName);

            writer.WriteStartElement(schemaTypePrefix, "complexType", null);
            writer.WriteStartElement(schemaTypePrefix, "sequence", null);


            generateXMLSchemaWriteSettings(writer);

            // This closes the sequence before the attribute is declared, because XML Schema
            // requires attribute declarations to follow the content model inside a complexType.
            writer.WriteEndElement();

            generateXMLSchemaWriteFileVersion(writer);

            writer.WriteEndElement();

            writer.WriteEndElement();

            writer.WriteEndElement();

            // Closing flushes the schema into the stream. The writer settings leave CloseOutput
            // false, so the MemoryStream stays open for the reader.
            writer.Close();

        }

        /// <summary>
        /// Restricts FileVersion to the single string "1.0". A value such as "1.00" passes the
        /// numeric check in Read but fails validation.
        /// </summary>
        private void generateXMLSchemaWriteFileVersionType(XmlWriter writer)
        {
            writer.WriteStartElement(schemaTypePrefix, "simpleType", null);
            writer.WriteAttributeString("name", "FileVersionType");

            writer.WriteStartElement(schemaTypePrefix, "restriction", null);
            // "xs:string" resolves through the xs prefix bound on the schema element.
            writer.WriteAttributeString("base", "xs:string");

            writer.WriteStartElement(schemaTypePrefix, "enumeration", null);
            writer.WriteAttributeString("value", "1.0");
            writer.WriteEndElement();


            writer.WriteEndElement();
            writer.WriteEndElement();

        }

        /// <summary>
        /// With no minOccurs or maxOccurs, the element must appear exactly once.
        /// </summary>
        private void WriteSimpleElementSchema(XmlWriter writer, string elementName, string elementType)
        {
            writer.WriteStartElement(schemaTypePrefix, "element", null);
            writer.WriteAttributeString("name", elementName);
            writer.WriteAttributeString("type", "xs:" + elementType);
            writer.WriteEndElement();
        }

        /// <summary>
        /// XmlConvert writes the count in XML's culture-independent form.
        /// </summary>
        private void WriteSimpleElementSchema(XmlWriter writer, string elementName, string elementType, int minOccurs)
        {
            writer.WriteStartElement(schemaTypePrefix, "element", null);
            writer.WriteAttributeString("name", elementName);
            writer.WriteAttributeString("type", "xs:" + elementType);
            writer.WriteAttributeString("minOccurs", XmlConvert.ToString(minOccurs));
            writer.WriteEndElement();
        }

        private void WriteSimpleElementSchema(XmlWriter writer, string elementName, string elementType, int minOccurs, int maxOccurs)
        {
            writer.WriteStartElement(schemaTypePrefix, "element", null);
            writer.WriteAttributeString("name", elementName);
            writer.WriteAttributeString("type", "xs:" + elementType);
            writer.WriteAttributeString("minOccurs", XmlConvert.ToString(minOccurs));
            writer.WriteAttributeString("maxOccurs", XmlConvert.ToString(maxOccurs));
            writer.WriteEndElement();
        }

        /// <summary>
        /// XmlConvert.ToString(bool) writes "true" or "false", the forms XML Schema accepts for a
        /// boolean default.
        /// </summary>
        private void WriteSimpleElementSchemaDefault(XmlWriter writer, string elementName, string elementType, bool defaultValue)
        {
            writer.WriteStartElement(schemaTypePrefix, "element", null);
            writer.WriteAttributeString("name", elementName);
            writer.WriteAttributeString("type", "xs:" + elementType);
            writer.WriteAttributeString("default", XmlConvert.ToString(defaultValue));
            writer.WriteEndElement();
        }

        /// <summary>
        /// "required" makes a root element without FileVersion invalid, in addition to the earlier
        /// check in ReadSettingsXMLFileVersion.
        /// </summary>
        private void generateXMLSchemaWriteFileVersion(XmlWriter writer)
        {
            writer.WriteStartElement(schemaTypePrefix, "attribute", null);
            writer.WriteAttributeString("name", "FileVersion");
            writer.WriteAttributeString("type", "FileVersionType");
            writer.WriteAttributeString("use", "required");
            writer.WriteEndElement();
        }
        
        /// <summary>
        /// Declares Settings as a sequence holding one required Language string.
        /// </summary>
        private void generateXMLSchemaWriteSettings(XmlWriter writer)
        {
            writer.WriteStartElement(schemaTypePrefix, "element", null);
            writer.WriteAttributeString("name", "Settings");
            writer.WriteStartElement(schemaTypePrefix, "complexType", null);
            writer.WriteStartElement(schemaTypePrefix, "sequence", null);

            WriteSimpleElementSchema(writer, "Language", "string");

            writer.WriteEndElement();

            writer.WriteEndElement();
            writer.WriteEndElement();
        }        

        #endregion




        /// <summary>
        /// Called by the validating reader during doc.Load. The exception thrown here propagates
        /// out of ReadSettingsXMLVersion1.
        /// </summary>
        private void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            if (e.Severity == XmlSeverityType.Warning)
            {
                throw new ArgumentException("XML Validation Critical error: " + e.Message);  //treat warings as errors
            }

            if (e.Severity == XmlSeverityType.Error)
            {
                throw new ArgumentException("XML Validation Critical error: " + e.Message);
            }
        }

    }



}
