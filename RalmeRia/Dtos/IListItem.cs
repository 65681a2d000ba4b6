namespace RalmeRia.Dtos
{
    /// <summary>
    /// An entry of the service list, shown by its name.
    /// </summary>
    public interface IListItem
    {
        string Name { get; }
    }
}
