/*
 * Writes migration logs to disk as an indented XML document, optionally tagged with an XSLT
 * stylesheet, and as plain text, and adds helpers for AutoCAD customization elements. A logger is
 * opened with LogXMLInitialize, which clears the previous file and opens a locked stream. Callers
 * then emit sections and elements, and LogXMLFinalize closes the root and releases the file. Start
 * and end calls must be balanced, because the XML writer nests elements in call order. FileLogger
 * pairs one XmlLogger with one TxtLogger and forwards each call to one or both, while the
 * extension methods classify ribbon elements and search container trees for user edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using Autodesk.AutoCAD.CustomMigrator;
using System.Xml;

namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// Base for the file loggers: it holds the log path, and subclasses decide how the file is
    /// opened and closed.
    /// </summary>
    public abstract class Logger : ILogger
    {
        public abstract bool LogXMLInitialize();
        public abstract void LogXMLFinalize();
        public string LogFile { get; set; }
        public Logger(string logFileName)
        {
            LogFile = logFileName;
        }

        /// <summary>
        /// Runs before each stream is opened; the result of MigUtil.DeleteFile is passed to
        /// MigUtil.Verify rather than stopping initialization.
        /// </summary>
        protected void DeletePreviousLogFile()
        {
            MigUtil.Verify(MigUtil.DeleteFile(LogFile, false));
        }
    }

    /// <summary>
    /// Emits a Log root with nested Section, SchemeSection and ProfileSection elements and leaf
    /// entries, and can render the result to HTML for viewing.
    /// </summary>
    public class XmlLogger : Logger, IXmlLog
    {
        public string XsltFileName { get; protected set; }
        /// <summary>
        /// Null until LogXMLInitialize succeeds and again after LogXMLFinalize; every write method
        /// returns early while it is null, so calls made outside that window are silently dropped.
        /// </summary>
        private XmlTextWriter MainWriter { get; set; }
        public XmlLogger(string logFileName, string xsltFileName) : base(logFileName)
        {
            XsltFileName = xsltFileName;
            MainWriter = null;
        }

        public override bool LogXMLInitialize()
        {
            if (!String.IsNullOrEmpty(XsltFileName))
            {
                // The stylesheet copy sits next to the log and uses only the file-name part of
                // XsltFileName, e.g. log C:\Mig\Log.xml with migration.xsl gives
                // C:\Mig\migration.xsl.
                string finalXSLTFileName = Path.Combine(Path.GetDirectoryName(LogFile), Path.GetFileName(XsltFileName));

                // The source copy is looked up under the entry assembly's folder, in the product
                // language subfolder returned by MigUtil.
                string xsltSourcePath = Assembly.GetEntryAssembly().Location;
                xsltSourcePath = Path.GetDirectoryName(xsltSourcePath);
                xsltSourcePath = Path.Combine(
                    xsltSourcePath,
                    MigUtil.GetProductLanguageFolder(),
                    Path.GetFileName(XsltFileName));

                // An existing copy beside the log is kept and is never overwritten, and nothing is
                // copied when the source file is absent.
                if(!File.Exists(finalXSLTFileName) && File.Exists(xsltSourcePath))
                {
                    CachedFileCopier.Copy(xsltSourcePath , finalXSLTFileName, false, true);
                }
            }

            DeletePreviousLogFile();
            try
            {
                // FileShare.None keeps other processes out while the writer is open; Append plus
                // the seek places new output after any bytes that remain from a previous file.
                FileStream fs = new FileStream(LogFile, FileMode.Append, FileAccess.Write, FileShare.None);
                fs.Seek(0, SeekOrigin.End);
                // A null encoding makes XmlTextWriter write UTF-8 and leave the encoding attribute
                // out of the declaration.
                MainWriter = new XmlTextWriter(fs, null);
                MainWriter.Formatting = Formatting.Indented;
                MainWriter.WriteStartDocument();
                if (!String.IsNullOrEmpty(XsltFileName))
                {
                    // The href is XsltFileName exactly as given and resolves relative to the log,
                    // so it matches the copy made above only when XsltFileName is a bare file
                    // name.
                    string processingInstruction = string.Format("type='text/xsl' href='{0}'", XsltFileName);
                    MainWriter.WriteProcessingInstruction("xml-stylesheet", processingInstruction);

                }
                // The Log root is left open on purpose; LogXMLFinalize closes it, and every
                // section and entry written in between becomes its child.
                MainWriter.WriteStartElement("Log");
                // Each write method flushes at its end, so the file on disk reflects every entry
                // written so far.
                MainWriter.Flush();
                return true;
            }
            catch (Exception exp)
            {
                // On any failure the user is warned and false is returned, leaving MainWriter null
                // so the rest of the run writes nothing to this log.
                System.Windows.Forms.MessageBox.Show(exp.Message + "\n\n" + LocalResources.GetString("MIGRATION_STOP"), LocalResources.GetString("UI_TITLE"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
        }

        public override void LogXMLFinalize()
        {
            if (null != MainWriter)
            {
                MainWriter.Formatting = Formatting.Indented;
                // This closes the Log root, and WriteEndDocument then closes any elements that
                // were still open, so unbalanced sections still yield a well-formed file.
                MainWriter.WriteEndElement();
                MainWriter.WriteEndDocument();
                MainWriter.Flush();
                MainWriter.Close();
                // Clearing the writer makes later write calls no-ops and a second finalize
                // harmless.
                MainWriter = null;
            }
        }

        public void LogXMLStartSection(LogSection section)
        {
            // The element name comes from the enum value's description, not its identifier.
            string operationElement = Migrator.GetEnumDescription(typeof(LogSection), section);
            LogXMLStartSection(operationElement);
        }

        /// <summary>
        /// Opens a Section named by the enum identifier, then adds an INF entry with category None
        /// whose text is the enum description; the string overload is used, so the element name is
        /// the identifier INF.
        /// </summary>
        public void LogSummaryReportXMLStartSection(SummaryReportLogSection section)
        {
            string sectionElement = section.ToString();
            LogXMLStartSection(sectionElement);
            string summaryReportText = Migrator.GetEnumDescription(typeof(SummaryReportLogSection), section);
            LogXMLElement(LogOperation.INF.ToString(), SummaryReportLogCategory.None.ToString(), summaryReportText);
        }

        /// <summary>
        /// Opens a SchemeSection element and leaves it open until LogXMLEndSection closes it.
        /// </summary>
        public void LogSummaryReportXMLStartToolPaletteSection(string section)
        {
            if (null == MainWriter) return;
            MainWriter.Formatting = Formatting.Indented;
            MainWriter.WriteStartElement("SchemeSection");
            MainWriter.WriteStartAttribute(null, "Name", null);
            MainWriter.WriteString(section);
            MainWriter.WriteEndAttribute();
            MainWriter.Flush();
        }

        /// <summary>
        /// Opens a Section element with a Name attribute; it stays open, and everything logged
        /// until the matching LogXMLEndSection is nested inside it.
        /// </summary>
        public void LogXMLStartSection(string sectionElement)
        {
            if (null == MainWriter) return;

            MainWriter.Formatting = Formatting.Indented;
            MainWriter.WriteStartElement("Section");
            MainWriter.WriteStartAttribute(null, "Name", null);
            MainWriter.WriteString(sectionElement);
            MainWriter.WriteEndAttribute();
            MainWriter.Flush();
        }
        public void LogSummaryReportXMLStartProfileSection(string profileName)
        {
            if (null == MainWriter) return;

            MainWriter.Formatting = Formatting.Indented;
            MainWriter.WriteStartElement("ProfileSection");
            MainWriter.WriteStartAttribute(null, "Name", null);
            MainWriter.WriteString(profileName);
            MainWriter.WriteEndAttribute();
            MainWriter.Flush();
        }
        /// <summary>
        /// Both enums are mapped to their descriptions: the operation becomes the element name and
        /// the category becomes the Category attribute.
        /// </summary>
        public void LogXMLElement(LogOperation operation, LogCategory category, string message)
        {
            string operationElement = Migrator.GetEnumDescription(typeof(LogOperation), operation);
            string categoryAttr = Migrator.GetEnumDescription(typeof(LogCategory), category);
            LogXMLElement(operationElement, categoryAttr, message);
        }

        /// <summary>
        /// Writes a complete element such as &lt;op Category="cat"&gt;message&lt;/op&gt;; the
        /// writer escapes markup characters in the message.
        /// </summary>
        public void LogXMLElement(string operationElement, string categoryAttr, string message)
        {
            if (null == MainWriter) return;

            MainWriter.Formatting = Formatting.Indented;
            MainWriter.WriteStartElement(operationElement);
            MainWriter.WriteStartAttribute(null, "Category", null);
            MainWriter.WriteString(categoryAttr);
            MainWriter.WriteEndAttribute();
            MainWriter.WriteString(message);
            MainWriter.WriteEndElement();
            MainWriter.Flush();
        }

        /// <summary>
        /// Closes whichever element was opened most recently, from any of the start methods; one
        /// call too many would close the Log root itself.
        /// </summary>
        public void LogXMLEndSection()
        {
            if (null == MainWriter) return;
            MainWriter.Formatting = Formatting.Indented;
            MainWriter.WriteEndElement();
            MainWriter.Flush();
        }

        /// <summary>
        /// Opens the log for the user: when the stylesheet exists beside the log, it is transformed
        /// to an .html file of the same name (C:\Mig\Log.xml to C:\Mig\Log.html) and that is shown
        /// instead.
        /// </summary>
        public void ViewLog()
        {
            if (!MigUtil.Verify((System.IO.File.Exists(LogFile)), "Log file doesn't exist: " + LogFile))
                return;

            string outputFile = LogFile;
            String strXsltFile = Path.Combine(Path.GetDirectoryName(LogFile), XsltFileName);

            if (File.Exists(strXsltFile))
            {
                outputFile = Path.ChangeExtension(LogFile, ".html");
                try
                {
                    System.Xml.Xsl.XslCompiledTransform xt = new System.Xml.Xsl.XslCompiledTransform();
                    xt.Load(strXsltFile);
                    xt.Transform(LogFile, outputFile);
                }
                catch (Exception)
                {
                    // If loading or applying the stylesheet throws, the raw XML file is shown
                    // instead.
                    outputFile = LogFile;
                }
            }

            // UseShellExecute hands the file to the shell, which opens it with the program
            // associated with its extension.
            Process.Start(new ProcessStartInfo { UseShellExecute = true, FileName = outputFile });
        }
    }

    /// <summary>
    /// Plain-text log that shares the initialize and finalize names with the XML logger, so
    /// FileLogger can drive both the same way.
    /// </summary>
    public class TxtLogger : Logger, ITxtLog
    {
        protected System.IO.FileStream Stream { get; set; }
        protected System.IO.StreamWriter Writer { get; set; }

        public TxtLogger(string logFileName) : base(logFileName)
        {
            Stream = null;
            Writer = null;
        }

        public override bool LogXMLInitialize()
        {
            DeletePreviousLogFile();

            try
            {
                Stream = new FileStream(LogFile, FileMode.Append, FileAccess.Write, FileShare.None);
                // Encoding.Default picks the runtime's default encoding for the text file.
                Writer = new System.IO.StreamWriter(Stream, System.Text.Encoding.Default);
                return true;
            }
            catch (System.Exception exp)
            {
                System.Windows.Forms.MessageBox.Show(exp.Message + "\n\n" + LocalResources.GetString("MIGRATION_STOP"), LocalResources.GetString("UI_TITLE"),
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Closing the StreamWriter also closes its underlying stream, so the later Stream.Close
        /// acts on an already closed stream.
        /// </summary>
        public override void LogXMLFinalize()
        {
            if (null != Writer)
            {
                Writer.Flush();
                Writer.Close();
                Writer = null;
            }

            if (null != Stream)
            {
                Stream.Close();
                Stream = null;
            }
        }

        /// <summary>
        /// Every entry is followed by two CRLF pairs, leaving a blank line between entries; there
        /// is no flush here, so text reaches disk when the buffer fills or at LogXMLFinalize.
        /// </summary>
        public void Log2File(String sLine)
        {
            if (null == Writer) return;
            sLine += "\r\n\r\n";
            Writer.Write(sLine);
        }
    }

    /// <summary>
    /// Composite that derived constructors fill with one XML and one text logger; both properties
    /// must be set before any call, or the forwarding throws.
    /// </summary>
    public abstract class FileLogger : ILogger, IFileLog, IXmlLog, ITxtLog
    {
        public XmlLogger XmlLogger { get; set; }
        public TxtLogger TxtLogger { get; set; }

        public bool LogXMLInitialize()
        {
            // Opens the XML log first and returns false without opening the text log when that
            // fails.
            if (!XmlLogger.LogXMLInitialize()) return false;
            if (!TxtLogger.LogXMLInitialize()) return false;
            return true;
        }

        public void LogXMLFinalize()
        {
            XmlLogger.LogXMLFinalize();
            TxtLogger.LogXMLFinalize();
        }

        /// <summary>
        /// Section and entry calls reach only the XML log, while Log2File reaches only the text
        /// log.
        /// </summary>
        public void LogXMLElement(LogOperation operation, LogCategory category, string message)
        {
            XmlLogger.LogXMLElement(operation, category, message);
        }

        public void LogXMLEndSection()
        {
            XmlLogger.LogXMLEndSection();
        }

        public void LogXMLStartSection(LogSection section)
        {
            XmlLogger.LogXMLStartSection(section);
        }

        public void Log2File(string sLine)
        {
            TxtLogger.Log2File(sLine);
        }
    }

    /// <summary>
    /// Standard migration log pair, plus a separate XML summary report in the same folder.
    /// </summary>
    public class MigrationLogger : FileLogger
    {
		 public const string FileName_Xslt = "migration.xsl";

        /// <summary>
        /// This logger is not driven by FileLogger's initialize and finalize calls, so its owner
        /// must open and close it separately.
        /// </summary>
        public XmlLogger SummaryReportLogger { get; private set; }

        public MigrationLogger(string migrationFolder)
        {
            // The text log name comes from the LOG_FILE resource and the XML log shares its base
            // name, e.g. Migration.log beside Migration.xml.
            string logName = Path.Combine(migrationFolder, LocalResources.GetString("LOG_FILE"));
            string xmlName = Path.ChangeExtension(logName, ".xml");
            TxtLogger = new TxtLogger(logName);
            XmlLogger = new XmlLogger(xmlName, FileName_Xslt);

            string summaryReportLogPath = Path.Combine(migrationFolder, "MigrationSummaryReport.xml");
            this.SummaryReportLogger = new XmlLogger(summaryReportLogPath, "MigrationSummaryReport.xsl");
        }

    }

    /// <summary>
    /// XML-only logger with a fixed file name in the given folder and the shared migration
    /// stylesheet.
    /// </summary>
    public class ResetSettingsLogger : XmlLogger
    {
        public const string FileName_Log = "ResetSettiings.xml";
        public const string FileName_Xslt = "migration.xsl";
        public ResetSettingsLogger(string logFolder) : base(Path.Combine(logFolder,FileName_Log), FileName_Xslt)
        {
        }
    }

    /// <summary>
    /// Backup run log pair: BackupSettings.xml and BackupSettings.log in the given folder.
    /// </summary>
    public class BackupSettingsLogger : FileLogger
    {
        public const string FileName_Xml = "BackupSettings.xml";
        public const string FileName_Log = "BackupSettings.log";
        public const string FileName_Xslt = "migration.xsl";

        public BackupSettingsLogger(string migrationFolder)
        {
            TxtLogger = new TxtLogger(Path.Combine(migrationFolder, FileName_Log));
            XmlLogger = new XmlLogger(Path.Combine(migrationFolder, FileName_Xml), FileName_Xslt);
        }
    }

    public static class ExtensionMethods
    {
        /// <summary>
        /// Wrapping lets menu group and ribbon collections be enumerated and cloned through the
        /// same ICollectionAdaptor interface.
        /// </summary>
        public static ICollectionAdaptor ToAdaptor(this Autodesk.AutoCAD.Customization.MenuGroupItemsCollection collection)
        {
            return new MenuGroupItemCollectionAdaptor(collection);
        }

        public static ICollectionAdaptor ToAdaptor<T>(
                this Autodesk.AutoCAD.Customization.RibbonItemsCollectionBase<T> collection)
            where T : Autodesk.AutoCAD.Customization.RibbonItem
        {
            return new RibbonItemsCollectionAdaptor<T>(collection);
        }

        /********************** 
         * String
         * 
         **********************/
        public static bool IsEqualNoCase(this string left, string right)
        {
            // Ordinal, case-insensitive comparison; a null right side gives false, while a null
            // left side throws because Equals is an instance call.
            return left.Equals(right, StringComparison.OrdinalIgnoreCase);
        }

        /********************** 
         * CustomizationElement 
         * 
         **********************/
        public static Autodesk.AutoCAD.Customization.CustomizationCollection AsContainer(
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            // Returns null when the element is not a container or its container collection is
            // null, so callers must check before enumerating.
            Autodesk.AutoCAD.Customization.ICustomizationContainer container = element as Autodesk.AutoCAD.Customization.ICustomizationContainer;

            if ( null != container && null != container.ContainerCollection ) return container.ContainerCollection;
            return null;
        }

        public static Autodesk.AutoCAD.Customization.RibbonItemCollection AsRibbonItemCollection(
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            // Null when the element is not a container or its collection is not a
            // RibbonItemCollection.
            return AsContainer(element) as Autodesk.AutoCAD.Customization.RibbonItemCollection;
        }

        /// <summary>
        /// These As methods cast with as, so a mismatched type yields null rather than an
        /// exception.
        /// </summary>
        public static Autodesk.AutoCAD.Customization.RibbonItem AsRibbonItem(
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element as Autodesk.AutoCAD.Customization.RibbonItem;
        }

        public static Autodesk.AutoCAD.Customization.RibbonPanelSource  AsPanel(
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element as Autodesk.AutoCAD.Customization.RibbonPanelSource;
        }

        public static Autodesk.AutoCAD.Customization.RibbonSplitButton AsSplitButton(
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element as Autodesk.AutoCAD.Customization.RibbonSplitButton;
        }

        public static Autodesk.AutoCAD.Customization.RibbonRow AsRow(
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element as Autodesk.AutoCAD.Customization.RibbonRow;
        }

        public static Autodesk.AutoCAD.Customization.RibbonRowPanel AsSubPanel(
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element as Autodesk.AutoCAD.Customization.RibbonRowPanel;
        }

        public static Autodesk.AutoCAD.Customization.RibbonFoldPanel AsFoldPanel(
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element as Autodesk.AutoCAD.Customization.RibbonFoldPanel;
        }

        /// <summary>
        /// These Is tests use is, so they return true for subclasses too and false for a null
        /// element.
        /// </summary>
        public static bool IsContainer(
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element is Autodesk.AutoCAD.Customization.ICustomizationContainer;
        }

        public static bool IsRibbonItem (
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element is Autodesk.AutoCAD.Customization.RibbonItem;
        }

        public static bool IsSplitButton(
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element is Autodesk.AutoCAD.Customization.RibbonSplitButton;
        }

        public static bool IsPanel (
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element is Autodesk.AutoCAD.Customization.RibbonPanelSource;
        }

        public static bool IsRow (
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element is Autodesk.AutoCAD.Customization.RibbonRow;
        }

        public static bool IsPanelBreak (
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element is Autodesk.AutoCAD.Customization.RibbonPanelBreak;
        }

        public static bool IsSubPanel (
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element is Autodesk.AutoCAD.Customization.RibbonRowPanel;
        }

        public static bool IsFoldPanel(
            this Autodesk.AutoCAD.Customization.ElementBase element)
        {
            return element is Autodesk.AutoCAD.Customization.RibbonFoldPanel;
        }

        public  static bool IsSameTypeAs (
            this object element, object another )
        {
            // Compares exact runtime types, so a subclass instance and its base give false; a null
            // on either side throws.
            return element.GetType() == another.GetType();
        }

        /// <summary>
        /// Reports true if the element itself was user-modified, if no release migrator is
        /// available, or if its revision is newer than the source product's version; otherwise it
        /// recurses into container children and returns true at the first such descendant.
        /// </summary>
        public  static bool DeepCheckModifications (
            this Autodesk.AutoCAD.Customization.VersionableElement element )
        {
            //First, check myself
            if ( element.UserModified() ) return true;

            // With no migrator to supply the source version, the element is treated as modified.
            if ( null == ReleaseToReleaseMigrator._theR2RMigrator ||
                 null == ReleaseToReleaseMigrator._theR2RMigrator.Migrator)
                return true;

            if ( element.ModifiedRevision > ReleaseToReleaseMigrator._theR2RMigrator.Migrator.SourceProdInfo.Version)
                return true;

            //Then check my children
            if (IsContainer(element))
            {
                foreach (object child in AsContainer(element))
                {
                    // Children that are not VersionableElement are skipped and never count as
                    // modifications.
                    Autodesk.AutoCAD.Customization.VersionableElement verEle = child as
                        Autodesk.AutoCAD.Customization.VersionableElement;

                    if (null != verEle && verEle.DeepCheckModifications())
                        return true;
                }

                return false;
            }

            return false;
        }
    }

    /// <summary>
    /// Forwards enumeration and cloning to the wrapped menu group collection.
    /// </summary>
    class MenuGroupItemCollectionAdaptor : ICollectionAdaptor
    {
        private Autodesk.AutoCAD.Customization.MenuGroupItemsCollection Adaptee
        {
            get;
            set;
        }

        public MenuGroupItemCollectionAdaptor(
                Autodesk.AutoCAD.Customization.MenuGroupItemsCollection container)
        {
            Adaptee = container;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return Adaptee.GetEnumerator();
        }

        public Autodesk.AutoCAD.Customization.CustomizationElement Clone (
            Autodesk.AutoCAD.Customization.CustomizationElement source,
            Autodesk.AutoCAD.Customization.CustomizationElement insertBefore,
            ref Autodesk.AutoCAD.Customization.ContainerCloneAction action)
        {
            // The action is passed by ref, so any change the collection makes to it is visible to
            // the caller.
            return Adaptee.Clone(source, insertBefore, ref action);
        }
    }

    /// <summary>
    /// Same forwarding as the menu adaptor, for any ribbon item collection whose items derive from
    /// RibbonItem.
    /// </summary>
    class RibbonItemsCollectionAdaptor<T> : ICollectionAdaptor
        where T : Autodesk.AutoCAD.Customization.RibbonItem
    {
        private Autodesk.AutoCAD.Customization.RibbonItemsCollectionBase<T> Adaptee
        {
            get;
            set;
        }

        public RibbonItemsCollectionAdaptor(
                Autodesk.AutoCAD.Customization.RibbonItemsCollectionBase<T> collection)
        {
            Adaptee = collection;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return Adaptee.GetEnumerator();
        }

        public Autodesk.AutoCAD.Customization.CustomizationElement Clone(
            Autodesk.AutoCAD.Customization.CustomizationElement source,
            Autodesk.AutoCAD.Customization.CustomizationElement insertBefore,
            ref Autodesk.AutoCAD.Customization.ContainerCloneAction action)
        {
            return Adaptee.Clone(source, insertBefore, ref action);
        }
    }
}
