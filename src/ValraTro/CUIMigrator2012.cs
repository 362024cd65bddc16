using Autodesk.AutoCAD.CustomMigrator;
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Customization;
using System.Runtime.CompilerServices;

namespace Autodesk.AutoCAD.ValraTro
{
    public abstract class AbstractCUIMigrator
    {
        /// <summary>
        /// helper to log message.
        /// </summary>
        protected CUIMigrationLogHelper LogHelper
        {
            get;
            set;
        }

        protected CustomizationSection SourceCS
        {
            get;
            set;
        }

        protected CustomizationSection TargetCS
        {
            get;
            set;
        }

        /// <summary>
        /// During migration, we will generate cui items (like rectangularpopmenu,
        /// workspace) we need, but we will make their id invalid and unique. They
        /// won't show in target cui file in the same variable, but they will affect target CUIX UI
        /// , and target CUIX's UIDTable.
        /// After the whole migration we should revert back target CUIX UID table to the saved.
        /// We need this field to record the generated IDs in of the current migration
        /// so we can treat them specially.
        /// *** PLEASE ENSURE TO RESET THIS FIELD BEFORE REAL MIGRATION! IT WILL IMPACT SOME RESULT!***
        /// </summary>
         protected  List<string> GeneratedNewUIDs
         {
             get;
             set;
         }

        /// <summary>
        /// Get or set value to indicate if retaining the revision numbers when migrating.
        /// </summary>
        public bool RetainRevision
        {
            get;
            set;
        }

        /// <summary>
        /// Get or set value to indicate if for update.
        /// </summary>
        public bool ForUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// Get or set value to indicate if should preserve target element id when migrating.
        /// </summary>
        protected bool PreserveTargetElementID
        {
            get;
            set;
        }

        /// <summary>
        /// Create object
        /// </summary>
        /// <param name="sourceCS">Source customization section</param>
        /// <param name="targetCS">Target customization section</param>
        /// <param name="logger">Logging file object.</param>
        public AbstractCUIMigrator(CustomizationSection sourceCS, CustomizationSection targetCS, IFileLog logger)
        {
            SourceCS = sourceCS;
            TargetCS = targetCS;
            LogHelper = new CUIMigrationLogHelper(logger);
            GeneratedNewUIDs = new List<string>();
            // With a null target section no handler is attached and GeneratedNewUIDs stays empty
            // for the life of this object.
            if (targetCS != null)
            {
                // Every UID the target table generates after construction is recorded, including
                // ones made by other migrators sharing this section, so a target item carrying
                // such an ID is never mistaken for the original of a source item.
                targetCS.UIDTable.OnNewUIDGenerated += (object item, string id) => {
                    GeneratedNewUIDs.Add(id);
                };
            }
        }

