/*
 * Generic UI element migrator set up for updates. It keeps revisions and counts a source item as
 * user-modified only when the item has a revision with an UpdateVersion above zero.
 */
using Autodesk.AutoCAD.Customization;

namespace Autodesk.AutoCAD.ValraTro
{
    class UpdateUIElementMigrator : GenericUIElementMigrator
    {
        public UpdateUIElementMigrator(CustomizationSection sourceCUIx,
            CustomizationSection targetCUIx,
            Autodesk.AutoCAD.CustomMigrator.IFileLog logger)
            : base(sourceCUIx, targetCUIx, logger)
        {
            RetainRevision = true;
            ForUpdate = true;
        }

        protected override bool IsUserModified(CustomizationElement sourceItem)
        {
            // A null revision and an UpdateVersion of 0 both give false.
            return sourceItem.Revision != null
                && sourceItem.Revision.UpdateVersion > 0;
        }
    }

}
