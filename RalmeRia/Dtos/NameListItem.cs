/*
 * Implements IListItem with a single settable display name.
 */
namespace RalmeRia.Dtos
{
    public class NameListItem : IListItem
    {
        public NameListItem(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