        /// <summary>
        /// Check if item can be migrated to target cuix.
        /// </summary>
        protected bool HasValidMacroReferenceInTarget(CustomizationElement item)
        {
            // Only items that reference a macro are checked; an item with no macro reference, or a
            // null MacroID, always passes.
            IReference macroReference = item as IReference;
            if (macroReference != null
                && macroReference.MacroID != null
                && TargetCS.FindMenuMacro(macroReference.MacroID) == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Find item in target customization section by element id.
        /// </summary>
        protected virtual CustomizationElement FindItemInTarget(string elementID)
        {
            return TargetCS.getMenuObj(elementID) as CustomizationElement;
        }

        /// <summary>
        /// Find item in source customization section by element id.
        /// </summary>
        protected bool SourceItemExists(string elementID)
        {
            return SourceCS.getMenuObj(elementID) != null;
        }


        /// <summary>
        /// Returns target items that are newer than the source release, keyed by their position in
        /// the target collection, each with a location relative to a source item so they can be
        /// reinserted after the container is replaced.
        /// </summary>
        protected SortedList FindNewItems(CustomizationCollection sourceCollection, CustomizationCollection targetCollection)
        {
            SortedList custElementsInsertOrder = new SortedList();

            foreach (CustomizationElement item in targetCollection)
            {
                // A negative index means the source collection has no item with this ID.
                int sourceIndex = sourceCollection.IndexOf(item.ElementID);
                if (IsInHouseSWDModified(item))
                {
                    CustElementLocation loc = new CustElementLocation(item);
                    //new item can be inserted directly after item with id:
                    int newItemPosition = -1;
                    // Items without an ID can only be found by reference, so the lookup falls back
                    // to the element itself.
                    if (!string.IsNullOrEmpty(item.ElementID))
                    {
                        newItemPosition = targetCollection.IndexOf(item.ElementID);
                    }
                    else
                    {
                        newItemPosition = targetCollection.IndexOf(item);
                    }
                    //find position for T collection to compare
                    if (sourceIndex < 0)
                    //source collection doesn't include this item, it can be in various
                    //situations:
                    //1. this is new item of T and user add new item.
                    //2. this is user item which has extended dependency item in S
                    //   but target collection is not up to date which miss this dependency item.
                    {
                        CustomizationElement targetPrevItem = null;
                        int lookBackIndex = 0;
                        // Walks back through earlier target siblings until one is found that also
                        // exists in the source, counting the steps taken. For example, a new item
                        // at target position 5 whose previous sibling at 4 is in source at 2 gets
                        // insertAfter = source[2] and offset 1.
                        while (sourceIndex < 0)
                        {
                            lookBackIndex++;
                            //to be sure we will not visit out of range
                            //of the collection
                            if (newItemPosition - lookBackIndex < 0)
                                break;

                            targetPrevItem = targetCollection[newItemPosition - lookBackIndex];
                            if (targetPrevItem != null && targetPrevItem.ElementID != null)
                            {
                                //looking back make item tend to locate in front of its prev sibling
                                //which may cause new added item mixup with existing dependency item.
                                //i.e. elements starting with position:
                                //007 - Modify toolbar cui, add set2 after set1
                                //008 - Modify OOTB, Add Set2To1Dependency, Set1To2Dependency, Set2To3Dependency after Set1To2Dependency
                                //009 - Modify toolbar cui: The toolbars aren't up to date, no dependencies are included in toolbar, so try to apply Set2To1Dependency itemCUI to it
                                //010 - End migration and create output
                                //011 - End migration and create output
                                //012 - Create delta cui: Now compare OOTB with output CUI
                                //This will cause Set2To1Dependency extra action in OOTB, because it believe 
                                //007 Set2 inserts after set1 while 008 Set2To1Dependency inserts before set1.
                                //To avoid the bug, we should store the 'reference' item which has sourceIndex > 0,
                                //plus offset, so GenerateCustomizationMigrateResult action will use the stored
                                //reference to compare the item instead of compare the looking back item.
                                sourceIndex = sourceCollection.IndexOf(targetPrevItem.ElementID);
                            }
                        }
                        //new item found in source, use the source item and offset:
                        if (sourceIndex > -1)
                        {
                            // Stores the source anchor and the distance to it rather than the
                            // looked-back target item, so placement is computed against the
                            // rebuilt container.
                            loc.insertAfter = sourceCollection[sourceIndex];
                            loc.offset = lookBackIndex;
                        }
                        else
                        {
                            //sourceIndex less than 0 means:
                            //it can also couldn't find item in source even if looking
                            //back to index 0. now we 'hope' it means user add new item
                            //in target customization file.
                            loc.offset = newItemPosition;
                        }
                    }
                    else
                    {
                        //it's user item existed both in both S and T, then add it directly for comparison
                        //in order to avoid to revert user change by design.
                        loc.offset = 0;
                    }
                    // SortedList.Add throws ArgumentException on a duplicate key; the first
                    // location recorded for a position is kept.
                    try
                    {
                        //sorted by targetindex for migration of T files
                        custElementsInsertOrder.Add(newItemPosition, loc);
                    }
                    catch (ArgumentException)
                    {
                        //Same item has existed. It's not supposed to occur, but just in case.
                        //ignore
                    }
                }
            }
            // Iterating the SortedList yields locations in ascending target position, so earlier
            // insertions are in place before later ones are offset from them.
            return custElementsInsertOrder;

        }

        /// <summary>
        /// Check if source item is modified by user operation in S customization file.
        /// </summary>
        /// <param name="sourceItem"></param>
        /// <returns></returns>
        protected virtual bool IsUserModified(CustomizationElement sourceItem)
        {
            return sourceItem.UserModified();
        }

        /// <summary>
        /// Check if target item is modified by inhouse operation like SWD.
        /// The target item will be treated as in house created item
        /// if it's revision number is newer than a specific value.
        /// </summary>
        protected virtual bool IsInHouseSWDModified(CustomizationElement targetItem)
        {
            // Without a running release-to-release migrator there is no source version to compare
            // against, so no target item counts as in-house modified.
            if(ReleaseToReleaseMigrator._theR2RMigrator == null
                || ReleaseToReleaseMigrator._theR2RMigrator.Migrator == null) {
                return false;
            }

            //ads file can be migrated out from c:\program files (64bit)\common files\autodesk shared\customization\installation,
            //and may lost some attributes about revision.
            //so here considering the revision might be assgined to some value at the beging of new version.
            return targetItem.ModifiedRevision > ReleaseToReleaseMigrator._theR2RMigrator.Migrator.SourceProdInfo.Version;
        }

        protected virtual void MigrateCollection(ICollectionAdaptor sourceCollection,
            ICollectionAdaptor targetCollection)
        {
            LogHelper.LogMessage("Start migrating a collection of items.");
            
            foreach (CustomizationElement item in sourceCollection)
            {
                LogHelper.LogMessage("Processing source Item[{0}].", item.ElementID);
                // Subclasses use this to skip items, such as sub-items already deep cloned with a
                // parent.
                if (!ValidateSourceItem(item))
                {
                    LogHelper.LogMessage("Validating source Item[{0}] failed and this item is skipt.", item.ElementID);
                    continue;
                }
                //Found element with same id in target, but may not be the same type.
                CustomizationElement targetItem = FindItemInTarget(item.ElementID);
                //the element we treat it as original is not the same with a
                //newly created hash. so it can only be user modified but
                //is not the one it should be.
                //compare types to guarantee we found right one.
                if (targetItem != null 
                    && !targetItem.IsSameTypeAs(item))
                {
                    LogHelper.LogMessage("The source Item[{0}] and targetItem[{1}] don't have the same type: {2}, {3}."
                        + "The target item is not the one we expected. Set target item to null.",
                        item.ElementID, targetItem.ElementID, item.GetType().Name, targetItem.GetType().Name);
                    targetItem = null;
                }
                //Extra check:
                //current created item got the same id with old item because old one
                //was "deleted" by the migrator previously used same hash to regenerate id
                //since current migrator will also regenerate a new hash.
                if (targetItem != null 
                    && GeneratedNewUIDs.Contains(targetItem.ElementID))
                {
                    LogHelper.LogMessage("The target Item[{0}] are generated by us, " + 
                        "so it is not the one we expected. Set target item to null.",
                        targetItem.ElementID);
                    targetItem = null;
                }
                if (targetItem == null)
                {
                    //graph disappear only if it's modified by user.
                    //but independent dependency item user isn't modified by user, so we leave it out.
                    if (IsUserModified(item))
                    {
                        LogHelper.LogMessage("Target Item[{0}] wasn't found.", item.ElementID);
                        // Clone each customization element
                        // When add the customization element, use the sameId
                        DeepCopySourceItem(item, null, targetCollection);
                    }

                    continue;
                }
                //found the item in target and is same type
                if (!MigUtil.Verify( item.IsSameTypeAs(targetItem) ))
                {
                    LogHelper.LogMessage("The source Item[{0}] and targetItem[{1}] don't have the same type: {2}, {3}.Skip the source item.",
                        item.ElementID, targetItem.ElementID, item.GetType().Name, targetItem.GetType().Name);
                    continue;
                }
                
                // Containers are always passed on, because even an unmodified container may hold
                // modified children.
                if (item.IsContainer())
                {
                    LogHelper.LogMessage("Source container[{0}] is modified by user, so migrate it with the target container[{1}].",
                        item.ElementID, targetItem.ElementID);
                    MigrateContainer(item, targetItem);
                }
                else
                {
                    if (IsUserModified(item))
                    {
                        LogHelper.LogMessage("Source Item[{0}] is modified by user, so migrate it with the target item[{1}].",
                            item.ElementID, targetItem.ElementID);
                        MigrateSingleItem(item, targetItem);
                    }
                }
            }
        }

        protected virtual bool ValidateSourceItem(CustomizationElement sourceItem)
        {
            return true;
        }

        // Copy the revision of the source to the target
        private void CopyVersion(CustomizationElement source, CustomizationElement target)
        {
            // When RetainRevision is off, the target keeps its own revision numbers.
            if (RetainRevision)
            {
                target.Revision.SerializedMajorVersion = source.Revision.MajorVersion;
                target.Revision.SerializedMinorVersion = source.Revision.MinorVersion;
                target.Revision.SerializedUserVersion = source.Revision.UserVersion;
                target.Revision.SerializedUpdateVersion = source.Revision.UpdateVersion;
            }
        }

        /// <summary>
        /// A user-modified container replaces the target's contents wholesale and then reinserts
        /// vendor-added items; an unmodified one is merged child by child.
        /// </summary>
        protected virtual void MigrateContainer(CustomizationElement sourceItem, CustomizationElement targetItem)
        {
            int index = -1;
            CustomizationCollection sourceContainer = sourceItem.AsContainer();
            CustomizationCollection targetContainer = targetItem.AsContainer();

            //ignore revision while compare item modificated or not.
            if (IsUserModified(sourceItem))
            {
                //record new items user created in file T but not in file S:
                SortedList custElementsInsertOrder = FindNewItems(sourceContainer, targetContainer);

                //replace all the items in the container with source's ones
                targetItem.PreserveTargetElementID = PreserveTargetElementID;
                // Replace is called before the children are re-added below, and newer target items
                // are captured beforehand so they are not lost.
                targetItem.Replace(sourceItem);
                CopyVersion(sourceItem, targetItem);

                foreach (CustomizationElement item in sourceContainer)
                {
                    // Children whose macro is absent from the target are dropped.
                    if (HasValidMacroReferenceInTarget(item))
                    {
                        if (item.IsRibbonItem())
                        {
                            // To support custom RibbonItems clone the source item
                            // and set source's RibbonPanelSourceReference.PanelId as reference only in case of 
                            // element id is preserved (for example when we perform single file migration)
                            RibbonItem itemToAdd = item.AsRibbonItem().MigrateClone(targetItem, true);
                            if (itemToAdd is RibbonPanelSourceReference && PreserveTargetElementID)
                            {
                                var panSrcRefToAdd = itemToAdd as RibbonPanelSourceReference;
                                // With preserved IDs the panel reference must point to the ID the
                                // panel has in the target, not its source ID.
                                panSrcRefToAdd.PanelId = GetMappingNewElementID(panSrcRefToAdd.PanelId);
                                itemToAdd = panSrcRefToAdd;
                            }

                            targetContainer.Add(itemToAdd);
                        }
                        else
                        {
                            targetContainer.Add(item);
                        }
                    }
                }

                //migrate item user created:
                if (custElementsInsertOrder.Count > 0)
                {
                    foreach (DictionaryEntry entry in custElementsInsertOrder)
                    {
                        CustElementLocation customizationElementLocation = entry.Value as CustElementLocation;
                        if (customizationElementLocation != null)
                        {
                            // Test if there is an existing element in the target CUIx to replace the new instance
                            index = targetContainer.IndexOf(customizationElementLocation.CustElement.ElementID);
                            if (index > -1)
                            {
                                CustomizationElement oldCustElement = targetContainer[index];
                                //replace item is newer should not make effect. we should preserve the item who's newer.
                                if(oldCustElement.UserModified() == false) {
                                    targetContainer.Replace(oldCustElement, customizationElementLocation.CustElement);
                                    CopyVersion(oldCustElement, customizationElementLocation.CustElement);
                                }
                            }
                            else
                            {
                                if (customizationElementLocation.insertAfter == null)
                                {
                                    //insert before first item, as no id available.
                                    index = customizationElementLocation.offset;
                                }
                                else
                                {
                                    //ATTENTION:
                                    //this call will give out wrong index when called as
                                    //ICollectionAdaptor.IndexOf(CustomizationElement) 
                                    //because that extended collection contains UI-only items.
                                    //but we don't care about it here.
                                    index = targetContainer.IndexOf(customizationElementLocation.insertAfter.ElementID);
                                    index += customizationElementLocation.offset;
                                }
                                //migrate item to ideal place
                                //ensure index will not be out of range
                                index = Math.Max(0, Math.Min(index, targetContainer.Count));
                                targetContainer.Insert(index, customizationElementLocation.CustElement);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (CustomizationElement item in sourceContainer)
                {
                    if (!HasValidMacroReferenceInTarget(item))
                        continue;
                    CustomizationElement targetItemToAdd = FindItemInTarget(item.ElementID);
                    if (targetItemToAdd != null
                    && !MigUtil.Verify(targetItemToAdd.IsSameTypeAs(item)))
                    {
                        LogHelper.LogMessage("The source Item[{0}] and target Item[{1}] don't have the same type: {2}, {3}."
                            + "The target item is not the one we expected. Set it to null.",
                            item.ElementID, targetItemToAdd.ElementID, item.GetType().Name, targetItemToAdd.GetType().Name);
                        targetItemToAdd = null;
                    }

                    if (targetItemToAdd != null)
                    {
                        if (IsUserModified(item))
                        {
                            targetItemToAdd.PreserveTargetElementID = PreserveTargetElementID;
                            targetContainer.Replace(targetItemToAdd, item);
                            CopyVersion(item, targetItemToAdd);
                        }

                        // Replace may have moved the item out of this container; a user-modified
                        // item is then reinserted at its source position after removal from its
                        // current parent.
                        if (!targetContainer.Contains(targetItemToAdd) && IsUserModified(item))
                        {
                            index = sourceContainer.IndexOf(item.ElementID);
                            // A source index past the end of the target container clamps to Count,
                            // which appends.
                            index = Math.Max(0, Math.Min(index, targetContainer.Count));

                            // move the targetItemToAdd to the location in the container

                            ICustomizationContainer itemToAddParentContainer = targetItemToAdd.Parent as ICustomizationContainer;
                            if (itemToAddParentContainer != null)
                            {
                                itemToAddParentContainer.ContainerCollection.Remove(targetItemToAdd);
                                targetContainer.Insert(index, item);
                            }
                        }
                    }
                    else
                    {
                        //CustomText || UserCustomizationcontainer without elementID
                        //or item don't belong to OOTB file
                        if (item.ElementID != null 
                            && IsUserModified(item))
                        {   
                            index = sourceContainer.IndexOf(item.ElementID);
                            index = Math.Max(0, Math.Min(index, targetContainer.Count));
                            targetContainer.Insert(index, item);
                        }
                    }

                }

                // Remove the elements from the target container that don't exist in the source container
                // This is true only if the target collection has the same ID as the source collection
                if (!ForUpdate)
                {
                    List<CustomizationElement> itemsToBeRemoved = new List<CustomizationElement>();
                    for (int i = 0; i < targetContainer.Count; i++)
                    {
                        CustomizationElement targetChild = targetContainer[i];
                        if (targetChild.ElementID != null)
                        {
                            string currentTargetItemID = targetChild.ElementID;
                            if (PreserveTargetElementID)
                            {
                                // if we preserve target's ids, no item will have the same id in the source collection
                                // so compare against the id of the item in the source if such exist
                                currentTargetItemID = GetMappingOldElementID(targetChild.ElementID);
                            }

                            // Items newer than the source release are kept even though the source
                            // lacks them.
                            if (sourceContainer.IndexOf(currentTargetItemID) < 0
                                && !IsInHouseSWDModified(targetChild))
                            {
                                itemsToBeRemoved.Add(targetContainer[i]);
                            }
                        }
                    }

                    // Removal happens in a second pass so that indexes are not shifted during the
                    // scan above.
                    foreach (CustomizationElement custElem in itemsToBeRemoved)
                    {
                        int pos = targetContainer.IndexOf(custElem.ElementID);
                        if (pos >= 0)
                            targetContainer.RemoveAt(pos);
                    }
                }
            }
        }

        protected virtual void MigrateSingleItem(CustomizationElement sourceItem, CustomizationElement targetItem)
        {
            if (sourceItem.UserModified())
            {
                targetItem.PreserveTargetElementID = PreserveTargetElementID;
                targetItem.Replace(sourceItem);
                CopyVersion(sourceItem, targetItem);
                LogHelper.LogMessage("Target item[{0}]'s properties are replaced by the source item[{1}]'s properties.",
                    targetItem.ElementID, sourceItem.ElementID);
            }
        }

        protected virtual CustomizationElement DeepCopySourceItem(CustomizationElement sourceItem, CustomizationElement insertBefore, ICollectionAdaptor targetContainer)
        {
            // The clone action is passed by reference, so Clone may change it.
            ContainerCloneAction action = ContainerCloneAction.NextInstanceWillOverrideItem;
            CustomizationElement clonedElement = targetContainer.Clone(sourceItem, insertBefore, ref action);

            //Remove this ID form GeneratedNewUIDs since we will restore it back to source element ID
            if (GeneratedNewUIDs.Contains(clonedElement.ElementID))
            {
                GeneratedNewUIDs.Remove(clonedElement.ElementID);
            }
            // When the item failed to be added to target's TargetCS.UIDTabel, it gets an invalid and different element ID. 
            // In some place we couldn't calculate new appearenece by HashCode on element id.
            clonedElement.ElementID = sourceItem.ElementID;
            GeneratedNewUIDs.Add(clonedElement.ElementID);

            // Copy the version from the source item to the cloned item
            CopyVersion(sourceItem, clonedElement);
            

            LogHelper.LogMessage("Source Item[{0}] is deep cloned and copied to target container and the ID is [{1}].", sourceItem.ElementID, clonedElement.ElementID);

            return clonedElement;
        }

        /// <summary>
        /// Helper method to get the element id that is mapped by the provided new element id.
        /// </summary>
        /// <param name="sMappedNewId"></param>
        /// <returns></returns>
        protected virtual string GetMappingOldElementID(string sMappedNewId)
        {
            // Identity mapping by default; subclasses that preserve target IDs override both
            // mapping methods.
            return sMappedNewId;
        }

        /// <summary>
        /// Helper method to get the element id that is mapped by the provided old element id.
        /// </summary>
        /// <param name="sMappedOldId"></param>
        /// <returns></returns>
        protected virtual string GetMappingNewElementID(string sMappedOldId)
        {
            return sMappedOldId;
        }
    }

    internal class GenericUIElementMigrator : AbstractCUIMigrator
    {
        public GenericUIElementMigrator(CustomizationSection sourceCUIx, CustomizationSection targetCUIx, IFileLog logger) 
            : base (sourceCUIx, targetCUIx, logger)
        {
        }

        public void Migrate(MenuGroupItemsCollection sourceCollection, MenuGroupItemsCollection targetCollection)
        {
            MigrateCollection(sourceCollection.ToAdaptor(), targetCollection.ToAdaptor());
        }
    }
}
