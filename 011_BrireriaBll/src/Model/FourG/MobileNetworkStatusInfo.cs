/*
 * Turns a mobile network status value into what a status view shows: a tip text, its foreground
 * brush, an icon, and whether the header and detection areas are visible. Each of these is looked
 * up by key through ResourceDictionaryManager. The constructor picks all of them once from the
 * status. Every display property is set through SetProperty, so later assignments, such as those
 * in SetSimCardNotRecognizedForEntitySim, replace them on the same instance.
 */
using Brireria.Base.Utils.Helper;
using Brireria.Base.Uitls.Models;
using System.Windows.Media;

namespace Brireria.Bll.Model.FourG;

/// <summary>
/// 移动网卡状态信息
/// </summary>
public class MobileNetworkStatusInfo : ViewModelBase
{
    /// <summary>
    /// 初始化一个<see cref="MobileNetworkStatusInfo"/>类型的实例
    /// </summary>
    /// <param name="mobileNetworkStatus">移动网卡状态</param>
    public MobileNetworkStatusInfo(MobileNetworkStatus mobileNetworkStatus)
    {
        // The field is set directly, so the MobileNetworkStatus property setter does not run
        // during construction.
        _mobileNetworkStatus = mobileNetworkStatus;

        // A status matched by no case leaves the tip, brush and image unset and both flags false.
        switch (mobileNetworkStatus)
        {
            // A missing module shows the TextColor3 brush and hides both the header and the
            // detection area.
            case MobileNetworkStatus.ModuleNotInstalled:
                MobileNetworkStatusTip = ResourceDictionaryManager.GetResource("MobileNetwork_ModuleNotInstalled");
                MobileNetworkStatusTipForeground = ResourceDictionaryManager.GetResourceObj<Brush>("TextColor3");
                MobileNetworkStatusImage = ResourceDictionaryManager.GetResourceObj<ImageSource>("FourG_ModuleNotInstallDrawingImage");
                IsShowHeader = false;
                IsShowDetection = false;
                break;
            // This and the SIM and APN cases below share the TextColor7 brush and the prompt icon;
            // only the SIM and APN cases show the header.
            case MobileNetworkStatus.ModuleAbnormality:
                MobileNetworkStatusTip = ResourceDictionaryManager.GetResource("MobileNetwork_ModuleAbnormality");
                MobileNetworkStatusTipForeground = ResourceDictionaryManager.GetResourceObj<Brush>("TextColor7");
                MobileNetworkStatusImage = ResourceDictionaryManager.GetResourceObj<ImageSource>("FourG_PromptDrawingImage");
                IsShowHeader = false;
                IsShowDetection = false;
                break;
            // A read failure uses the NetWorkLoadWarning brush and the failed-upgrade icon, with
            // both areas hidden.
            case MobileNetworkStatus.ReadFailed:
                MobileNetworkStatusTip = ResourceDictionaryManager.GetResource("MobileNetwork_ReadFailed");
                MobileNetworkStatusTipForeground = ResourceDictionaryManager.GetResourceObj<Brush>("NetWorkLoadWarning");
                MobileNetworkStatusImage = ResourceDictionaryManager.GetResourceObj<ImageSource>("Upgrade_FailedDrawingImage");
                IsShowHeader = false;
                IsShowDetection = false;
                break;
            // SIM and APN problems show the header but keep detection hidden.
            case MobileNetworkStatus.SimCardNotRecognized:
                MobileNetworkStatusTip = ResourceDictionaryManager.GetResource("MobileNetwork_SimCardNotRecognized");
                MobileNetworkStatusTipForeground = ResourceDictionaryManager.GetResourceObj<Brush>("TextColor7");
                MobileNetworkStatusImage = ResourceDictionaryManager.GetResourceObj<ImageSource>("FourG_PromptDrawingImage");
                IsShowHeader = true;
                IsShowDetection = false;
                break;
            case MobileNetworkStatus.ApnNotApplication:
                MobileNetworkStatusTip = ResourceDictionaryManager.GetResource("MobileNetwork_ApnNotApplication");
                MobileNetworkStatusTipForeground = ResourceDictionaryManager.GetResourceObj<Brush>("TextColor7");
                MobileNetworkStatusImage = ResourceDictionaryManager.GetResourceObj<ImageSource>("FourG_PromptDrawingImage");
                IsShowHeader = true;
                IsShowDetection = false;
                break;

            // All three soft SIM results, including failure and unknown, get the same
            // soft-SIM-in-use tip with the success brush and icon, and both areas are shown.
            case MobileNetworkStatus.SoftSimSuccess:
            case MobileNetworkStatus.SoftSimFailed:
            case MobileNetworkStatus.SoftSimUnknown:
                MobileNetworkStatusTip = ResourceDictionaryManager.GetResource("MobileNetwork_SoftSimUsed");
                MobileNetworkStatusTipForeground = ResourceDictionaryManager.GetResourceObj<Brush>("SucessColor1");
                MobileNetworkStatusImage = ResourceDictionaryManager.GetResourceObj<ImageSource>("Upgrade_SuccessDrawingImage");
                IsShowHeader = true;
                IsShowDetection = true;
                break;

            // The physical SIM results are handled the same way, differing only in the tip key.
            case MobileNetworkStatus.EntitySimSuccess:
            case MobileNetworkStatus.EntitySimFailed:
            case MobileNetworkStatus.EntitySimUnknown:
                MobileNetworkStatusTip = ResourceDictionaryManager.GetResource("MobileNetwork_EntitySimUsed");
                MobileNetworkStatusTipForeground = ResourceDictionaryManager.GetResourceObj<Brush>("SucessColor1");
                MobileNetworkStatusImage = ResourceDictionaryManager.GetResourceObj<ImageSource>("Upgrade_SuccessDrawingImage");
                IsShowHeader = true;
                IsShowDetection = true;
                break;
        }
    }

