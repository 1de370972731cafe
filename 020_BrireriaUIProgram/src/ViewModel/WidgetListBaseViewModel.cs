/*
 * Holds a list of draggable items and a MediumDragHandler for a view to bind to; replacing either
 * of them raises a property change notification.
 */
using GongSolutions.Wpf.DragDrop;
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.DB;
using Brireria.Base.Log;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils;
using Brireria.Base.Utils.Helper;
using Brireria.Base.Utils.Models.Enum;
using Brireria.Bll;
using Brireria.Core.Program.Model.Data;
using Brireria.Core.Program.Models.Enums;
using Brireria.UI.Program.DataAccess;
using Brireria.UI.Program.Helper;
using Brireria.UI.Program.Models;
using Brireria.UI.Program.ViewModel.RightProperty;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Timers;
using System.Windows;
using System.Windows.Threading;

namespace Brireria.UI.Program.ViewModel
{
    public class WidgetListBaseViewModel : ViewModelBase
    {
        private MediumDragHandler _mediumDragHandler;
        private ObservableCollection<DragItemData> widgetItems;
        public MediumDragHandler MediumDragHandler
        {
            get => _mediumDragHandler;
            set
            {
                _mediumDragHandler = value;
                RaisePropertyChanged(nameof(MediumDragHandler));
            }
        }

        public ObservableCollection<DragItemData> WidgetItems
        {
            get => widgetItems;
            set
            {
                widgetItems = value;
                RaisePropertyChanged(nameof(WidgetItems));
            }
        }

        /// <summary>
        /// Only the drag handler is created here; WidgetItems stays null until something assigns
        /// it, so anything bound to the list must cope with null at first.
        /// </summary>
        public WidgetListBaseViewModel(WidgetTabType type)
        {
            MediumDragHandler = new MediumDragHandler();
        }
    }
}
