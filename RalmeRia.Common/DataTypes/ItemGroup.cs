using System;
using System.Collections.ObjectModel;

namespace RalmeRia.Common.DataTypes
{
    /// <summary>
    /// An observable collection with a name, for grouped list display. A null name throws.
    /// </summary>
    public class ItemGroup<Item> : ObservableCollection<Item>
    {
        public ItemGroup(string groupName)
        {
            GroupName = groupName ?? throw new ArgumentNullException(nameof(groupName));
        }

        /// <summary>
        /// Gets the name of the group.
        /// </summary>
        /// <value>The name of the group.</value>
        public string GroupName { get; private set; }
    }
}
