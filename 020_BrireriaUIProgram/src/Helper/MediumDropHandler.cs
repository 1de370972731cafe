using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using GongSolutions.Wpf.DragDrop;
using Brireria.UI.Program.DataAccess;
using Brireria.UI.Program.Models;

namespace Brireria.UI.Program.Helper
{
    /// <summary>
    /// Drop target of the media list: files dropped from the explorer are added to the media store
    /// and to AllFileItems, unless an item with the same id is already there.
    /// </summary>
    public class MediumDropHandler : IDropTarget
    {
        public ObservableCollection<WidgetMediaStore> AllFileItems { get; set; }

        public void DragOver(IDropInfo dropInfo)
        {
            dropInfo.Effects = GetFiles(dropInfo) != null ? DragDropEffects.Copy : DragDropEffects.None;
        }

        public void Drop(IDropInfo dropInfo)
        {
            var files = GetFiles(dropInfo);
            if (files == null || AllFileItems == null)
            {
                return;
            }

            foreach (var file in files)
            {
                var item = WidgetMediaStore.CreateByFile(file);
                if (AllFileItems.Any(x => x.GuidStr == item.GuidStr))
                {
                    continue;
                }

                if (MediaStoreManager.GetInstance().AddMediaStore(item))
                {
                    AllFileItems.Insert(0, item);
                }
            }
        }

        private static string[] GetFiles(IDropInfo dropInfo)
        {
            return (dropInfo.Data as IDataObject)?.GetData(DataFormats.FileDrop) as string[];
        }
    }
}
