/// <summary>
/// 界面控件类型: what the register screen was opened for.
/// </summary>
public enum UIControlTYPE
{
    NULL,
    Register,
    Update,
    CheckSelfPhone
}
