/// <summary>
/// 顶灯颜色, the int that CheckDevItemInfoCtrl.OnClickFlicker receives.
/// </summary>
public enum DeviceControlColor
{
    Red,
    Yellow,
    Green
}
