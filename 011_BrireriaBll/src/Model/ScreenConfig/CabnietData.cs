/*
 * Describes one cabinet's placement: its port and connection indices, its position and size, its
 * position within its port, its starting row and column, and its location on the display
 * controller. Nine properties call RaisePropertyChanged on every assignment, with no equality
 * check. ColIndex, RowIndex, LocationX and LocationY are plain auto-properties. CopyTo pushes all
 * thirteen values onto another instance through its setters.
 */
using Brireria.Base.Uitls.Models;
using Brireria.Core.Program.Models;
using Brireria.Core.Program.Models.JsonModel;

namespace Brireria.Bll.Model.ScreenConfig;

/// <summary>
/// 没有设置单元格->通用类
/// </summary>
public class CabnietData : ViewModelBase
{
    #region Fields

    private bool _isSelectCurrentScan;

    /// <summary>
    /// Starts at 0xFE rather than 0 until a PortIndex is assigned.
    /// </summary>
    private byte _portIndex = 0xFE;

    /// <summary>
    /// Starts at -1 until a ConnectIndex is assigned.
    /// </summary>
    private short _connectIndex = -1;

    private ushort _x;

    private ushort _y;

    private ushort _width;

    private ushort _height;

    private int _xInPort;

    private int _yInPort;

    #endregion

    #region Properties

    /// <summary>
    /// 是否不是优先扫描的柜体
    /// </summary>
    public bool IsSelectCurrentScan
    {
        get { return this._isSelectCurrentScan; }
        set
        {
            this._isSelectCurrentScan = value;
            this.RaisePropertyChanged(nameof(this.IsSelectCurrentScan));
        }
    }
    /// <summary>
    /// 对应设备列索引
    /// </summary>
    public byte PortIndex
    {
        get { return this._portIndex; }
        set
        {
            this._portIndex = value;
            this.RaisePropertyChanged(nameof(this.PortIndex));
        }
    }

    /// <summary>
    /// 显控中的连接索引
    /// </summary>
    public short ConnectIndex
    {
        get { return this._connectIndex; }
        set
        {
            this._connectIndex = value;
            this.RaisePropertyChanged(nameof(this.ConnectIndex));
        }
    }

    /// <summary>
    /// Position and size use ushort, so each lies between 0 and 65535, while XInPort and YInPort
    /// below are int.
    /// </summary>
    public ushort X
    {
        get { return this._x; }
        set
        {
            this._x = value;
            this.RaisePropertyChanged(nameof(this.X));
        }
    }

    public ushort Y
    {
        get { return this._y; }
        set
        {
            this._y = value;
            this.RaisePropertyChanged(nameof(this.Y));
        }
    }

    public ushort Width
    {
        get { return this._width; }
        set
        {
            this._width = value;
            this.RaisePropertyChanged(nameof(this.Width));
        }
    }

    public ushort Height
    {
        get { return this._height; }
        set
        {
            this._height = value;
            this.RaisePropertyChanged(nameof(this.Height));
        }
    }

    public int XInPort
    {
        get { return this._xInPort; }
        set
        {
            this._xInPort = value;
            this.RaisePropertyChanged(nameof(this.XInPort));
        }
    }

    public int YInPort
    {
        get { return this._yInPort; }
        set
        {
            this._yInPort = value;
            this.RaisePropertyChanged(nameof(this.YInPort));
        }
    }

    /// <summary>
    /// 起始列
    /// </summary>
    public int ColIndex { get; set; }

    /// <summary>
    /// 起始行
    /// </summary>
    public int RowIndex { get; set; }

    /// <summary>
    /// 在显控上的位置X
    /// </summary>
    public int LocationX { get; set; }

    /// <summary>
    /// 在显控上的位置Y
    /// </summary>
    public int LocationY { get; set; }

    #endregion

    /// <summary>
    /// Returns false and changes nothing when obj is null or not a CabnietData; a derived type
    /// passes. Otherwise it copies every property and returns true.
    /// </summary>
    public bool CopyTo(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        // The pattern match both rejects other types and gives the typed reference used for the
        // copy below.
        if (!(obj is CabnietData cabinetModel))
        {
            return false;
        }

        // Copying through the target's setters means the nine notifying properties raise change
        // events on the target, while the last four are set silently.
        cabinetModel.IsSelectCurrentScan = this.IsSelectCurrentScan;
        cabinetModel.PortIndex = this.PortIndex;
        cabinetModel.ConnectIndex = this.ConnectIndex;
        cabinetModel.X = this.X;
        cabinetModel.Y = this.Y;
        cabinetModel.Width = this.Width;
        cabinetModel.Height = this.Height;
        cabinetModel.XInPort = this.XInPort;
        cabinetModel.YInPort = this.YInPort;
        cabinetModel.ColIndex = this.ColIndex;
        cabinetModel.RowIndex = this.RowIndex;
        cabinetModel.LocationX = this.LocationX;
        cabinetModel.LocationY = this.LocationY;
        return true;
    }
}