    private MobileNetworkStatus _mobileNetworkStatus;

    /// <summary>
    /// 移动网卡状态
    /// </summary>
    public MobileNetworkStatus MobileNetworkStatus
    {
        get { return _mobileNetworkStatus; }
        set { SetProperty(ref _mobileNetworkStatus, value); }
    }

    private ImageSource _mobileNetworkStatusImage;

    /// <summary>
    /// 移动网卡状态图片
    /// </summary>
    public ImageSource MobileNetworkStatusImage
    {
        get { return _mobileNetworkStatusImage; }
        set { SetProperty(ref _mobileNetworkStatusImage, value); }
    }

    private string _mobileNetworkStatusTip;

    /// <summary>
    /// 移动网卡状态提示
    /// </summary>
    public string MobileNetworkStatusTip
    {
        get { return _mobileNetworkStatusTip; }
        set { SetProperty(ref _mobileNetworkStatusTip, value); }
    }

    private Brush _mobileNetworkStatusTipForeground;

    /// <summary>
    /// 移动网卡状态提示前景
    /// </summary>
    public Brush MobileNetworkStatusTipForeground
    {
        get { return _mobileNetworkStatusTipForeground; }
        set { SetProperty(ref _mobileNetworkStatusTipForeground, value); }
    }


    /// <summary>
    /// The constructor sets this true for the SIM, APN and SIM-in-use states.
    /// </summary>
    private bool _isShowHeader;

    /// <summary>
    /// 是否显示头部
    /// </summary>
    public bool IsShowHeader
    {
        get { return _isShowHeader; }
        set { SetProperty(ref _isShowHeader, value); }
    }

    /// <summary>
    /// The constructor sets this true only for the soft and physical SIM-in-use states;
    /// SetSimCardNotRecognizedForEntitySim clears it.
    /// </summary>
    private bool _isShowDetection;

    /// <summary>
    /// 是否显示探测
    /// </summary>
    public bool IsShowDetection
    {
        get { return _isShowDetection; }
        set { SetProperty(ref _isShowDetection, value); }
    }


    /// <summary>
    /// 设置实体SIM卡SIM卡未识别
    /// </summary>
    public void SetSimCardNotRecognizedForEntitySim()
    {
        // Unlike the constructor's SimCardNotRecognized case, this uses the TextColor3 brush, the
        // SIM icon, and hides the header.
        MobileNetworkStatusTip = ResourceDictionaryManager.GetResource("MobileNetwork_SimCardNotRecognized");
        MobileNetworkStatusTipForeground = ResourceDictionaryManager.GetResourceObj<Brush>("TextColor3");
        MobileNetworkStatusImage = ResourceDictionaryManager.GetResourceObj<ImageSource>("FourG_SimDrawingImage");
        IsShowHeader = false;
        IsShowDetection = false;
        // The status is assigned after the tip, brush, image and flags are already set.
        MobileNetworkStatus = MobileNetworkStatus.SimCardNotRecognized;
    }
}
