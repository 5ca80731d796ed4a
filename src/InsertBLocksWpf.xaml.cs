/*
 * Code-behind for a WPF window that uses a MainWindowViewModel as the binding source and provides
 * helpers for the category tree it displays. FilterCategories builds a filtered copy of the tree
 * for a search string, and FindParent walks the same tree to locate a node's parent.
 * ExpandAllItems opens or closes the generated TreeViewItem containers, and GenerateNewId produces
 * time-based ids.
 */
using Autodesk.Windows;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TreeViewItem = System.Windows.Controls.TreeViewItem;

namespace TelroVex
{
    /// <summary>
    /// Interaction logic for InsertBLocksWpf.xaml
    /// </summary>
    public partial class InsertBLocksWpf : Window
    {
        /// <summary>
        /// Created once in the constructor and also set as the DataContext, so XAML bindings
        /// resolve against this instance.
        /// </summary>
        private MainWindowViewModel ViewModel;

        public InsertBLocksWpf()
        {
            InitializeComponent();
            this.ViewModel = new MainWindowViewModel();
            // Set after InitializeComponent has loaded the XAML, so every binding it declared
            // picks up the view model.
            this.DataContext = this.ViewModel;
        }

        /// <summary>
        /// Recursive filter. A category whose lowercased name contains searchText is kept with all
        /// its children. Otherwise a copy holding only its matching descendants is added, so the
        /// source tree is not changed. searchText is not lowercased here, so "Door" never matches.
        /// </summary>
        private ObservableCollection<MainWindowViewModel.Category> FilterCategories(ObservableCollection<MainWindowViewModel.Category> categories, string searchText)
        {
            var filteredCategories = new ObservableCollection<MainWindowViewModel.Category>();

            foreach (var category in categories)
            {
                if (category.Name.ToLower().Contains(searchText))
                {
                    filteredCategories.Add(category);
                }
                else
                {
                    // Example: for Furniture > Chairs searched with "chair", Furniture fails,
                    // Chairs matches, and a copy of Furniture holding only Chairs is returned.
                    var filteredChildren = FilterCategories(category.Children, searchText);
                    if (filteredChildren.Count > 0)
                    {
                        var newCategory = new MainWindowViewModel.Category
                        {
                            Id = category.Id,
                            Name = category.Name,
                            ParentId = category.ParentId
                        };

                        foreach (var child in filteredChildren)
                        {
                            newCategory.Children.Add(child);
                        }

                        filteredCategories.Add(newCategory);
                    }
                }
            }

            return filteredCategories;
        }
        /// <summary>
        /// Only direct items of container are visited, and items without a generated container are
        /// skipped. Expanding opens whole subtrees, but collapsing closes only the top level.
        /// </summary>
        private void ExpandAllItems(ItemsControl container, bool expand)
        {
            // Проверяем все элементы контейнера
            foreach (var item in container.Items)
            {
                // Получаем элемент
                var container2 = container.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;

                // Проверяем результат
                if (container2 != null)
                {
                    if (expand)
                    {
                        container2.ExpandSubtree();
                    }
                    else
                    {
                        container2.IsExpanded = false;
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search that returns the first category whose Children contains child, or
        /// null when child is top-level or absent.
        /// </summary>
        private MainWindowViewModel.Category FindParent(ObservableCollection<MainWindowViewModel.Category> categories, MainWindowViewModel.Category child)
        {
            foreach (var category in categories)
            {
                if (category.Children.Contains(child))
                {
                    return category;
                }
                var parent = FindParent(category.Children, child);
                if (parent != null)
                {
                    return parent;
                }
            }
            return null;
        }
        string GenerateNewId()
        {
            // Calls within the same tick return the same id.
            return $"id_{DateTime.Now.Ticks}";
        }

        private void Click_InsertRotate(object sender, RoutedEventArgs e)
        {

        }

        private void Click_Insert(object sender, RoutedEventArgs e)
        {

        }

        private void Click_Cancel(object sender, RoutedEventArgs e)
        {

        }
    }
}
