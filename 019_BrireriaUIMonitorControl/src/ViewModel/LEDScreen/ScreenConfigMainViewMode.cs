/*
 * A view model for a grid editor of LED screen cabinets laid out in rows and columns, in which the
 * user assigns each cell to a port and a connection order by clicking, dragging, right-clicking or
 * using the arrow keys. Cabniets holds the cell data, and CurCanvas holds one CabinetControl bound
 * to each cell, with header controls in StackTop and StackLeft. The view must supply the canvas,
 * both header panels, the scale transform, PositionCache and GridWidthHeight before any drawing
 * method does work. Each edit works in a set order: it computes pixel offsets with GetDatas or
 * UpdateDatas and checks port load against SinglePortOverLoad before committing. DrawAngle then
 * redraws one polyline with arrows per port. Undo works through a snapshot taken by RecordUndo
 * before a change and turned into an undo/redo pair by UndoMouseUp afterwards.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Brireria.Base.Uitls.Models;
using Brireria.Base.Utils.Helper;
using Brireria.Bll.Model.ScreenConfig;
using Brireria.UI.Common.Enum;
using Brireria.UI.Common.View;
using Brireria.UI.MonitorControl.View.LEDScreen;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Brireria.UI.MonitorControl.Models.ScreenConfig;
using Brireria.UI.MonitorControl.Revoke;
using UserControl = System.Windows.Controls.UserControl;
using Brireria.Base.Log;
using MessageBox = System.Windows.MessageBox;

namespace Brireria.UI.MonitorControl.ViewModel.LEDScreen
{
    /// <summary>
    /// 屏体主界面的视图模型
    /// </summary>
    public class ScreenConfigMainViewMode : ViewModelBase
    {

        /// <summary>
        /// Virtual-key code of the left mouse button, passed to GetKeyState by
        /// IsLeftButtonPressing.
        /// </summary>
        private const int VK_LBUTTON = 0x1;


        #region 方法

        /// <summary>  
        /// 判断键盘某按键是否被按下  
        ///</summary>
        /// <returns>按下状态返回为True</returns>  
        [DllImport("user32.dll", CharSet = CharSet.None, ExactSpelling = false)]
        extern static short GetKeyState(int nVirtKey);

        #endregion

        /// <summary>
        /// Receives the new port index whenever a click, drag, arrow key or undo adopts the port of
        /// an already assigned cabinet.
        /// </summary>
        public Action<int> SelectedPortIndexChanged { get; set; }
        /// <summary>
        /// Receives the cabinets that sit on a real port and are connected (PortIndex not 254 or
        /// 255, ConnectIndex at least 0), after their offsets have been recomputed; DrawData and
        /// SetPortLoadPercent raise it.
        /// </summary>
        public Action<List<CabnietData>> DrawMouseUp { get; set; }
        /// <summary>
        /// Invoked with -1 after a full redraw or a reset of all ports, and with the selected port
        /// index after ResetCurrentPort.
        /// </summary>
        public Action<int> ResetAction { get; set; }
        /// <summary>
        /// Invoked with 0.0 after the user changes the row or column count, and with 1.0 at the end
        /// of ReadBackDraw.
        /// </summary>
        public Action<double> ColRowChangedAction { get; set; }

        /// <summary>
        /// Invoked by ReadBackDraw once the grid, headers and lines are built and before the
        /// position cache is refreshed.
        /// </summary>
        public Action ReadBackAction { get; set; }
        /// <summary>
        /// Chooses how port load is measured in GetMaxWith: the horizontal span of the port's
        /// cabinets when true, the plain sum of their widths when false. It also picks which
        /// overload message ShowPortOverload formats.
        /// </summary>
        public bool IsSupportFreeTrack { get; set; }
        /// <summary>
        /// Port load limit compared against GetMaxWith results; any value of zero or below turns
        /// every overload check in this class off.
        /// </summary>
        public int SinglePortOverLoad { get; set; }

        /// <summary>
        /// Maps canvas points to cabinet controls for hover tracking; every grid build ends with
        /// UpdateAllPositions so lookups match the new controls.
        /// </summary>
        public ControlPositionCache PositionCache { get; set; }

        /// <summary>
        /// While true, Width and Height writes update only the bound values and leave the selected
        /// cabinet's size alone; both setters set it back to false after a write that gets through.
        /// </summary>
        public bool IsClickPort { get; set; }

        public bool IsSupportScreenConfig { get; set; }

        /// <summary>
        /// The cabinet control last found under the pointer; Canvas_MouseMove compares against it
        /// and Canvas_MouseLeave extends the drag from it.
        /// </summary>
        private UIElement _lastHoveredControl;

        /// <summary>
        /// Set between BeforeAppThemeTypeChanged and AfterAppThemeTypeChanged. In that window Col
        /// and Row store values without clamping or redrawing, and Width and Height ignore writes.
        /// </summary>
        private bool isChanged;
        private int tempCol;
        private int tempRow;

        /// <summary>
        /// Saves the grid size and raises isChanged so that any rebinding during the theme switch
        /// cannot resize, clear or redraw the grid.
        /// </summary>
        public void BeforeAppThemeTypeChanged(object sender, Config.AppThemeType e)
        {
            isChanged = true;
            tempCol = Col;
            tempRow = Row;
        }
        /// <summary>
        /// Restores the saved size while isChanged is still true, so the setters take the values
        /// directly, and only then clears the flag.
        /// </summary>
        public void AfterAppThemeTypeChanged(object sender, Config.AppThemeType e)
        {
            Row = tempRow;
            Col = tempCol;
            isChanged = false;
        }

        #region 属性

        private int _selectedPortIndex;

        /// <summary>
        /// Writing the port also moves the selection to that port's last connected cabinet through
        /// SetLastSelected, which in turn loads its size into Width and Height.
        /// </summary>
        public int SelectedPortIndex
        {
            get => _selectedPortIndex;
            set
            {
                _selectedPortIndex = value;
                RaisePropertyChanged(nameof(SelectedPortIndex));
                SetLastSelected();
            }
        }

        private int col;

        public int Col
        {
            get => col;
            set
            {
                // During a theme switch the value is stored as is, with no clamping, undo clearing
                // or redraw.
                if (isChanged)
                {
                    col = value;
                    RaisePropertyChanged(nameof(Col));
                    return;
                }

                if (value == col)
                {
                    return;
                }

                // A column count of zero is raised to one, so the grid always has at least one
                // column.
                if (value == 0)
                {
                    value = 1;
                }

                bool showcomand = false;
                // Caps the grid at 1024 cells and at 256 columns. With 8 rows, a request for 200
                // columns gives 1600 cells, so it becomes 1024/8 = 128. With 2 rows the quotient
                // 512 is cut to 256.
                if (value * row > 1024)
                {
                    showcomand = true;
                    value = 1024 / row > 256 ? 256 : 1024 / row;
                }

                // Reached when clamping lands on the current count, for example when the grid is
                // already at its cap; the tip is shown and nothing changes.
                if (col == value)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("MaxRowColTip"), ResultType.Error);
                    return;
                }
                bool isIncrease = value > col;
                int tempCollumn = col;
                col = value;
                RaisePropertyChanged(nameof(Col));
                // Undo entries look cells up by column and row, and a resize can remove those
                // cells, so the history is dropped on every real change.
                ClearUndo();
                // During read-back only the count is stored; ReadBackDraw draws the grid itself
                // once both counts are set.
                if (isReading)
                {
                    return;
                }

                // Growing keeps existing cells and their port assignments and adds only the new
                // columns (rows from 0, columns from the old count). Shrinking goes through
                // DrawData, which rebuilds the whole grid from empty cells.
                if (isIncrease)
                {
                    DrawDataIncrease(0, tempCollumn);
                }
                else
                {
                    DrawData();
                }
                ColRowChangedAction?.Invoke(0.0);
                if (showcomand)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("MaxRowColTip"), ResultType.Error);
                }
            }
        }

        private int row;

        public int Row
        {
            get => row;
            set
            {
                if (isChanged)
                {
                    row = value;
                    RaisePropertyChanged(nameof(Row));
                    return;
                }
                if (value == row)
                {
                    return;
                }

                if (value == 0)
                {
                    value = 1;
                }

                bool showcomand = false;
                if (value * col > 1024)
                {
                    showcomand = true;
                    // Same cap as for columns, checked against the current column count: with 4
                    // columns, 500 rows become 1024/4 = 256.
                    value = 1024 / col > 256 ? 256 : 1024 / col;
                }

                if (row == value)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("MaxRowColTip"), ResultType.Error);
                    return;
                }

                bool isIncrease = value > row;
                int tempRow = row;
                row = value;
                RaisePropertyChanged(nameof(Row));
                ClearUndo();
                if (isReading)
                {
                    return;
                }
                if (isIncrease)
                {
                    // Adds only the new rows, across every column, starting at the old row count.
                    DrawDataIncrease(tempRow, 0);
                }
                else
                {
                    DrawData();
                }
                ColRowChangedAction?.Invoke(0.0);
                if (showcomand)
                {
                    ResultBox.Instance.ShowResult(ResourceDictionaryManager.GetResource("MaxRowColTip"), ResultType.Error);
                }
            }
        }

        private int width;

        /// <summary>
        /// Width is the only size property checked against port load, because both load measures in
        /// GetMaxWith are built from widths alone.
        /// </summary>
        public int Width
        {
            get => width;
            set
            {
                if (isChanged)
                {
                    return;
                }

                // The new width is written to the selected cabinet first, so the overload test
                // below sees it in place.
                if (CabnietSelected != null)
                {
                    if (!IsClickPort)
                    {
                        CabnietSelected.Width = (ushort)value;
                    }
                }
                GetDatas(false);
                // Checks the selected port with its current members only, since a null argument
                // adds no candidate cabinet.
                if (CheckIsOverload(null))
                {
                    ShowPortOverload();
                    if (CabnietSelected != null)
                    {
                        if (!IsClickPort)
                        {
                            // On overload, the cabinet goes back to the stored width and the
                            // change is announced, so a bound input snaps back to the old value.
                            CabnietSelected.Width = (ushort)width;
                        }
                    }
                    RaisePropertyChanged(nameof(Width));
                    return;
                }
                width = value;
                RaisePropertyChanged(nameof(Width));
                // While a drag is in progress the load is not recalculated on each width change.
                if (!IsMouseDown)
                {
                    SetPortLoadPercent();
                }
                IsClickPort = false;
            }
        }



        private int height;

        /// <summary>
        /// Height is stored and copied to the selected cabinet before any other step, and it goes
        /// through no load check because load is measured on widths only.
        /// </summary>
        public int Height
        {
            get => height;
            set
            {
                if (isChanged)
                {
                    return;
                }
                GetDatas(false);
                height = value;
                RaisePropertyChanged(nameof(Height));
                if (CabnietSelected != null)
                {
                    if (!IsClickPort)
                    {
                        CabnietSelected.Height = (ushort)height;
                    }
                }
                if (!IsMouseDown)
                {
                    SetPortLoadPercent();
                }
                IsClickPort = false;
            }
        }

        private int _canvasWidth;

        public int CanvasWidth
        {
            get => _canvasWidth;
            set
            {
                _canvasWidth = value;
                RaisePropertyChanged(nameof(CanvasWidth));
            }
        }

        private int _canvasHeight;

        public int CanvasHeight
        {
            get => _canvasHeight;
            set
            {
                _canvasHeight = value;
                RaisePropertyChanged(nameof(CanvasHeight));
            }
        }

        private ObservableCollection<CabnietData> cabniets;

        public ObservableCollection<CabnietData> Cabniets
        {
            get => cabniets;
            set
            {
                cabniets = value;
                RaisePropertyChanged(nameof(Cabniets));
            }
        }

        private CabnietData _cabnietSelected;

        public CabnietData CabnietSelected
        {
            get => _cabnietSelected;
            set
            {
                _cabnietSelected = value;
                RaisePropertyChanged(nameof(CabnietSelected));
                // A blank cell (PortIndex 255) gets a minimum of 0; every other selection, and no
                // selection, gets 16.
                if (value != null && value.PortIndex == 255)
                {
                    MinVal = 0;
                    return;
                }
                MinVal = 16;
            }
        }


        private int _minVal;

        public int MinVal
        {
            get { return _minVal; }
            set
            {
                _minVal = value;
                RaisePropertyChanged(nameof(MinVal));
            }
        }


        private bool _isBlank;

        public bool IsBlank
        {
            get { return _isBlank; }
            set
            {
                _isBlank = value;
                RaisePropertyChanged(nameof(IsBlank));
            }
        }


        public bool IsClickCab { get; set; }

        public StackPanel StackTop { get; set; }

        public StackPanel StackLeft { get; set; }

        public Canvas CurCanvas { get; set; }

        public int GridWidthHeight { get; set; }

        public ScaleTransform MainScaleTransform { get; set; }

        public bool IsMouseDown { get; set; }

        #endregion
        #region 命令

        /// <summary>
        /// While true, the Col and Row setters and DrawData skip drawing, so ReadBackDraw can set
        /// both counts without rebuilding the grid twice.
        /// </summary>
        private bool isReading = false;

        private ICommand _resetCommand;

        public ICommand ResetCommand
        {
            get
            {
                if (_resetCommand == null)
                {
                    // Both reset commands can always execute.
                    _resetCommand = new DelegateCommand<object>(ResetData, arg => true);
                }
                return _resetCommand;
            }
        }

        private ICommand _resetCurrentPortCommand;
        public ICommand ResetCurrentPortCommand
        {
            get
            {
                if (_resetCurrentPortCommand == null)
                {
                    _resetCurrentPortCommand = new DelegateCommand<object>(ResetCurrentPort, arg => true);
                }
                return _resetCurrentPortCommand;
            }
        }

        /// <summary>
        /// Rebuilds the view around cabinet data that is already in Cabniets, such as data read
        /// back from a device. Because DrawCanvasBack reuses cells by position instead of clearing
        /// them, port assignments survive.
        /// </summary>
        public void ReadBackDraw(int col, int row)
        {
            // Without the header panels and the canvas nothing can be drawn, so the call does
            // nothing, not even clearing undo.
            if (StackLeft == null || StackTop == null || CurCanvas == null)
            {
                return;
            }

            try
            {
                ClearUndo();
                // The finally block resets this flag even if a draw step throws, so later row and
                // column edits still redraw.
                isReading = true;
                StackLeft?.Children.Clear();
                StackTop?.Children.Clear();
                CurCanvas?.Children.Clear();
                // Col is first reduced to 1 so that Row is not clamped against the old column
                // count. Each setter clamps against the other's current value.
                Col = 1;
                Row = row;
                Col = col;
                CanvasHeight = GridWidthHeight * Row;
                CanvasWidth = GridWidthHeight * Col;
                DrawTop();
                DrawLeft();
                DrawCanvasBack();
                DrawLines();
                ReadBackAction?.Invoke();
                // Refreshed here as well as inside DrawCanvasBack, because the lines, arrows and
                // ReadBackAction come after the cells have been cached.
                PositionCache.UpdateAllPositions();
                ColRowChangedAction?.Invoke(1.0);
            }
            finally
            {
                isReading = false;
            }

        }

        /// <summary>
        /// Unassigns every cabinet and clears both the selection and the undo history, so no
        /// earlier state can be restored.
        /// </summary>
        private void ResetData(object obj)
        {
            DrawDataCurrentAllPort();
            ClearUndo();
            CabnietSelected = null;
            ResetAction?.Invoke(-1);
        }

        /// <summary>
        /// Same as ResetData but limited to the cabinets of SelectedPortIndex; the port index is
        /// passed on to ResetAction.
        /// </summary>
        private void ResetCurrentPort(object obj)
        {
            DrawDataCurrentPort();
            ClearUndo();
            CabnietSelected = null;
            ResetAction?.Invoke(SelectedPortIndex);
        }

        #endregion

        #region 绘制

        /// <summary>
        /// A full rebuild: every cabinet object is discarded and recreated for the current Row by
        /// Col grid, so all port assignments and sizes are lost.
        /// </summary>
        public void DrawData()
        {
            if (isReading)
            {
                return;
            }

            if (StackLeft == null || StackTop == null || CurCanvas == null)
            {
                return;
            }
            StackLeft?.Children.Clear();
            StackTop?.Children.Clear();
            CurCanvas?.Children.Clear();
            // Clearing the data as well as the controls keeps Cabniets and the canvas one-to-one;
            // DrawCanvas adds exactly one cabinet per control.
            Cabniets.Clear();
            CanvasHeight = GridWidthHeight * Row;
            CanvasWidth = GridWidthHeight * Col;
            DrawTop();
            DrawLeft();
            DrawCanvas();
            DrawLines();

            ResetAction?.Invoke(-1);

            // Only cabinets on a real port with a connection index are reported: 254 marks a cell
            // not yet assigned and 255 marks a blank cell.
            DrawMouseUp?.Invoke(Cabniets.Where(x => x.PortIndex != 254 && x.PortIndex != 255 && x.ConnectIndex >= 0).ToList());
        }

        /// <summary>
        /// 重置当前端口
        /// </summary>
        public void DrawDataCurrentPort()
        {
            // Sets every cabinet of the selected port back to unassigned (254, no connection) and
            // then redraws the lines, so that port's polyline and arrows disappear.
            foreach (var item in Cabniets)
            {
                if (item.PortIndex == SelectedPortIndex)
                {
                    item.PortIndex = 254;
                    item.ConnectIndex = -1;
                }
            }
            DrawLines();
        }

        /// <summary>
        /// 重置所有端口
        /// </summary>
        public void DrawDataCurrentAllPort()
        {
            foreach (var item in Cabniets)
            {
                item.PortIndex = 254;
                item.ConnectIndex = -1;
            }
            DrawLines();
        }

        /// <summary>
        /// 绘制增加的行列
        /// </summary>
        /// <param name="lastRow"></param>
        /// <param name="lastCol"></param>
        public void DrawDataIncrease(int lastRow, int lastCol)
        {
            // Unlike DrawData, the canvas children and Cabniets are kept; only the headers are
            // rebuilt and the missing cells are appended.
            if (StackLeft == null || StackTop == null || CurCanvas == null)
            {
                return;
            }
            StackLeft?.Children.Clear();
            StackTop?.Children.Clear();
            CanvasHeight = GridWidthHeight * Row;
            CanvasWidth = GridWidthHeight * Col;
            DrawTop();
            DrawLeft();
            DrawCanvasIncrease(lastRow, lastCol);
        }

        /// <summary>
        /// 上部
        /// </summary>
        public void DrawTop()
        {
            StackTop?.Children.Clear();
            // Header indexes are 1-based, which is why the selection code compares against Index -
            // 1.
            for (int i = 0; i < Col; i++)
            {
                StackTop?.Children.Add(new TopHeadControl
                {
                    DataContext = new HeaderData { Index = i + 1, ScaleWidthOrHeight = (int)(80 * MainScaleTransform.ScaleX) }
                });
            }
        }

        /// <summary>
        /// 左侧
        /// </summary>
        public void DrawLeft()
        {
            StackLeft?.Children.Clear();
            for (int i = 0; i < Row; i++)
            {
                StackLeft?.Children.Add(new LeftHeadControl
                {
                    DataContext = new HeaderData { Index = i + 1, ScaleWidthOrHeight = (int)(80 * MainScaleTransform.ScaleY) }
                });
            }
        }

        /// <summary>
        /// 只绘制画布背景  在读回操作执行
        /// </summary>
        public void DrawCanvasBack()
        {
            // Builds one control per grid cell and binds it to the existing cabinet at that column
            // and row. A missing cell is created at its grid position and added to Cabniets, so a
            // read-back list that is smaller than the grid still fills every cell.
            if (CurCanvas == null)
            {
                return;
            }
            CurCanvas.Children.Clear();
            for (int i = 0; i < Row; i++)
            {
                for (int j = 0; j < Col; j++)
                {
                    CabinetControl user = new CabinetControl();
                    user.DataContext = Cabniets.FirstOrDefault(r => r.ColIndex == j && r.RowIndex == i);
                    if (user.DataContext == null)
                    {
                        //添加数据
                        CabnietData cab = new CabnietData();
                        cab.LocationX = GridWidthHeight * j;
                        cab.LocationY = GridWidthHeight * i;
                        cab.RowIndex = i;
                        cab.ColIndex = j;
                        user.DataContext = cab;
                        Cabniets.Add(cab);
                    }
                    Canvas.SetTop(user, GridWidthHeight * i);
                    Canvas.SetLeft(user, GridWidthHeight * j);
                    user.MouseDown += Control_MouseDown;
                    user.MouseUp += Control_MouseUp;
                    user.MouseRightButtonDown += Control_MouseRightButtonDown;
                    CurCanvas.Children.Add(user);
                }
            }
            PositionCache.UpdateAllPositions();
        }

        /// <summary>
        /// 鼠标右键点击撤销连接角度操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Control_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Cuts the clicked cabinet's port chain at this cabinet. For a port with indexes 0 to
            // 5, right-clicking index 3 unassigns 3, 4 and 5 and leaves 0 to 2.
            e.Handled = true;
            CabnietData data = (sender as CabinetControl)?.DataContext as CabnietData;
            if (data == null)
            {
                return;
            }
            var portndex = data.PortIndex;
            var indeex = data.ConnectIndex;
            RecordUndo();
            foreach (var item in Cabniets)
            {
                // A cell with no connection index (-1) matches every cell that shares its
                // PortIndex. Right-clicking a blank cell therefore sets all blank cells back to
                // unassigned.
                if (item.PortIndex == portndex && item.ConnectIndex >= indeex)
                {
                    item.PortIndex = 254;
                    item.ConnectIndex = -1;
                }
            }
            DrawLines();
            // Forces an undo entry for the snapshot just recorded, since a right-click has no
            // later mouse-up step that would create one.
            this.isUndoing = true;
            this.UndoMouseUp();
        }

        /// <summary>
        /// 绘制整个canvas，仅在修改宽或高时执行
        /// </summary>
        public void DrawCanvas()
        {
            if (CurCanvas == null)
            {
                return;
            }
            // Appends a fresh cabinet for every cell without looking for existing ones, so callers
            // must clear Cabniets and the canvas first, as DrawData does.
            for (int i = 0; i < Row; i++)
            {
                for (int j = 0; j < Col; j++)
                {
                    CabinetControl user = new CabinetControl();
                    //添加数据
                    CabnietData cab = new CabnietData();
                    cab.LocationX = GridWidthHeight * j;
                    cab.LocationY = GridWidthHeight * i;
                    cab.RowIndex = i;
                    cab.ColIndex = j;
                    user.DataContext = cab;
                    Cabniets.Add(cab);
                    Canvas.SetTop(user, GridWidthHeight * i);
                    Canvas.SetLeft(user, GridWidthHeight * j);
                    user.MouseDown += Control_MouseDown;
                    user.MouseUp += Control_MouseUp;
                    user.MouseRightButtonDown += Control_MouseRightButtonDown;
                    CurCanvas.Children.Add(user);
                }
            }
            PositionCache.UpdateAllPositions();
        }

        /// <summary>
        /// Every mouse-up on a cell recomputes offsets and reports port load, which also finishes a
        /// drag.
        /// </summary>
        private void Control_MouseUp(object sender, MouseButtonEventArgs e)
        {
            SetPortLoadPercent();
        }

        /// <summary>
        /// 设置端口宽高占比
        /// </summary>
        public void SetPortLoadPercent()
        {
            // Recomputes X, Y and port-relative offsets without copying the current size onto
            // unassigned cells (isSend false), then hands the connected cabinets to DrawMouseUp.
            GetDatas(false);
            DrawMouseUp?.Invoke(Cabniets.Where(x => x.PortIndex != 254 && x.PortIndex != 255 && x.ConnectIndex >= 0).ToList());
        }

        /// <summary>
        /// Appends the cells whose row index is at least lastRow and whose column index is at least
        /// lastCol. Growing 3x4 to 3x6 with (0, 4) adds rows 0 to 2 at columns 4 and 5, which is
        /// six cells.
        /// </summary>
        public void DrawCanvasIncrease(int lastRow, int lastCol)
        {
            if (CurCanvas == null)
            {
                return;
            }
            for (int i = lastRow; i < Row; i++)
            {
                for (int j = lastCol; j < Col; j++)
                {
                    CabinetControl user = new CabinetControl();
                    //添加数据
                    CabnietData cab = new CabnietData();
                    cab.LocationX = GridWidthHeight * j;
                    cab.LocationY = GridWidthHeight * i;
                    cab.RowIndex = i;
                    cab.ColIndex = j;
                    user.DataContext = cab;
                    Cabniets.Add(cab);
                    Canvas.SetTop(user, GridWidthHeight * i);
                    Canvas.SetLeft(user, GridWidthHeight * j);
                    user.MouseDown += Control_MouseDown;
                    user.MouseUp += Control_MouseUp;
                    user.MouseRightButtonDown += Control_MouseRightButtonDown;
                    CurCanvas.Children.Add(user);
                }
            }
            PositionCache.UpdateAllPositions();
        }

        /// <summary>
        /// 绘制画布的变後，删除多余的部分
        /// </summary>
        /// <param name="lastRow"></param>
        /// <param name="lastCol"></param>
        public void DrawCanvasDelete(int lastRow, int lastCol)
        {
            if (CurCanvas == null || CurCanvas.Children == null)
            {
                return;
            }
            // Removes the last (Row - lastRow) * (Col - lastCol) children from the canvas. It
            // removes whatever children come last and does not check which cells they belong to.
            for (int i = lastRow; i < Row; i++)
            {
                for (int j = lastCol; j < Col; j++)
                {
                    CurCanvas.Children.RemoveAt(CurCanvas.Children.Count - 1);
                }
            }
        }

        #endregion

        #region 鼠标移动

        /*1.点击鼠标左键时，获取这个单元格的属性，端口索引为254时执行下面的操作，反之保存属性执行
         * Width等属性赋值的操作
         * */

        private void Control_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left click handles three cases. On an unassigned cell it appends the cell to the
            // selected port, or marks it blank when IsBlank is on. On an assigned or blank cell it
            // only selects the cell and loads its port and size. Every case first records an undo
            // snapshot.
            if (CurCanvas == null || CurCanvas.Children == null)
            {
                return;
            }

            var cab1 = sender as CabinetControl;
            if (cab1 != null)
            {
                // An unassigned cell is checked before anything is recorded: if adding it at the
                // current size would overload the selected port, only the message is shown.
                if (cab1.DataContext is CabnietData data && SelectedPortIndex != -1 && data.PortIndex == 254 && IsBlank == false && CheckIsOverload(data))
                {
                    ShowPortOverload();
                    return;
                }
            }

            RecordUndo();
            // SetSelected returns true for cells that are unassigned or not connected, and only
            // those clicks produce an undo entry when UndoMouseUp runs.
            if (SetSelected(sender))
            {
                this.isUndoing = true;
            }
            else
            {
                this.isUndoing = false;
            }
            var cabinet = sender as CabinetControl;
            if (cabinet != null)
            {
                CabnietData cab = cabinet.DataContext as CabnietData;
                if (cab != null && SelectedPortIndex != -1)
                {
                    if (cab.PortIndex == 254)
                    {
                        if (!IsBlank)
                        {
                            if (!CheckIsOverload(cab))
                            {
                                cab.PortIndex = (byte)SelectedPortIndex;
                                //尺寸给模型赋值
                                cab.Height = (ushort)Height;
                                cab.Width = (ushort)Width;
                                // The next connection index is one past the port's highest. A port
                                // holding 0, 1 and 2 gives 3. An empty port falls back to the
                                // default element's -1, so its first cabinet gets 0.
                                var math = Cabniets
                                    .ToList().FindAll(r => r.PortIndex == SelectedPortIndex)
                                    .DefaultIfEmpty(new CabnietData() { ConnectIndex = -1 })
                                    .Max(r => r.ConnectIndex);
                                if (math == -1)
                                {
                                    cab.ConnectIndex = math;
                                }
                                cab.ConnectIndex = (short)(math + 1);
                            }
                            else
                            {
                                ShowPortOverload();
                            }
                        }
                        else
                        {
                            // Blanking a cell changes data, so it is marked for an undo entry even
                            // though SetSelected may have returned false.
                            this.isUndoing = true;
                            cab.PortIndex = 255;
                            cab.ConnectIndex = -1;
                            cab.Height = (ushort)Height;
                            cab.Width = (ushort)Width;
                        }
                        DrawLines();
                    }
                    else
                    {
                        // Clicking an assigned cell switches the active port to it. A blank cell
                        // keeps the current port and only lends its size.
                        if (cab.PortIndex != 255)
                        {
                            SelectedPortIndex = cab.PortIndex;
                            SelectedPortIndexChanged?.Invoke(cab.PortIndex);
                        }

                        // These writes go through the Width and Height setters, and Width is
                        // re-checked for overload against the newly selected port.
                        Width = cab.Width;
                        Height = cab.Height;
                        this.isUndoing = false;
                    }
                    // IsClickCab is raised while IsBlank is written, so that SetBlank, which
                    // returns when the flag is set, does not act on this write.
                    IsClickCab = true;
                    IsBlank = cab.PortIndex == 255;
                    IsClickCab = false;
                }
            }
        }

        /// <summary>
        /// Returns true when the selected port's load would exceed SinglePortOverLoad. When vms is
        /// given, a copy of it is added as a port member at the current Width and Height, so the
        /// test shows the effect of adding that cell.
        /// </summary>
        private bool CheckIsOverload(CabnietData vms)
        {
            if (SinglePortOverLoad <= 0)
            {
                return false;
            }
            // These are the live cabinets, not copies, so UpdateDatas below writes offsets onto
            // them that are measured within this subset only.
            var call = this.Cabniets.ToList().FindAll(r => r.PortIndex == SelectedPortIndex);
            if (vms != null)
            {
                CabnietData temp = new CabnietData();
                vms.CopyTo(temp);
                temp.PortIndex = (byte)SelectedPortIndex;
                temp.Height = (ushort)Height;
                temp.Width = (ushort)Width;
                call.Add(temp);
            }
            // Offsets must be recomputed within the port, because the span measure used when
            // IsSupportFreeTrack is on reads X.
            this.UpdateDatas(call);
            return GetMaxWith(call) > SinglePortOverLoad;
        }

        private void RecordUndo()
        {
            // Only the first call of a gesture takes the snapshot; later calls during the same
            // drag keep the state from before the drag began. UndoMouseUp clears it again.
            if (_upDoCabniets.Count > 0)
            {
                return;
            }
            _upDoCabniets.Clear();
            foreach (var item in CurCanvas?.Children)
            {
                if (item is CabinetControl)
                {
                    var cab = ((item as CabinetControl).DataContext as CabnietData);
                    CabnietData vm = new CabnietData();
                    cab.CopyTo(vm);
                    _upDoCabniets.Add(vm);
                }
            }
        }

        /// <summary>
        /// Marks the clicked cabinet as the only one currently selected, makes it CabnietSelected
        /// and highlights its row and column headers. The return value is true unless the cell has
        /// a connection index and is not unassigned.
        /// </summary>
        private bool SetSelected(object sender)
        {
            if (!(sender is CabinetControl))
            {
                return false;
            }
            bool isOne = true;
            var cab = (sender as CabinetControl).DataContext as CabnietData;
            // A blank cell (255, index -1) also counts as true, because its connection index is
            // -1.
            if (cab.ConnectIndex != -1 && cab.PortIndex != 254)
            {
                isOne = false;
            }

            foreach (var item in CurCanvas?.Children)
            {
                if (item is CabinetControl)
                {
                    var c1 = ((item as CabinetControl).DataContext as CabnietData);
                    if (c1.IsSelectCurrentScan)
                    {
                        c1.IsSelectCurrentScan = false;
                    }
                }
            }

            cab.IsSelectCurrentScan = true;

            CabnietSelected = cab;
            var top = Canvas.GetTop(sender as UserControl);
            var left = Canvas.GetLeft(sender as UserControl);

            foreach (var item in StackLeft?.Children)
            {
                if (item is LeftHeadControl)
                {
                    var data = (item as LeftHeadControl).DataContext as HeaderData;
                    if (data != null)
                    {
                        if (CabnietSelected.RowIndex == data.Index - 1)
                        {
                            data.IsSelected = true;
                        }
                        else
                        {
                            data.IsSelected = false;
                        }
                    }
                }
            }

            foreach (var item in StackTop?.Children)
            {
                if (item is TopHeadControl)
                {
                    var data = (item as TopHeadControl).DataContext as HeaderData;
                    if (data != null)
                    {
                        if (CabnietSelected.ColIndex == data.Index - 1)
                        {
                            data.IsSelected = true;
                        }
                        else
                        {
                            data.IsSelected = false;
                        }
                    }
                }
            }

            return isOne;
        }

        private void SetLastSelected()
        {
            if (CurCanvas == null || CurCanvas.Children == null)
            {
                return;
            }
            // If the selection already belongs to the new port it is left in place, so clicking
            // within a port does not jump to its last cabinet.
            if (CabnietSelected != null && CabnietSelected.PortIndex == SelectedPortIndex)
            {
                return;
            }
            // The target is the port's cabinet with the highest connection index, which is the end
            // of its chain.
            var lastSelected = Cabniets.ToList().FindAll(r => r.PortIndex == SelectedPortIndex).OrderByDescending(r => r.ConnectIndex).FirstOrDefault();
            CabinetControl cabinetUi = null;
            foreach (var item in CurCanvas?.Children)
            {
                if (item is CabinetControl)
                {
                    var cab = (item as CabinetControl).DataContext as CabnietData;
                    if (cab != null)
                    {
                        cab.IsSelectCurrentScan = false;
                        if (cab.PortIndex == SelectedPortIndex && lastSelected != null && cab.ConnectIndex == lastSelected.ConnectIndex)
                        {
                            cab.IsSelectCurrentScan = true;
                            cabinetUi = (item as CabinetControl);
                            CabnietSelected = cab;
                            Width = cab.Width;
                            Height = cab.Height;
                        }
                    }
                }
            }
            // When the port has no cabinets yet, nothing stays selected.
            if (lastSelected == null || cabinetUi == null)
            {
                CabnietSelected = null;
                return;
            }
            // Writes IsBlank with no IsClickCab guard; the target always belongs to the selected
            // port, so outside the 255 port value this sets it to false.
            IsBlank = CabnietSelected.PortIndex == 255;
            var top = Canvas.GetTop(cabinetUi);
            var left = Canvas.GetLeft(cabinetUi);
            foreach (var item in StackLeft?.Children)
            {
                if (item is LeftHeadControl)
                {
                    var data = (item as LeftHeadControl).DataContext as HeaderData;
                    if (data != null)
                    {
                        if (CabnietSelected.RowIndex == data.Index - 1)
                        {
                            data.IsSelected = true;
                        }
                        else
                        {
                            data.IsSelected = false;
                        }
                    }
                }
            }

            foreach (var item in StackTop?.Children)
            {
                if (item is TopHeadControl)
                {
                    var data = (item as TopHeadControl).DataContext as HeaderData;
                    if (data != null)
                    {
                        if (CabnietSelected.ColIndex == data.Index - 1)
                        {
                            data.IsSelected = true;
                        }
                        else
                        {
                            data.IsSelected = false;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// When the pointer moves onto a different cell, every control the cache returns for the
        /// step from the last hovered cell to the current one is handled as if the mouse had
        /// entered it, in the order returned.
        /// </summary>
        public void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            Point currentPoint = e.GetPosition(CurCanvas);
            UIElement currentHovered = PositionCache.GetControlAtPoint(currentPoint);
            if (currentHovered != _lastHoveredControl || _lastHoveredControl == null)
            {
                // On the first move _lastHoveredControl is null, and this call receives null as
                // its first argument.
                var delLists = PositionCache.GetControlAtPoint(_lastHoveredControl, currentHovered);
                foreach (var item in delLists)
                {
                    Control_MouseEnter(item, null);
                }
                _lastHoveredControl = currentHovered;
            }
        }

        /// <summary>
        /// When the pointer leaves the canvas during a drag, the drag is extended from the last
        /// hovered cell to the edge in the direction of exit. Every unassigned cell in that
        /// direction, in the same column or row, is fed to Control_MouseEnter.
        /// </summary>
        public void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_lastHoveredControl == null)
            {
                return;
            }

            Point p = e.GetPosition(CurCanvas);
            var temp = PositionCache.GetControlAtPoint(p);
            // A point that is still over a cell means the pointer has not really left the grid, so
            // nothing is extended.
            if (temp != null)
            {
                return;
            }
            Console.WriteLine("MouseLeave");

            Point p1 = e.GetPosition(CurCanvas);
            CabinetControl last = _lastHoveredControl as CabinetControl;
            var oldCanvasLeftTemp = Canvas.GetLeft(last);
            var oldCanvasTopTemp = Canvas.GetTop(last);
            int colTemp = -1;
            int rowTemp = -1;
            // Exit below the last cell within its column span: the unassigned cells further down
            // that column are taken in ascending row order.
            if (p1.X >= oldCanvasLeftTemp && p1.X <= oldCanvasLeftTemp + last.ActualWidth && p1.Y >= oldCanvasTopTemp)
            {
                colTemp = ((last.DataContext as CabnietData).ColIndex);
                var item = Cabniets.ToList().FindAll(r => r.ColIndex == colTemp).OrderBy(r => r.RowIndex).ToList();
                List<CabinetControl> list = new List<CabinetControl>();
                foreach (var item2 in item)
                {
                    if (item2.PortIndex == 254 && item2.LocationY > ((last.DataContext as CabnietData).LocationY))
                    {
                        foreach (var sethwe in CurCanvas.Children)
                        {
                            if (sethwe is CabinetControl && ((CabinetControl)sethwe).DataContext == item2)
                            {
                                list.Add(sethwe as CabinetControl);
                            }
                        }

                    }
                }
                foreach (var item2 in list)
                {
                    Control_MouseEnter(item2, null);
                }
            }

            // Exit above within the column span: the unassigned cells higher in that column are
            // taken, also in ascending row order.
            if (p1.X >= oldCanvasLeftTemp && p1.X <= oldCanvasLeftTemp + last.ActualWidth && p1.Y <= oldCanvasTopTemp)
            {
                colTemp = ((last.DataContext as CabnietData).ColIndex);
                var item = Cabniets.ToList().FindAll(r => r.ColIndex == colTemp).OrderBy(r => r.RowIndex).ToList();
                List<CabinetControl> list = new List<CabinetControl>();
                foreach (var item2 in item)
                {
                    if (item2.PortIndex == 254 && item2.LocationY < ((last.DataContext as CabnietData).LocationY))
                    {
                        foreach (var sethwe in CurCanvas.Children)
                        {
                            if (sethwe is CabinetControl && ((CabinetControl)sethwe).DataContext == item2)
                            {
                                list.Add(sethwe as CabinetControl);
                            }
                        }

                    }
                }
                foreach (var item2 in list)
                {
                    Control_MouseEnter(item2, null);
                }
            }

            // Exit to the right within the row span: the unassigned cells further right in that
            // row are taken, left to right.
            if (p1.Y >= oldCanvasTopTemp && p1.Y <= oldCanvasTopTemp + last.ActualHeight && p1.X >= oldCanvasLeftTemp)
            {
                rowTemp = ((last.DataContext as CabnietData).RowIndex);
                var item = Cabniets.ToList().FindAll(r => r.RowIndex == rowTemp).OrderBy(r => r.ColIndex).ToList();
                List<CabinetControl> list = new List<CabinetControl>();
                foreach (var item2 in item)
                {
                    if (item2.PortIndex == 254 && item2.LocationX > ((last.DataContext as CabnietData).LocationX))
                    {
                        foreach (var sethwe in CurCanvas.Children)
                        {
                            if (sethwe is CabinetControl && ((CabinetControl)sethwe).DataContext == item2)
                            {
                                list.Add(sethwe as CabinetControl);
                            }
                        }
                    }
                }
                foreach (var item2 in list)
                {
                    Control_MouseEnter(item2, null);
                }
            }

            // Exit to the left within the row span: the unassigned cells further left are taken
            // right to left, nearest first.
            if (p1.Y >= oldCanvasTopTemp && p1.Y <= oldCanvasTopTemp + last.ActualHeight && p1.X <= oldCanvasLeftTemp)
            {
                rowTemp = ((last.DataContext as CabnietData).RowIndex);
                var item = Cabniets.ToList().FindAll(r => r.RowIndex == rowTemp).OrderByDescending(r => r.ColIndex).ToList();
                List<CabinetControl> list = new List<CabinetControl>();
                foreach (var item2 in item)
                {
                    if (item2.PortIndex == 254 && item2.LocationX < ((last.DataContext as CabnietData).LocationX))
                    {
                        foreach (var sethwe in CurCanvas.Children)
                        {
                            if (sethwe is CabinetControl && ((CabinetControl)sethwe).DataContext == item2)
                            {
                                list.Add(sethwe as CabinetControl);
                            }
                        }
                    }
                }
                foreach (var item2 in list)
                {
                    Control_MouseEnter(item2, null);
                }
            }

        }


        /// <summary>
        /// Painting step of a drag, with the same rules as Control_MouseDown. It differs in that
        /// selection happens before the snapshot, and it does not clear isUndoing for an assigned
        /// cell. It always redraws the lines.
        /// </summary>
        private void Control_MouseEnter(object sender, MouseEventArgs e)
        {
            // Both the view's drag flag and the physical button state must be set, so hover alone
            // never assigns cells.
            if (!IsMouseDown || !IsLeftButtonPressing()) return;

            var cab1 = sender as CabinetControl;
            if (cab1 != null)
            {
                if (cab1.DataContext is CabnietData data && SelectedPortIndex != -1 && data.PortIndex == 254 && IsBlank == false && CheckIsOverload(data))
                {
                    ShowPortOverload();
                    return;
                }
            }
            // Every entered cell becomes the selection, so CabnietSelected follows the drag.
            SetSelected(sender);
            //记录回退
            RecordUndo();


            var cabinet = sender as CabinetControl;
            if (cabinet != null)
            {
                CabnietData cab = cabinet.DataContext as CabnietData;
                if (cab != null && SelectedPortIndex != -1)
                {
                    if (cab.PortIndex == 254)
                    {
                        if (!IsBlank)
                        {
                            if (!CheckIsOverload(cab))
                            {
                                cab.PortIndex = (byte)SelectedPortIndex;
                                //尺寸给模型赋值
                                cab.Height = (ushort)Height;
                                cab.Width = (ushort)Width;
                                var math = Cabniets
                                    .ToList().FindAll(r => r.PortIndex == SelectedPortIndex)
                                    .DefaultIfEmpty(new CabnietData() { ConnectIndex = -1 })
                                    .Max(r => r.ConnectIndex);
                                if (math == -1)
                                {
                                    cab.ConnectIndex = math;
                                }
                                cab.ConnectIndex = (short)(math + 1);
                            }
                            else
                            {
                                ShowPortOverload();
                            }
                        }
                        else
                        {
                            this.isUndoing = true;
                            cab.PortIndex = 255;
                            cab.ConnectIndex = -1;
                            cab.Height = (ushort)Height;
                            cab.Width = (ushort)Width;
                        }
                    }
                    else
                    {
                        if (cab.PortIndex != 255)
                        {
                            SelectedPortIndex = cab.PortIndex;
                            SelectedPortIndexChanged?.Invoke(cab.PortIndex);
                        }

                        Width = cab.Width;
                        Height = cab.Height;
                    }
                    IsClickCab = true;
                    IsBlank = cab.PortIndex == 255;
                    IsClickCab = false;
                }
            }

            // Lines are redrawn after every entered cell so the chain grows visibly during the
            // drag.
            DrawLines();
        }


        #endregion

        #region 画线

        /// <summary>
        /// Kept as the single entry point for redrawing port lines; it calls DrawAngle and nothing
        /// else.
        /// </summary>
        public void DrawLines()
        {
            DrawAngle();
        }


        #endregion

        #region 计算X,Y方法
        /// <summary>
        /// Computes pixel offsets for every cabinet and returns a new list holding the same cabinet
        /// objects. X is the summed width of the cells to its left in the same grid row, and Y is
        /// the summed height of the cells above it in the same column. In a row of widths 128, 128
        /// and 64, the third cell gets X = 256.
        /// </summary>
        public List<CabnietData> GetDatas(bool isSend = true)
        {
            foreach (var item in Cabniets)
            {
                // With isSend true, unassigned cells first take the current Width and Height so
                // that they fill the layout; a non-short-circuit & is used, but both sides are
                // plain booleans.
                if (item.PortIndex == 254 & isSend)
                {
                    item.Width = (ushort)Width;
                    item.Height = (ushort)Height;
                }
            }
            // Blank and unassigned cells take part here too, so their sizes shift the offsets of
            // the cells to their right and below.
            foreach (var item1 in Cabniets)
            {
                var temp = Cabniets.ToList().FindAll(r => r.LocationX == item1.LocationX && r.LocationY < item1.LocationY);
                var temp1 = Cabniets.ToList().FindAll(r => r.LocationY == item1.LocationY && r.LocationX < item1.LocationX);
                if (temp1 == null || temp1.Count == 0)
                {
                    item1.X = 0;
                }
                else
                {
                    item1.X = (ushort)temp1.Sum(r => r.Width);
                }

                if (temp == null || temp.Count == 0)
                {
                    item1.Y = 0;
                }
                else
                {
                    item1.Y = (ushort)temp.Sum(r => r.Height);
                }
            }

            // XInPort and YInPort are offsets from the top-left of the port's own bounding corner.
            // If a port's cabinets have X values 256 and 384, they get XInPort 0 and 128.
            foreach (var item in Cabniets)
            {
                var list = Cabniets.ToList().FindAll(r => r.PortIndex == item.PortIndex).ToList();
                var tempx = list.Min(r => r.X);
                var tempy = list.Min(r => r.Y);
                item.XInPort = item.X - tempx;
                item.YInPort = item.Y - tempy;
            }

            return Cabniets.ToList();
        }

        /// <summary>
        /// Same offset computation as GetDatas, limited to the given list and without copying
        /// sizes. Only the members of the list affect each other's offsets.
        /// </summary>
        public void UpdateDatas(List<CabnietData> datas)
        {
            foreach (var item1 in datas)
            {
                var temp = datas.ToList().FindAll(r => r.LocationX == item1.LocationX && r.LocationY < item1.LocationY);
                var temp1 = datas.ToList().FindAll(r => r.LocationY == item1.LocationY && r.LocationX < item1.LocationX);
                if (temp1 == null || temp1.Count == 0)
                {
                    item1.X = 0;
                }
                else
                {
                    item1.X = (ushort)temp1.Sum(r => r.Width);
                }

                if (temp == null || temp.Count == 0)
                {
                    item1.Y = 0;
                }
                else
                {
                    item1.Y = (ushort)temp.Sum(r => r.Height);
                }
            }

            foreach (var item in datas)
            {
                var list = datas.ToList().FindAll(r => r.PortIndex == item.PortIndex).ToList();
                var tempx = list.Min(r => r.X);
                var tempy = list.Min(r => r.Y);
                item.XInPort = item.X - tempx;
                item.YInPort = item.Y - tempy;
            }
        }

        /// <summary>
        /// Right edge of the widest cabinet row. Because xmin starts at 0, the result equals the
        /// largest X + Width unless some X is negative.
        /// </summary>
        public int GetCabinetMaxWidth()
        {
            int xmin = 0;
            int xmax = 0;
            foreach (var item in Cabniets)
            {
                if (item.X < xmin)
                {
                    xmin = item.X;
                }
                if (item.X + item.Width > xmax)
                {
                    xmax = item.X + item.Width;
                }
            }
            return xmax - xmin;
        }

        /// <summary>
        /// Recomputes offsets inside tList, then returns one load value per port present in it
        /// (ports 254 and 255 excluded), in the order the ports first appear. Empty input gives an
        /// empty list.
        /// </summary>
        public List<int> GetCabinetPortMaxWidth(List<CabnietData> tList)
        {
            UpdateDatas(tList);
            List<int> list = new List<int>();
            var ints = tList.FindAll(r => r.PortIndex != 255
            && r.PortIndex != 254).ToList();
            if (ints == null || ints.Count == 0)
            {
                return list;
            }
            var result = ints.GroupBy(r => r.PortIndex).ToDictionary(g => g.Key, g => g.ToList()).Values.ToList();
            foreach (var item in result)
            {
                list.Add(GetMaxWith(item));
            }
            return list;
        }

        /// <summary>
        /// Same as the list overload but on Cabniets, using the X values as last computed, with no
        /// recompute.
        /// </summary>
        public List<int> GetCabinetPortMaxWidth()
        {
            List<int> list = new List<int>();
            var ints = Cabniets.ToList().FindAll(r => r.PortIndex != 255
            && r.PortIndex != 254).ToList();
            if (ints == null || ints.Count == 0)
            {
                return list;
            }
            var result = ints.GroupBy(r => r.PortIndex).ToDictionary(g => g.Key, g => g.ToList()).Values.ToList();
            foreach (var item in result)
            {
                list.Add(GetMaxWith(item));
            }
            return list;
        }

        public int GetMaxWith(List<CabnietData> cabniets)
        {
            if (IsSupportFreeTrack)
            {
                return GetMaxWidthTB(cabniets);
            }
            return GetMaxWidthTU(cabniets);
        }

        /// <summary>
        /// Horizontal span from the leftmost X to the furthest right edge. Cabinets at X 0 and X
        /// 256, each 128 wide, give 384 - 0 = 384, so gaps count toward the load.
        /// </summary>
        public int GetMaxWidthTB(List<CabnietData> cabniets)
        {
            if (cabniets == null || cabniets.Count == 0)
            {
                return 0;
            }
            int xmin = cabniets[0].X;
            int xmax = 0;
            foreach (var item in cabniets)
            {
                if (item.X < xmin)
                {
                    xmin = item.X;
                }
                if (item.X + item.Width > xmax)
                {
                    xmax = item.X + item.Width;
                }
            }
            return xmax - xmin;
        }

        /// <summary>
        /// Sum of widths regardless of position; the two 128-wide cabinets in the example above
        /// give 256.
        /// </summary>
        public int GetMaxWidthTU(List<CabnietData> cabniets)
        {
            int width = 0;
            foreach (var item in cabniets)
            {
                width += item.Width;
            }
            return width;
        }

        /// <summary>
        /// 获取有效灯板的最大宽高
        /// </summary>
        public void GetScanBoardMaxinfo(out int width, out int height)
        {
            // Largest right edge and largest bottom edge over all cabinets, blank and unassigned
            // included, so it relies on X and Y being current.
            width = 0;
            height = 0;

            if (Cabniets == null || Cabniets.Count == 0)
            {
                width = 0;
                height = 0;
                return;
            }
            for (int i = 0; i < Cabniets.Count; i++)
            {
                if (width < Cabniets[i].Width + Cabniets[i].X)
                {
                    width = Cabniets[i].Width + Cabniets[i].X;
                }

                if (height < Cabniets[i].Height + Cabniets[i].Y)
                {
                    height = Cabniets[i].Height + Cabniets[i].Y;
                }
            }
        }

        /// <summary>
        /// Returns true only when every grid row has a single shared height; an empty grid returns
        /// false.
        /// </summary>
        public bool ValidOverlengthScreen()
        {
            if (Cabniets == null || Cabniets.Count == 0)
            {
                return false;
            }
            bool code = true;
            // The default element only matters for an empty list, which the check above has
            // already ruled out.
            int maxRow = Cabniets.DefaultIfEmpty(new CabnietData() { RowIndex = 0 }).Max(r => r.RowIndex);
            for (int i = 0; i < maxRow + 1; i++)
            {
                var temp = Cabniets.ToList().FindAll(c => c.RowIndex == i);
                if (!ValidHeight(temp))
                {
                    return false;
                }
            }
            return code;
        }

        /// <summary>
        /// An empty row counts as valid; otherwise every height is compared with the first one.
        /// </summary>
        private bool ValidHeight(List<CabnietData> items)
        {
            if (items == null || items.Count == 0)
            {
                return true;
            }
            bool isSame = true;
            int first = items[0].Height;
            for (int i = 1; i < items?.Count; i++)
            {
                if (items[i].Height != first)
                {
                    isSame = false;
                    break;
                }
            }
            return isSame;
        }
        #endregion

        /// <summary>
        /// Applies the blank toggle to the selected cabinet. Checking it turns the cell blank and
        /// closes the gap in its port's chain. Unchecking it appends an unassigned or blank cell to
        /// the selected port.
        /// </summary>
        public void SetBlank(bool isChecked)
        {
            // This also consumes the IsClickCab flag, so a toggle caused by selecting a cell is
            // ignored once.
            if (CabnietSelected == null || IsClickCab)
            {
                IsClickCab = false;
                return;
            }
            //记录回退
            RecordUndo();
            short curConnectIndex = CabnietSelected.ConnectIndex;
            if (isChecked)
            {
                CabnietSelected.PortIndex = 255;
                CabnietSelected.ConnectIndex = -1;

                // Later cabinets on the port move down by one. With indexes 0 to 4, blanking 2
                // turns 3 and 4 into 2 and 3. A cell that had no index (-1) renumbers nothing.
                foreach (var item in Cabniets.ToList().FindAll(r => curConnectIndex >= 0 && r.PortIndex == SelectedPortIndex && r.ConnectIndex > curConnectIndex).OrderBy(r => r.ConnectIndex).ToList())
                {
                    var temp = curConnectIndex++;
                    item.ConnectIndex = temp;
                }
                MinVal = 0;
            }
            else
            {
                MinVal = 16;
                // A cell that is already on a real port stays as it is, and no undo entry is made.
                if (CabnietSelected.PortIndex < 254)
                {
                    return;
                }
                CabnietSelected.PortIndex = (byte)SelectedPortIndex;
                //尺寸给模型赋值
                CabnietSelected.Height = (ushort)Height;
                CabnietSelected.Width = (ushort)Width;
                var math = Cabniets.ToList().FindAll(r => r.PortIndex == SelectedPortIndex).DefaultIfEmpty(new CabnietData { ConnectIndex = -1 }).Max(r => r.ConnectIndex);
                if (math == -1)
                {
                    CabnietSelected.ConnectIndex = math;
                }
                CabnietSelected.ConnectIndex = (short)(math + 1);
            }
            // The change is committed as an undo entry right away, because a toggle has no
            // mouse-up step.
            this.isUndoing = true;
            this.UndoMouseUp();
            DrawAngle();
        }


        /// <summary>
        /// 通过方向键移动选中单元格并设置留空或连接
        /// </summary>
        public void SetBlankWithKey(Key key)
        {
            // Moves the selection one cell with an arrow key and applies the current mode to the
            // new cell, painting by keyboard. With IsBlank on it blanks the cell, on an unassigned
            // cell it appends the cell to the selected port, and on an assigned cell it adopts
            // that cell's port and size.
            if (CabnietSelected == null)
            {
                return;
            }
            // Keys other than the four arrows are ignored before anything is recorded.
            switch (key)
            {
                case Key.Up:
                    break;
                case Key.Down:
                    break;
                case Key.Left:
                    break;
                case Key.Right:
                    break;
                default: return;
            }
            bool isCallError = false;
            short curConnectIndex = 0;
            int col = CabnietSelected.ColIndex;
            int row = CabnietSelected.RowIndex;
            CabnietData cab = null;
            try
            {

                // Moving past the edge returns early, and the finally block still runs with a null
                // cabinet, which only redraws the lines.
                if (key == Key.Up)
                {
                    if (row == 0)
                        return;
                    row--;
                }
                if (key == Key.Down)
                {
                    if (row == Row - 1)
                        return;
                    row++;
                }
                if (key == Key.Left)
                {
                    if (col == 0)
                        return;
                    col--;
                }
                if (key == Key.Right)
                {
                    if (col == Col - 1)
                        return;
                    col++;
                }
                cab = Cabniets.FirstOrDefault(r => r.RowIndex == row && r.ColIndex == col);
                if (cab == null)
                    return;
                // The overload check skips the finally block's reselection, so the highlight stays
                // on the current cell.
                if (SelectedPortIndex != -1 && cab.PortIndex == 254 && IsBlank == false && CheckIsOverload(cab))
                {
                    isCallError = true;
                    ShowPortOverload();
                    return;
                }

                //开始操作前录入数据
                RecordUndo();

                int portindex = cab.PortIndex;
                CabnietSelected = cab;
                curConnectIndex = cab.ConnectIndex;
                Cabniets.ToList().ForEach(r => r.IsSelectCurrentScan = false);
                CabnietSelected.IsSelectCurrentScan = true;
                // Stepping onto a cell that is already blank while blanking leaves it as it is;
                // the finally block still highlights it.
                if (IsBlank && CabnietSelected.PortIndex == 255)
                {
                    return;
                }

                // An unassigned target takes the current size before the mode is applied, so both
                // branches below act on the active Width and Height.
                if (CabnietSelected.PortIndex == 254)
                {
                    CabnietSelected.Width = (ushort)Width;
                    CabnietSelected.Height = (ushort)Height;
                }

                // Renumbering uses the target's old port and index; for an unassigned target both
                // are the unassigned values, so only matching cells shift.
                if (IsBlank)
                {
                    CabnietSelected.PortIndex = 255;
                    CabnietSelected.ConnectIndex = -1;

                    foreach (var item in Cabniets.ToList().FindAll(r => r.PortIndex == portindex && r.ConnectIndex > curConnectIndex).OrderBy(r => r.ConnectIndex).ToList())
                    {
                        var temp = curConnectIndex++;
                        item.ConnectIndex = temp;
                    }
                    this.isUndoing = true;

                }
                else if (CabnietSelected.PortIndex >= 254)
                {
                    // Reached for an unassigned cell, or for a blank cell while blanking is off,
                    // which turns it back into a connected cell at the end of the selected port's
                    // chain.
                    CabnietSelected.PortIndex = (byte)SelectedPortIndex;
                    //尺寸给模型赋值
                    CabnietSelected.Height = (ushort)Height;
                    CabnietSelected.Width = (ushort)Width;
                    var math = Cabniets.ToList().FindAll(r => r.PortIndex == SelectedPortIndex).DefaultIfEmpty(new CabnietData { ConnectIndex = -1 }).Max(r => r.ConnectIndex);
                    if (math == -1)
                    {
                        CabnietSelected.ConnectIndex = math;
                    }
                    CabnietSelected.ConnectIndex = (short)(math + 1);
                    this.isUndoing = true;
                }
                else if (CabnietSelected.PortIndex != 255)
                {
                    // Stepping onto an assigned cell switches the active port and size, and
                    // isUndoing stays as it was, as a plain click does.
                    SelectedPortIndex = CabnietSelected.PortIndex;
                    SelectedPortIndexChanged?.Invoke(CabnietSelected.PortIndex);
                    Width = CabnietSelected.Width;
                    Height = CabnietSelected.Height;
                }
                // Load is recalculated before the undo entry is made, so the recorded state
                // includes the fresh offsets.
                SetPortLoadPercent();
                //回退结束处理
                this.UndoMouseUp();
                return;
            }
            catch (Exception e)
            {
                NLogHelper.LogError("留空出现异常", e);
                return;
            }
            finally
            {
                // The headers and current-selection flag are set again after every exit path other
                // than overload, including the early returns and exceptions.
                if (!isCallError)
                {
                    SelectSelected(col, row, cab);
                }
            }
        }

        /// <summary>
        /// 再次进入选中前一个，防止选中逻辑被漏掉
        /// </summary>
        /// <param name="col"></param>
        /// <param name="row"></param>
        /// <param name="cab"></param>
        private void SelectSelected(int col, int row, CabnietData cab)
        {
            // Redraws the lines, then gives the selection highlight and header highlights to the
            // given cell by its column and row.
            DrawAngle();
            if (cab == null)
            {
                return;
            }
            foreach (var item in CurCanvas?.Children)
            {
                if (item is CabinetControl)
                {
                    var c1 = ((item as CabinetControl)?.DataContext as CabnietData);
                    if (c1.IsSelectCurrentScan)
                    {
                        c1.IsSelectCurrentScan = false;
                    }
                }
            }

            cab.IsSelectCurrentScan = true;

            foreach (var item in StackLeft?.Children)
            {
                if (item is LeftHeadControl)
                {
                    var data = (item as LeftHeadControl).DataContext as HeaderData;
                    if (data != null)
                    {
                        if (data.Index - 1 == row)
                        {
                            data.IsSelected = true;
                        }
                        else
                        {
                            data.IsSelected = false;
                        }
                    }
                }
            }

            foreach (var item in StackTop?.Children)
            {
                if (item is TopHeadControl)
                {
                    var data = (item as TopHeadControl).DataContext as HeaderData;
                    if (data != null)
                    {
                        if (data.Index - 1 == col)
                        {
                            data.IsSelected = true;
                        }
                        else
                        {
                            data.IsSelected = false;
                        }
                    }
                }
            }

        }

        #region 回退操作

        /// <summary>
        /// Restores the previous snapshot, recomputes offsets and port load, and returns keyboard
        /// focus to the canvas.
        /// </summary>
        public void Undo()
        {
            _undoHelper.Undo();
            SetPortLoadPercent();
            CurCanvas.Focus();
        }

        public void Redo()
        {
            _undoHelper.Redo();
            SetPortLoadPercent();
            CurCanvas.Focus();
        }

        /// <summary>
        /// Drops the whole history; called on every grid resize, reset and read-back.
        /// </summary>
        public void ClearUndo()
        {
            _undoHelper.Clear();
        }

        /// <summary>
        /// 回退设置选中
        /// </summary>
        private void SetSelectPort()
        {
            // After undo or redo, makes the active port and the blank flag follow the cabinet that
            // is marked as selected. Unassigned and blank cells leave the port unchanged.
            if (cabniets?.Count > 0)
            {
                var cab = cabniets.ToList().Find(c => c.IsSelectCurrentScan);
                if (cab != null)
                {
                    if (cab.PortIndex < 254)
                    {
                        SelectedPortIndex = cab.PortIndex;
                        SelectedPortIndexChanged?.Invoke(cab.PortIndex);
                    }
                }
                IsClickCab = true;
                // The IsClickCab guard makes SetBlank ignore this write. With no selected cabinet,
                // IsBlank becomes false.
                IsBlank = cab?.PortIndex == 255;
                IsClickCab = false;
            }
        }

        /// <summary>
        /// Holds the undo and redo action pairs that UndoMouseUp registers.
        /// </summary>
        private Brireria.UI.MonitorControl.Revoke.UndoAbleHlper _undoHelper;
        /// <summary>
        /// Set by gestures that changed data, and read by UndoMouseUp to decide whether an entry is
        /// pushed.
        /// </summary>
        private bool isUndoing = false;
        /// <summary>
        /// State before the current gesture, filled once by RecordUndo and emptied by UndoMouseUp.
        /// </summary>
        private List<CabnietData> _upDoCabniets;

        /// <summary>
        /// Ends a gesture. If it changed data, it pairs a copy of the before-snapshot with a fresh
        /// copy of the current cells and registers them as undo and redo. In either case the
        /// snapshot and the flag are cleared, so the next gesture records anew.
        /// </summary>
        public void UndoMouseUp()
        {
            if (this.isUndoing)
            {
                // Copied again so that the entry owns data the next RecordUndo cannot change.
                List<CabnietData> upDoCabniets = new List<CabnietData>();
                for (int i = 0; i < _upDoCabniets?.Count; i++)
                {
                    CabnietData vm = new CabnietData();
                    _upDoCabniets[i].CopyTo(vm);
                    upDoCabniets.Add(vm);
                }

                // The after state is read from the canvas controls, so it matches exactly the
                // cells currently shown.
                List<CabnietData> reDoCabniets = new List<CabnietData>();
                foreach (var item in CurCanvas?.Children)
                {
                    if (item is CabinetControl)
                    {
                        var cab = ((item as CabinetControl).DataContext as CabnietData);
                        CabnietData vm = new CabnietData();
                        cab.CopyTo(vm);
                        reDoCabniets.Add(vm);
                    }
                }

                _undoHelper.Add(() =>
                {
                    var ss = new ObservableCollection<CabnietData>();
                    for (int i = 0; i < upDoCabniets?.Count; i++)
                    {
                        // Cells are matched by column and row, which is why grid resizes clear the
                        // history; the values are copied into the live objects so the bindings
                        // stay attached.
                        var item = Cabniets.FirstOrDefault(r => r.ColIndex == upDoCabniets[i].ColIndex && r.RowIndex == upDoCabniets[i].RowIndex);
                        upDoCabniets[i].CopyTo(item);
                        if (item.IsSelectCurrentScan)
                        {
                            // The snapshot cell marked as selected gives back MinVal, Width,
                            // Height and CabnietSelected. Width goes through its setter and so
                            // through its load check.
                            MinVal = item.PortIndex == 255 ? 0 : 16;
                            Width = item.Width;
                            Height = item.Height;
                            CabnietSelected = item;
                        }
                    }
                    DrawAngle();
                    SetSelectPort();
                }, () =>
                {
                    var ss = new ObservableCollection<CabnietData>();
                    for (int i = 0; i < reDoCabniets?.Count; i++)
                    {
                        var item = Cabniets.FirstOrDefault(r => r.ColIndex == reDoCabniets[i].ColIndex && r.RowIndex == reDoCabniets[i].RowIndex);
                        reDoCabniets[i].CopyTo(item);
                        if (item.IsSelectCurrentScan)
                        {
                            MinVal = item.PortIndex == 255 ? 0 : 16;
                            Width = item.Width;
                            Height = item.Height;
                            CabnietSelected = item;
                        }
                    }
                    DrawAngle();
                    SetSelectPort();
                });
            }
            // Runs even when no entry was pushed, so a click that only selected a cell still
            // starts the next gesture with a fresh snapshot.
            _upDoCabniets.Clear();
            this.isUndoing = false;
        }
        #endregion
        #region 快捷施工

        /// <summary>
        /// Command bound to applying the current size to the selected cell's column; it always
        /// executes.
        /// </summary>
        public ICommand ApplyPortColumnCommand
        {
            get
            {
                if (_applyPortColumnCommand == null)
                {
                    _applyPortColumnCommand = new DelegateCommand<object>(ApplyPortColumnCMD, arg => true);
                }
                return _applyPortColumnCommand;
            }
        }
        public ICommand ApplyPortRowCommand
        {
            get
            {
                if (_applyPortRowCommand == null)
                {
                    _applyPortRowCommand = new DelegateCommand<object>(ApplyPortRowCMD, arg => true);
                }
                return _applyPortRowCommand;
            }
        }

        public ICommand ApplyPortAllCommand
        {
            get
            {
                if (_applyPortAllCommand == null)
                {
                    _applyPortAllCommand = new DelegateCommand<object>(ApplyPortAllCMD, arg => true);
                }
                return _applyPortAllCommand;
            }
        }

        private ICommand _applyPortColumnCommand;
        private ICommand _applyPortRowCommand;
        private ICommand _applyPortAllCommand;
        /// <summary>
        /// 1.点击按列施工按钮时，使得该按钮所在列的前面选中的灯板尺寸被应用到该按钮所在列所有灯板
        /// </summary>
        /// <param name="obj"></param>
        private void ApplyPortColumnCMD(object obj)
        {
            // Nothing is applied without a selection or with a zero dimension.
            if (CabnietSelected == null || Width == 0 || Height == 0)
            {
                return;
            }
            if (CheckPortColOverload())
            {
                ShowPortOverload();
                return;
            }

            // Every cell in the column takes the size, blank and unassigned ones included, though
            // only assigned cells took part in the overload check.
            var list = Cabniets.ToList().FindAll(r => r.LocationX == CabnietSelected.LocationX);
            if (list != null)
            {
                foreach (var item in list)
                {
                    item.Width = (ushort)Width;
                    item.Height = (ushort)Height;
                }
                SetPortLoadPercent();
            }
        }

        /// <summary>
        /// Shows the limit in the message that matches the active load measure.
        /// </summary>
        public void ShowPortOverload()
        {
            if (IsSupportFreeTrack)
            {
                ResultBox.Instance.ShowResult(string.Format(ResourceDictionaryManager.GetResource("ScreenConfig_SinglePortOverloadTB"), SinglePortOverLoad), ResultType.Error);
            }
            else
            {
                ResultBox.Instance.ShowResult(string.Format(ResourceDictionaryManager.GetResource("ScreenConfig_SinglePortOverloadTU"), SinglePortOverLoad), ResultType.Error);
            }
        }

        /// <summary>
        /// * 2.点击按行施工按钮时，使得该按钮所在行的前面选中的灯板尺寸被应用到该按钮所在行所有灯板
        /// </summary>
        /// <param name="obj"></param>
        private void ApplyPortRowCMD(object obj)
        {
            if (CabnietSelected == null || Width == 0 || Height == 0)
            {
                return;
            }
            if (CheckPortRowOverload())
            {
                ShowPortOverload();
                return;
            }
            // Cells are matched by LocationY, that is, the whole grid row of the selection.
            var list = Cabniets.ToList().FindAll(r => r.LocationY == CabnietSelected.LocationY);
            if (list != null)
            {
                foreach (var item in list)
                {
                    item.Width = (ushort)Width;
                    item.Height = (ushort)Height;
                }
                SetPortLoadPercent();
            }
        }

        private void ApplyPortAllCMD(object obj)
        {
            // A blank selection has no port, so there is nothing to apply to.
            if (CabnietSelected == null || CabnietSelected.PortIndex == 255 || Width == 0 || Height == 0)
            {
                return;
            }
            if (CheckPortOverload())
            {
                ShowPortOverload();
                return;
            }
            var list = Cabniets.ToList().FindAll(r => r.PortIndex == CabnietSelected.PortIndex);
            if (list != null)
            {
                foreach (var item in list)
                {
                    item.Width = (ushort)Width;
                    item.Height = (ushort)Height;
                }
                SetPortLoadPercent();
            }
        }

        /// <summary>
        /// Simulates the port-wide size change on copies of the selected port's cabinets and
        /// reports whether the result would exceed the limit; live data is not touched.
        /// </summary>
        private bool CheckPortOverload()
        {
            if (CabnietSelected == null || SinglePortOverLoad <= 0)
            {
                return false;
            }
            var clone = this.Cabniets.ToList().FindAll(r => r.PortIndex != 255
            && r.PortIndex != 254).ToList();
            List<CabnietData> temps = new List<CabnietData>();
            foreach (var item in clone)
            {
                if (item.PortIndex == CabnietSelected.PortIndex)
                {
                    CabnietData cab = new CabnietData();
                    item.CopyTo(cab);
                    temps.Add(cab);
                }
            }

            var list = temps.FindAll(r => r.PortIndex == CabnietSelected.PortIndex);
            if (list != null)
            {
                foreach (var item in list)
                {
                    item.Width = (ushort)Width;
                    item.Height = (ushort)Height;
                }
                // The list holds a single port, so at most one load value is compared.
                return GetCabinetPortMaxWidth(list).Exists(r => r > SinglePortOverLoad);
            }
            return false;
        }

        /// <summary>
        /// Simulates the row-wide size change on copies of all assigned cabinets and then checks
        /// every port, since a row can cross several ports.
        /// </summary>
        private bool CheckPortRowOverload()
        {
            if (CabnietSelected == null || SinglePortOverLoad <= 0)
            {
                return false;
            }

            var clone = this.Cabniets.ToList().FindAll(r => r.PortIndex != 255
           && r.PortIndex != 254).ToList();
            List<CabnietData> temps = new List<CabnietData>();
            foreach (var item in clone)
            {
                CabnietData cab = new CabnietData();
                item.CopyTo(cab);
                temps.Add(cab);
            }

            var list = temps.FindAll(r => r.LocationY == CabnietSelected.LocationY);
            if (list != null)
            {
                foreach (var item in list)
                {
                    item.Width = (ushort)Width;
                    item.Height = (ushort)Height;
                }
                // All copies are measured, not just the row, because a width change in the row
                // also moves the offsets of other cells in the same ports.
                return GetCabinetPortMaxWidth(temps).Exists(r => r > SinglePortOverLoad);
            }
            return false;
        }

        /// <summary>
        /// Same simulation for the selected column. The caller has already ruled out a null
        /// selection, so this method does not check for it.
        /// </summary>
        private bool CheckPortColOverload()
        {
            if (SinglePortOverLoad <= 0)
            {
                return false;
            }

            var clone = this.Cabniets.ToList().FindAll(r => r.PortIndex != 255
           && r.PortIndex != 254).ToList();
            List<CabnietData> temps = new List<CabnietData>();
            foreach (var item in clone)
            {
                CabnietData cab = new CabnietData();
                item.CopyTo(cab);
                temps.Add(cab);
            }

            var list = temps.FindAll(r => r.LocationX == CabnietSelected.LocationX);
            if (list != null)
            {
                foreach (var item in list)
                {
                    item.Width = (ushort)Width;
                    item.Height = (ushort)Height;
                }
                return GetCabinetPortMaxWidth(temps).Exists(r => r > SinglePortOverLoad);
            }
            return false;
        }

        #endregion
        #region 模拟拓扑手势

        /// <summary>
        /// 字典进行缓存可以提高速度
        /// </summary>
        private Dictionary<int, List<Path>> angleDic = new Dictionary<int, List<Path>>();
        /// <summary>
        /// One polyline per port, keyed by port index, kept so the next redraw can remove it from
        /// the canvas.
        /// </summary>
        private Dictionary<int, Polyline> lines = new Dictionary<int, Polyline>();
        /// <summary>
        /// Refers to the polyline created last.
        /// </summary>
        private Polyline line;

        /// <summary>
        /// 模拟拓扑手势
        /// </summary>
        public void DrawAngle()
        {
            // Removes the previous lines and arrows, then draws, for each real port, a white
            // polyline through the centres of its cabinets in connection-index order. Each segment
            // gets an arrow at its midpoint. Any exception ends the redraw early without being
            // reported.
            try
            {
                if (CurCanvas == null || Cabniets == null)
                {
                    return;
                }
                foreach (var item in lines)
                {
                    CurCanvas.Children.Remove(item.Value);
                }

                foreach (var item in angleDic)
                {
                    foreach (var item1 in item.Value)
                    {
                        CurCanvas.Children.Remove(item1);
                    }
                }

                lines.Clear();
                // Grouping includes ports 254 and 255, which the loop below skips, so unassigned
                // and blank cells get no line.
                var dicNo255 = Cabniets.ToList().GroupBy(r => r.PortIndex).ToDictionary(x => x.Key, y => y.ToList());

                foreach (var item in dicNo255)
                {
                    if (item.Key != 254 && item.Key != 255)
                    {
                        line = new Polyline { Stroke = Brushes.White, StrokeThickness = 2 };
                        lines[item.Key] = line;
                        CurCanvas?.Children.Add(line);
                        var points = item.Value.ToList().OrderBy(r => r.ConnectIndex).ToList();
                        foreach (var item1 in points)
                        {
                            // A cabinet at LocationX 160 with GridWidthHeight 80 gives a point at
                            // x = 200, the centre of its cell.
                            lines[item1.PortIndex].Points.Add(new Point(item1.LocationX + GridWidthHeight / 2, item1.LocationY + GridWidthHeight / 2));
                        }
                    }
                }
                angleDic.Clear();
                // Arrows are added after all polylines so they are drawn above the lines.
                foreach (var item in lines)
                {
                    var point = item.Value.Points;
                    for (int i = 0; i < point.Count - 1; i++)
                    {
                        var temp = DrawArrowsForConnectLine(point[i], point[i + 1], Brushes.White);
                        CurCanvas.Children.Add(temp.path);
                        Canvas.SetLeft(temp.path, temp.point.X);
                        Canvas.SetTop(temp.path, temp.point.Y);
                        if (angleDic.ContainsKey(item.Key))
                        {
                            angleDic[item.Key].Add(temp.path);
                        }
                        else
                        {
                            angleDic[item.Key] = new List<Path>() { temp.path };
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// 绘制单个箭头
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        private (Path path, Point point) DrawArrowsForConnectLine(Point p1, Point p2, Brush brush)
        {
            // Builds a 12x12 triangle pointing up, rotated to face from p1 toward p2, and returns
            // the top-left position that centres it on the segment's midpoint.
            Point[] arrow = new Point[3];
            // Only the magnitude of the slope angle is kept; the quadrant tests below restore the
            // direction.
            double slopy = Math.Atan((p2.Y - p1.Y) / (p2.X - p1.X)) * 180 / Math.PI;
            slopy = Math.Abs(slopy);
            double cosy = 0d;
            // Positive angles turn clockwise on the y-down canvas. Right gives 0 + 90 = 90, down
            // gives 90 + 90 = 180, left gives -(0 + 90) = -90 and up gives 90 - 90 = 0.
            if (p2.Y >= p1.Y && p2.X >= p1.X)
            {
                cosy = slopy + 90;
            }
            else if (p2.Y >= p1.Y && p2.X < p1.X)
            {
                cosy = -(slopy + 90);
            }
            else if (p2.Y < p1.Y && p2.X >= p1.X)
            {
                cosy = 90 - slopy;
            }
            else if (p2.Y < p1.Y && p2.X < p1.X)
            {
                cosy = -(90 - slopy);
            }
            // With the tip at y -12 the unrotated arrow points up, which is the 0° case above.
            arrow[0] = new Point(0, 0);
            arrow[1] = new Point(12, 0);
            arrow[2] = new Point(6, -12);

            string data = $"M {arrow[0].X},{arrow[0].Y} L{arrow[1].X},{arrow[1].Y} L{arrow[2].X},{arrow[2].Y} Z";
            var converter = TypeDescriptor.GetConverter(typeof(Geometry));
            // The path is excluded from hit testing so arrows never catch the clicks and hovers
            // meant for the cells beneath them.
            Path p = new Path() { Width = 12, Height = 12, Stretch = Stretch.Uniform, Fill = brush, Data = (Geometry)converter.ConvertFrom(data) };
            p.IsHitTestVisible = false;
            RotateTransform rt = new RotateTransform();
            p.RenderTransformOrigin = new Point(0.5, 0.5);
            p.RenderTransform = rt;
            rt.Angle = cosy;
            // Subtracting half the 12-pixel size centres the arrow on the midpoint.
            return (path: p, point: new Point((p1.X + p2.X) / 2 - 6, (p1.Y + p2.Y) / 2 - 6));
        }

        #endregion

        #region 单元格显示
        /// <summary>
        /// Reads the physical button state from the high bit of GetKeyState's result, so painting
        /// while hovering stops once the button is up, whatever state the IsMouseDown flag is in.
        /// </summary>
        private bool IsLeftButtonPressing()
        {
            // 获取左鼠标键的状态
            short state = GetKeyState(VK_LBUTTON);
            // 检查最高位是否被设置（即是否处于按下状态）
            return (state & 0x8000) != 0;
        }



        #endregion

    }
}
