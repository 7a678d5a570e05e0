namespace PVA.PvDesignTree
{
    /// <summary>
    /// Where a picker takes its equipment from: the catalogue (the picker's first mode) or a custom
    /// file.
    /// </summary>
    public enum ManufacturerModeType
    {
        Factory,
        Custom
    }
}
