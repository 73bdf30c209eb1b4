/*
 * A node in a menu tree: header text plus child nodes, which start as an empty collection.
 */
using System.Collections.ObjectModel;

namespace Nordenix.Common.WPF.Models;

public class MenuItemModel
{
    public MenuItemModel()
    {
        SubItems = new ObservableCollection<MenuItemModel>();
    }
    public string Header { get; set; }
    public ObservableCollection<MenuItemModel> SubItems { get; set; }
}
