/*
 * Startup environment for the migration launchers. On top of the base environment it enables
 * visual styles, registers customization host services bound to itself, and creates the migration
 * logger, whose summary-report XML logger is also exposed on its own. BuildEnvironment must run
 * before Logger or SummaryReportXMLLogger are read, because both stay null until then.
 */
using System.Windows.Forms;
using Autodesk.AutoCAD.CustomMigrator;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.ValraTro.Properties;

namespace Autodesk.AutoCAD.ValraTro
{
    public class MigrationStartupEnvironment : MutexStartupEnvironment
    {
        public MigrationStartupEnvironment()
        {
            Migrator = new Migrator();
            VertManager = VerticalMigratorManager.GetManager();
        }

        public FileLogger Logger { get; set; }
        public XmlLogger SummaryReportXMLLogger { get; set; }

        public const string MIGRATION_DATA_FILE = "MigrationDataFile.xml";
        public const string MIGRATION_PROFILES_FILE = "ValraTro.xml";

        public VerticalMigratorManager VertManager { get; private set; }

        public Migrator Migrator { get; private set; }

        public override void BuildEnvironment()
        {
            base.BuildEnvironment();

            Application.EnableVisualStyles();
            // This sets a static on CustomizationSection, shared by the whole process; Main's
            // final cleanup sets it back to null before its collection step.
            Autodesk.AutoCAD.Customization.CustomizationSection.HostServices = new CustomizationHostServices(this);
            
            Logger = new MigrationLogger(MigrationFolder);
            SummaryReportXMLLogger = (Logger as MigrationLogger).SummaryReportLogger;
        }
    }
}
