// Stand-in for the phone's album and camera behind NativeHandle: the "photo taken" is the file
// of that name in the folder named by the ALBUM_DIR setting.
using System;
using System.IO;
using UnityEngine;

public class NativeHandle
{
    // The folder that DevVehicleRegisterCtrl.LoadPic reads the taken photo from.
    public const string PicFolder = "/mnt/sdcard/com.garbetra.shigongbaobao/files/";

    /// <summary>Takes ALBUM_DIR/fileName into PicFolder and answers callbackName on objectName.</summary>
    public void SettingAvaterFormMobile(string objectName, string callbackName, string fileName)
    {
        string source = Path.Combine(Environment.GetEnvironmentVariable("ALBUM_DIR") ?? string.Empty, fileName);
        string result = ENUM_AVATAR_RESULT.eResult_Cancel.ToString();
        if (File.Exists(source))
        {
            try
            {
                Directory.CreateDirectory(PicFolder);
                File.Copy(source, PicFolder + fileName, true);
                result = ENUM_AVATAR_RESULT.eResult_Success.ToString();
            }
            catch (Exception)
            {
                result = ENUM_AVATAR_RESULT.eResult_Failed.ToString();
            }
        }
        GameObject target = GameObject.Find(objectName);
        if (target != null)
            target.SendMessage(callbackName, result, SendMessageOptions.DontRequireReceiver);
    }
}
