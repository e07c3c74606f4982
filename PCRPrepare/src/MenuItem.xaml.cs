/*
 * Models a menu tree node whose Items hold child nodes, nestable to any depth.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace PCRPrepare
{
    /// <summary>
    /// 菜单配置
    /// </summary>
    public class MenuItem
    {
        public MenuItem()
        {
            // Items starts empty, not null, so children can be added at once.
            this.Items = new ObservableCollection<MenuItem>();
        }

        public string Title { get; set; }

        public ObservableCollection<MenuItem> Items { get; set; }

    }
}
