/*
 * Pairs a display name and an optional description with a navigation identifier, which is set only
 * by a constructor.
 */
namespace RalmeRia.ViewModels
{
    public class NavigationItemViewModel
    {
        public string Name { get; set; }

        public string Description { get; set;  }

        public string NavigationIdentifier { get; }

        /// <summary>
        /// Description stays null when this constructor is used.
        /// </summary>
        public NavigationItemViewModel(string name, string navigationIdentifier)
        {
            Name = name;
            NavigationIdentifier = navigationIdentifier;
        }

        public NavigationItemViewModel(string name, string description, string navigationIdentifier) : this(name, navigationIdentifier)
        {
            Description = description;
        }
    }
}
