using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml;

namespace TelroVex
{
    /// <summary>
    /// View model of the WPF insert window (InsertBLocksWpf): the catalogue's category tree.
    /// Categories come from //category_list/category in Globals.xmlEquipment; the root categories
    /// are those whose parent_id is "null", and every other category hangs under the category
    /// whose id its parent_id names.
    /// </summary>
    public class MainWindowViewModel : INotifyPropertyChanged
    {
        public class Category
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string ParentId { get; set; }
            public ObservableCollection<Category> Children { get; set; } = new ObservableCollection<Category>();
        }

        private ObservableCollection<Category> categories = new ObservableCollection<Category>();

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<Category> Categories
        {
            get { return categories; }
            set
            {
                categories = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Categories)));
            }
        }

        public MainWindowViewModel()
        {
            XmlNode list = Globals.xmlEquipment.SelectSingleNode("//category_list");
            if (list == null)
                return;
            foreach (XmlNode node in list.SelectNodes("category[@parent_id='null']"))
            {
                Categories.Add(LoadCategory(list, node));
            }
        }

        private static Category LoadCategory(XmlNode list, XmlNode node)
        {
            Category category = new Category
            {
                Id = XmlUtils.GetAttributValue(node, "id", ""),
                Name = XmlUtils.GetAttributValue(node, "name", ""),
                ParentId = XmlUtils.GetAttributValue(node, "parent_id", "")
            };
            // A category that names itself as its parent would recurse without end, so it is not
            // taken as its own child.
            foreach (XmlNode child in list.SelectNodes("category[@parent_id='" + category.Id + "']"))
            {
                if (child != node)
                    category.Children.Add(LoadCategory(list, child));
            }
            return category;
        }
    }
}
