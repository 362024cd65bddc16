// Stands in for the host's installation: the main customization file (acad.cuix, in the
// customization library stand-in's own XML) of each release, in its roaming Support folder.
// The older one carries user changes (a new macro and pop menu, a button added to a toolbar and
// to a ribbon panel); the newer one carries what that release shipped new or changed.
using System.IO;

namespace HostInstall
{
    public partial class HostLayout
    {
        // Revisions are "major.minor.user.update"; items shipped before both releases are 23.0.
        const string Shipped = "Revision=\"23.0.0.0\"";
        const string ShippedNew = "Revision=\"25.0.0.0\"";
        const string ByUser = "Revision=\"24.0.1.1\" UserModified=\"true\"";

        partial void AddCustomizationFiles()
        {
            WriteFile(Path.Combine(Older.RoamingDir, "Support", "acad.cuix"), CustomizationFile(false));
            WriteFile(Path.Combine(Newer.RoamingDir, "Support", "acad.cuix"), CustomizationFile(true));
        }

        /// <summary>The main customization file of the newer release, or of the older one with the user's changes.</summary>
        static string CustomizationFile(bool newer)
        {
            return $@"<?xml version=""1.0"" encoding=""utf-8""?>
<CustomizationSection>
  <MenuGroup Name=""ACAD"">
    <PartialCuiFiles />
    <MenuMacros>
      <MenuMacro UID=""MM_OPEN"" {Shipped} Name=""Open"" Command=""^C^C_open"" />
      <MenuMacro UID=""MM_LINE"" {Shipped} Name=""Line"" Command=""^C^C_line"" />
      <MenuMacro UID=""MM_CIRCLE"" {Shipped} Name=""Circle"" Command=""^C^C_circle"" />
      <MenuMacro UID=""MM_COPY"" {Shipped} Name=""Copy"" Command=""^C^C_copy"" />{(newer ? $@"
      <MenuMacro UID=""MM_MOVE"" {ShippedNew} Name=""Move"" Command=""^C^C_move"" />
      <MenuMacro UID=""MM_ZOOM"" {ShippedNew} Name=""Zoom"" Command=""'_zoom"" />" : $@"
      <MenuMacro UID=""MM_USER_HATCHX"" {ByUser} Name=""Cross hatch"" Command=""^C^C_hatch;ansi37"" />")}
    </MenuMacros>
    <PopMenus>
      <PopMenu UID=""POP_FILE"" {Shipped} Name=""File"" Alias=""POP1"">
        {(newer ? $@"<PopMenuItem UID=""PMI_OPEN"" {ShippedNew} Name=""Open..."" MacroID=""MM_OPEN"" />"
                : $@"<PopMenuItem UID=""PMI_OPEN"" {Shipped} Name=""Open"" MacroID=""MM_OPEN"" />")}
      </PopMenu>
      <PopMenu UID=""POP_DRAW"" {Shipped} Name=""Draw"" Alias=""POP2"">
        <PopMenuItem UID=""PMI_LINE"" {Shipped} Name=""Line"" MacroID=""MM_LINE"" />
        <PopMenuItem UID=""PMI_CIRCLE"" {Shipped} Name=""Circle"" MacroID=""MM_CIRCLE"" />
      </PopMenu>{(newer ? "" : $@"
      <PopMenu UID=""POP_USER_TOOLS"" {ByUser} Name=""My Tools"" Alias=""POP_MYTOOLS"">
        <PopMenuItem UID=""PMI_USER_HATCHX"" {ByUser} Name=""Cross hatch"" MacroID=""MM_USER_HATCHX"" />
      </PopMenu>")}
    </PopMenus>
    <Toolbars>
      <Toolbar UID=""TB_DRAW"" {(newer ? Shipped : ByUser)} Name=""Draw"" Alias=""Draw"">
        <ToolbarButton UID=""TBB_LINE"" {Shipped} Name=""Line"" MacroID=""MM_LINE"" />
        <ToolbarButton UID=""TBB_CIRCLE"" {Shipped} Name=""Circle"" MacroID=""MM_CIRCLE"" />{(newer ? "" : $@"
        <ToolbarButton UID=""TBB_USER_HATCHX"" {ByUser} Name=""Cross hatch"" MacroID=""MM_USER_HATCHX"" />")}
      </Toolbar>
      <Toolbar UID=""TB_MODIFY"" {(newer ? ShippedNew : Shipped)} Name=""Modify"" Alias=""Modify"">
        <ToolbarButton UID=""TBB_COPY"" {Shipped} Name=""Copy"" MacroID=""MM_COPY"" />{(newer ? $@"
        <ToolbarButton UID=""TBB_MOVE"" {ShippedNew} Name=""Move"" MacroID=""MM_MOVE"" />" : "")}
      </Toolbar>{(newer ? $@"
      <Toolbar UID=""TB_VIEW"" {ShippedNew} Name=""View"" Alias=""View"">
        <ToolbarButton UID=""TBB_ZOOM"" {ShippedNew} Name=""Zoom"" MacroID=""MM_ZOOM"" />
      </Toolbar>" : "")}
    </Toolbars>
    <RibbonRoot>
      <RibbonPanelSources>
        <RibbonPanelSource UID=""RBN_PNL_DRAW"" {(newer ? Shipped : ByUser)} Text=""Draw"">
          <RibbonRow UID=""RBN_ROW_DRAW"" {(newer ? Shipped : ByUser)}>
            <RibbonCommandButton UID=""RBN_BTN_LINE"" {Shipped} Text=""Line"" MacroID=""MM_LINE"" />
            <RibbonCommandButton UID=""RBN_BTN_CIRCLE"" {Shipped} Text=""Circle"" MacroID=""MM_CIRCLE"" />{(newer ? "" : $@"
            <RibbonCommandButton UID=""RBN_BTN_USER_HATCHX"" {ByUser} Text=""Cross hatch"" MacroID=""MM_USER_HATCHX"" />")}
          </RibbonRow>
        </RibbonPanelSource>
        <RibbonPanelSource UID=""RBN_PNL_MODIFY"" {Shipped} Text=""Modify"">
          <RibbonRow UID=""RBN_ROW_MODIFY"" {Shipped}>
            <RibbonCommandButton UID=""RBN_BTN_COPY"" {Shipped} Text=""Copy"" MacroID=""MM_COPY"" />
          </RibbonRow>
        </RibbonPanelSource>{(newer ? $@"
        <RibbonPanelSource UID=""RBN_PNL_VIEW"" {ShippedNew} Text=""View"">
          <RibbonRow UID=""RBN_ROW_VIEW"" {ShippedNew}>
            <RibbonCommandButton UID=""RBN_BTN_ZOOM"" {ShippedNew} Text=""Zoom"" MacroID=""MM_ZOOM"" />
          </RibbonRow>
        </RibbonPanelSource>" : "")}
      </RibbonPanelSources>
      <RibbonTabSources>
        <RibbonTabSource UID=""RBN_TAB_HOME"" {(newer ? ShippedNew : Shipped)} Text=""Home"">
          <RibbonPanelSourceReference UID=""RBN_REF_HOME_DRAW"" {Shipped} PanelId=""RBN_PNL_DRAW"" />
          <RibbonPanelSourceReference UID=""RBN_REF_HOME_MODIFY"" {Shipped} PanelId=""RBN_PNL_MODIFY"" />{(newer ? $@"
          <RibbonPanelSourceReference UID=""RBN_REF_HOME_VIEW"" {ShippedNew} PanelId=""RBN_PNL_VIEW"" />" : "")}
        </RibbonTabSource>
      </RibbonTabSources>
      <RibbonTabSelectors />
    </RibbonRoot>
    <Workspaces>
      <Workspace UID=""WS_DRAFTING"" {Shipped} Name=""Drafting"">
        <WSRibbonRoot {Shipped}>
          <WSRibbonTabSourceReference {Shipped} TabId=""RBN_TAB_HOME"">
            <WSRibbonPanelSourceReference {Shipped} PanelId=""RBN_PNL_DRAW"" />
            <WSRibbonPanelSourceReference {Shipped} PanelId=""RBN_PNL_MODIFY"" />
          </WSRibbonTabSourceReference>
        </WSRibbonRoot>
      </Workspace>
    </Workspaces>
  </MenuGroup>
</CustomizationSection>
";
        }
    }
}
