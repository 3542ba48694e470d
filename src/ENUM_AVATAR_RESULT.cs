/// <summary>
/// 相册/拍照结果, sent back by name from the phone.
/// </summary>
public enum ENUM_AVATAR_RESULT
{
    eResult_Success,
    eResult_Cancel,
    eResult_Failed
}
