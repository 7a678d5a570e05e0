namespace PVA.PvDesignTree
{
    /// <summary>
    /// The label and unit of a datasheet parameter, as a value-description row shows them.
    /// </summary>
    public interface IParameterDetail
    {
        string Description { get; }

        string Unit { get; }
    }
}
