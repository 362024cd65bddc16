namespace Autodesk.AutoCAD.ValraTro
{
    /// <summary>
    /// Category of a migrated file, indicates how it is used.
    /// </summary>
    public enum CategoryType
    {
        INTERFACE = 0,
        SETTINGS = 1,
        CONTENT = 2,
    }
}
