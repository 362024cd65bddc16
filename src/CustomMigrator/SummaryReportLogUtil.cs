/*
 * Collects the entries of the migration summary report in memory for one run. The static LogData
 * holds one SummaryReportLogData, whose Add methods wrap an operation, a category and a message in
 * a SummaryReportLogElement and append it to a list keyed by report section. General, line type,
 * hatch pattern and plot file entries go to four fixed section sets. Profile and tool palette
 * entries go to per-profile sets created on first use.
 */
using System.Collections.Generic;

namespace Autodesk.AutoCAD.CustomMigrator
{
    /// <summary>
    /// Holds the entries of the migration summary report for the whole run.
    /// </summary>
    public static class SummaryReportLogUtil
    {
        /// <summary>
        /// Created once when the class is first used; every caller adds to this same instance, so
        /// entries from all steps accumulate together and nothing here clears them.
        /// </summary>
        public static SummaryReportLogData LogData { get; } = new SummaryReportLogData();
    }

    /// <summary>
    /// The summary report entries, grouped the way the report is written.
    /// </summary>
    public class SummaryReportLogData
    {
        /// <summary>
        /// The four fixed sets are created with the object and never replaced, so callers can add
        /// to them without null checks.
        /// </summary>
        public SummaryReportLogSectionData GeneralSections { get; } = new SummaryReportLogSectionData();

        public SummaryReportLogSectionData LineTypeSections { get; } = new SummaryReportLogSectionData();

        public SummaryReportLogSectionData HatchPatternSections { get; } = new SummaryReportLogSectionData();

        public SummaryReportLogSectionData PlotFilesSections { get; } = new SummaryReportLogSectionData();

        /// <summary>
        /// Sections per profile name.
        /// </summary>
        public Dictionary<string, SummaryReportLogSectionData> DictProfileSections { get; } =
            new Dictionary<string, SummaryReportLogSectionData>();

        /// <summary>
        /// Tool palette sections per profile name.
        /// </summary>
        public Dictionary<string, SummaryReportToolPaletteLogSectionData> DictToolPaletteSections { get; } =
            new Dictionary<string, SummaryReportToolPaletteLogSectionData>();

        /// <summary>
        /// The four fixed-set Add methods differ only in the set they append to; repeated calls for
        /// one section append in call order.
        /// </summary>
        public void AddGeneralXMLElement(SummaryReportLogSection section, LogOperation operation, SummaryReportLogCategory category, string message)
        {
            GeneralSections.Add(section, new SummaryReportLogElement(operation, category, message));
        }

        public void AddLineTypeXMLElement(SummaryReportLogSection section, LogOperation operation, SummaryReportLogCategory category, string message)
        {
            LineTypeSections.Add(section, new SummaryReportLogElement(operation, category, message));
        }

        public void AddHatchPatternXMLElement(SummaryReportLogSection section, LogOperation operation, SummaryReportLogCategory category, string message)
        {
            HatchPatternSections.Add(section, new SummaryReportLogElement(operation, category, message));
        }

        public void AddPlotFilesXMLElement(SummaryReportLogSection section, LogOperation operation, SummaryReportLogCategory category, string message)
        {
            PlotFilesSections.Add(section, new SummaryReportLogElement(operation, category, message));
        }

        /// <summary>
        /// The dictionary uses the default ordinal string comparer, so "Default" and "default" get
        /// separate section sets; a null profileName throws ArgumentNullException from TryGetValue.
        /// </summary>
        public void AddProfileXMLElement(string profileName, SummaryReportLogSection section, LogOperation operation, SummaryReportLogCategory category, string message)
        {
            SummaryReportLogSectionData sectionData;
            if (!DictProfileSections.TryGetValue(profileName, out sectionData))
            {
                sectionData = new SummaryReportLogSectionData();
                DictProfileSections.Add(profileName, sectionData);
            }
            sectionData.Add(section, new SummaryReportLogElement(operation, category, message));
        }

        /// <summary>
        /// Groups by profile name, then by scheme name. Two calls for profile "P" with scheme "A"
        /// give one set for "P" holding a two-entry list under "A".
        /// </summary>
        public void AddToolPaletteXMLElement(string profileName, string schemeName, LogOperation operation, SummaryReportLogCategory category, string message)
        {
            SummaryReportToolPaletteLogSectionData sectionData;
            if (!DictToolPaletteSections.TryGetValue(profileName, out sectionData))
            {
                sectionData = new SummaryReportToolPaletteLogSectionData();
                DictToolPaletteSections.Add(profileName, sectionData);
            }
            sectionData.Add(schemeName, new SummaryReportLogElement(operation, category, message));
        }
    }

    /// <summary>
    /// Entries grouped by summary report section, in the order the sections were first used.
    /// </summary>
    public class SummaryReportLogSectionData
    {
        /// <summary>
        /// A section appears only once its first entry is added, so an absent key means no entries,
        /// never an empty list.
        /// </summary>
        public Dictionary<SummaryReportLogSection, List<SummaryReportLogElement>> DictLogElements { get; } =
            new Dictionary<SummaryReportLogSection, List<SummaryReportLogElement>>();

        /// <summary>
        /// Looks up the section's list, creating and storing it on first use, then appends, so
        /// entries in a section keep call order.
        /// </summary>
        internal void Add(SummaryReportLogSection section, SummaryReportLogElement element)
        {
            List<SummaryReportLogElement> elements;
            if (!DictLogElements.TryGetValue(section, out elements))
            {
                elements = new List<SummaryReportLogElement>();
                DictLogElements.Add(section, elements);
            }
            elements.Add(element);
        }
    }

    /// <summary>
    /// Tool palette entries grouped by scheme name.
    /// </summary>
    public class SummaryReportToolPaletteLogSectionData
    {
        public Dictionary<string, List<SummaryReportLogElement>> DictLogElements { get; } =
            new Dictionary<string, List<SummaryReportLogElement>>();

        /// <summary>
        /// Same lookup-or-create step as the section version, keyed by scheme name with ordinal,
        /// case-sensitive comparison.
        /// </summary>
        internal void Add(string schemeName, SummaryReportLogElement element)
        {
            List<SummaryReportLogElement> elements;
            if (!DictLogElements.TryGetValue(schemeName, out elements))
            {
                elements = new List<SummaryReportLogElement>();
                DictLogElements.Add(schemeName, elements);
            }
            elements.Add(element);
        }
    }

    /// <summary>
    /// One entry of the summary report.
    /// </summary>
    public class SummaryReportLogElement
    {
        /// <summary>
        /// Values are set only here; the private setters leave an entry unchanged after creation.
        /// </summary>
        public SummaryReportLogElement(LogOperation operation, SummaryReportLogCategory category, string message)
        {
            Operation = operation;
            Category = category;
            Message = message;
        }

        public LogOperation Operation { get; private set; }

        public SummaryReportLogCategory Category { get; private set; }

        public string Message { get; private set; }
    }
}
