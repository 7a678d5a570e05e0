namespace KivaCore
{
    /// <summary>
    /// How the array navigator names the nodes of a design: numbered, or with a letter as index.
    /// A design that names none gets Number.
    /// </summary>
    public enum ArrayNavigatorNamingConventionType
    {
        Number,
        Index
    }
}
