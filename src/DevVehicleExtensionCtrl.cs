/*
 * Shows one transport device's extension record: device number, company and phone as text, plus
 * five photo slots that can be filled by downloading from VehiclePhoto/ paths. Start reads the
 * record from the GameManager construction data, and assigning it runs InitUI, which builds
 * parallel dictionaries keyed 0 to 4 (request path, callback method name, target Image, local file
 * path, Base64 text) and starts the download chain. DownPicReqWait marks which slots need a
 * download, then DownPicReq walks the slots one coroutine step at a time and passes each request
 * to NetManager with the name of that slot's callback, which forwards the texture to DownPic.
 * Downloaded photos are displayed through SetPic and kept as Base64, and OnDisable hands that
 * Base64 map back to the construction data.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// 运输工具设备扩展部分界面场景逻辑脚本
/// </summary>
public class DevVehicleExtensionCtrl : MonoBehaviour
{
    /// <summary>
    /// 设备号textField
    /// </summary>
    public Text DeviceName;

    /// <summary>
    /// 公司名称
    /// </summary>
    public Text Company;

    /// <summary>
    /// 电话号码
    /// </summary>
    public Text Phone;

    /// <summary>
    /// 安装前照片展示控件PreInstall
    /// </summary>
    public Image PreInstallPic;

    /// <summary>
    /// 安装后照片展示控件AfterInstall
    /// </summary>
    public Image AfterInstallPic;

    /// <summary>
    /// 正面照片展示控件Full
    /// </summary>
    public Image FullPic;

    /// <summary>
    /// 称重传感器展示控件WeightSensor
    /// </summary>
    public Image WeightSensorPic;

    /// <summary>
    /// Image for the front door photo, slot 4 in every index-keyed dictionary.
    /// </summary>
    public Image FrontDoorPic;

    /// <summary>
    /// GameManager实例
    /// </summary>
    private GameManager gm;

    /// <summary>
    /// 照片URL等
    /// </summary>
    private Dictionary<int, string> mDownUrlDict;
    /// <summary>
    /// Slot index to the name of the public method that receives that slot's downloaded texture;
    /// the name is passed to NetManager.Call as a string, so renaming a callback method without
    /// updating this map would stop that slot's photo from arriving.
    /// </summary>
    private Dictionary<int, string> mDownCallBackDict;

    /// <summary>
    /// 图片控件
    /// </summary>
    private Dictionary<int, Image> mImageDict;

    /// <summary>
    /// 本地图片
    /// </summary>
    private List<string> mFilePathsList;

    /// <summary>
    /// 图片编码等
    /// </summary>
    private Dictionary<int, string> mPicBase64Dict;

    /// <summary>
    /// Base64 text per slot read by LoadPic, separate from mPicBase64Dict which DownPic fills.
    /// </summary>
    private Dictionary<int, string> mPicBase64;

    /// <summary>
    /// 下载标识
    /// </summary>
    private Dictionary<int, bool> mDownPic;

	/// <summary>
	/// Current slot in the LoadPic and DownPicReq chains; DownPicReqWait resets it to 0 before
	/// downloading starts.
	/// </summary>
	private int iPicIndex;
	/// <summary>
	/// Upper bound for LoadPic, and the multiplier for the pause in DownPicReqWait.
	/// </summary>
	private int iPicCount;
    /// <summary>
    /// Set once any photo has been downloaded; OnDisable only stores Base64 data when this is true.
    /// </summary>
    private bool isDown;
    private DevVehicleExtensionData mExtensionData;


    #region properties

    /// <summary>
    /// 获取设置实体对象
    /// </summary>
    public DevVehicleExtensionData ExtensionData
    {
        get
        {
            return mExtensionData;
        }

		// Assigning the record rebuilds every dictionary in InitUI and starts a new download
		// chain, so setting it twice repeats all requests.
		set {
			mExtensionData = value;
			InitUI ();
		}
    }
    #endregion


    // 加载场景
    void Start()
    {
		gm = GameManager.GetInstance ();
		gm.CurCanvas = GameObject.Find ("Canvas");
		// Clears any vehicle info held from a previous scene before this device's record is shown.
		gm.m_VehicleInfo = null;
		// Goes through the property setter, so InitUI runs here after gm has been assigned; InitUI
		// relies on gm for the path registry.
		ExtensionData = gm.m_ConstructionData.DevVehicleExtensionData;
		// The back target defaults to the order vehicle list, and is replaced by the register
		// scene when this screen was opened from registration.
		gm.BackScene = "VehicleListByOrderScene";
		if (gm.UiLoadType == UIControlTYPE.Register) {
			gm.BackScene = "DevVehicleRegisterScene";
		}
    }

    #region 初始化UI
    /// <summary>
    /// 初始化显示UI界面
    /// </summary>
    private void InitUI()
    {      
        // The text fields are cleared first, so a null record leaves the screen blank instead of
        // showing the previous device.
        DeviceName.text = string.Empty;
        Company.text = string.Empty;
        Phone.text = string.Empty;
        if (mExtensionData == null)
        {
            return;
        }

        if (mExtensionData.DeviceNo != null)
        {
            DeviceName.text = mExtensionData.DeviceNo;
        }

        if (mExtensionData.CompanyName != null)
        {
            Company.text = mExtensionData.CompanyName;
        }

        if (mExtensionData.DriverPhoneNum != null)
        {
            Phone.text = mExtensionData.DriverPhoneNum;
        }

        mDownUrlDict = new Dictionary<int, string>();
        mDownCallBackDict = new Dictionary<int, string>();
        mImageDict = new Dictionary<int, Image>();
        mFilePathsList = new List<string>();
        mPicBase64Dict = new Dictionary<int, string>();
        mDownPic = new Dictionary<int, bool>();

        // The device number is appended with no separator, so device "A1" gives
        // …/DownloadPic/A1preInstallPic.jpg.
        string path = Application.dataPath +"/DownloadPic/";
        path += mExtensionData.DeviceNo;
        mFilePathsList.Add(path + "preInstallPic.jpg");
        mFilePathsList.Add(path + "InstalledPic.jpg");
        mFilePathsList.Add(path + "FullPic.jpg");
        mFilePathsList.Add(path + "WeightSensorPic.jpg");
        mFilePathsList.Add(path + "FrontDoorPic.jpg");

        // The path list is registered once per device number; a later visit for the same number
        // keeps the list stored the first time.
        if (mExtensionData.DeviceNo != null && !gm.mPicPathForDeviceNoDict.ContainsKey(mExtensionData.DeviceNo))
        {
            gm.mPicPathForDeviceNoDict.Add(mExtensionData.DeviceNo, mFilePathsList);
        }

        mDownUrlDict.Add(0, "VehiclePhoto/" + mExtensionData.PreInstallPic);
        mDownUrlDict.Add(1, "VehiclePhoto/" + mExtensionData.InstalledPic);
        mDownUrlDict.Add(2, "VehiclePhoto/" + mExtensionData.FullPic);
        mDownUrlDict.Add(3, "VehiclePhoto/" + mExtensionData.WeightSensorPic);
        mDownUrlDict.Add(4, "VehiclePhoto/" + mExtensionData.FrontDoorPic);

        mDownCallBackDict.Add(0, "preInstallPicCallBack");
        mDownCallBackDict.Add(1, "InstalledPicCallBack");
        mDownCallBackDict.Add(2, "FullPicCallBack");
        mDownCallBackDict.Add(3, "WeightSensorPicCallBack");
        mDownCallBackDict.Add(4, "FrontDoorPicCallBack");

        mImageDict.Add(0, PreInstallPic);
        mImageDict.Add(1, AfterInstallPic);
        mImageDict.Add(2, FullPic);
        mImageDict.Add(3, WeightSensorPic);
        mImageDict.Add(4, FrontDoorPic);

        // Every slot starts with an empty string, so slots that are never downloaded still reach
        // RefreshPicData with an entry.
        mPicBase64Dict.Add(0, string.Empty);
        mPicBase64Dict.Add(1, string.Empty);
        mPicBase64Dict.Add(2, string.Empty);
        mPicBase64Dict.Add(3, string.Empty);
        mPicBase64Dict.Add(4, string.Empty);      

		StartCoroutine (DownPicReqWait ());
    }

	/// <summary>
	/// 加载图片资源
	/// </summary>
	/// <returns>The pic.</returns>
	private IEnumerator LoadPic()
	{
		// Each step shows one slot, waits 0.5 s, then starts a fresh coroutine for the next index
		// until iPicCount is reached.
		if (iPicIndex < iPicCount) {
			Debug.Log ("iPicIndex=" + iPicIndex + " iPicCount=" + iPicCount);
			SetPic (mImageDict [iPicIndex], gm.Base64StringToSprite (mPicBase64 [iPicIndex]));

			iPicIndex++;
			yield return new WaitForSeconds (0.5f);
			StartCoroutine (LoadPic ());
		}
	}

	private void SetPic(Image curPic, Sprite sp){
		float imageHeightRatio = 0;

		if (curPic == null) {
			return;
		}

		curPic.gameObject.SetActive (true);
		curPic.sprite = sp;

		// Only sprites taller than 400 get a scale factor. For example, an 800 px tall sprite
		// gives 400/800 = 0.5, so a 600x800 sprite is laid out at 600x800 and displayed at
		// 300x400.
		if (sp.rect.height > 400) {
			imageHeightRatio = (400.0f / sp.rect.height);
		}
         
		curPic.rectTransform.sizeDelta = new Vector2(sp.rect.width, sp.rect.height);

		// Sprites 400 px tall or shorter leave localScale as it already is.
		if (imageHeightRatio > 0) {
			curPic.rectTransform.localScale = new Vector3 (imageHeightRatio, imageHeightRatio, 0f);
		}
	}

	private IEnumerator DownPicReqWait(){
        // A slot is downloaded only if its Image is still hidden and the record names a photo for
        // it.
        if (!PreInstallPic.gameObject.activeSelf && !string.IsNullOrEmpty(mExtensionData.PreInstallPic))
        {
            mDownPic.Add(0, true);
        }
        else
        {
            mDownPic.Add(0, false);
        }

        if (!AfterInstallPic.gameObject.activeSelf && !string.IsNullOrEmpty(mExtensionData.InstalledPic))
        {
            mDownPic.Add(1, true);
        }
        else
        {
            mDownPic.Add(1, false);
        }

        if (!FullPic.gameObject.activeSelf && !string.IsNullOrEmpty(mExtensionData.FullPic))
        {
            mDownPic.Add(2, true);
        }
        else
        {
            mDownPic.Add(2, false);
        }

        // Slots 3 and 4, like 0-2, are gated on the image that each slot fills.
        if (!WeightSensorPic.gameObject.activeSelf && !string.IsNullOrEmpty(mExtensionData.WeightSensorPic))
        {
            mDownPic.Add(3, true);
        }
        else
        {
            mDownPic.Add(3, false);
        }

        if (!FrontDoorPic.gameObject.activeSelf && !string.IsNullOrEmpty(mExtensionData.FrontDoorPic))
        {
            mDownPic.Add(4, true);
        }
        else
        {
            mDownPic.Add(4,false);
        }

		// The wait grows by 1.5 s for each unit of iPicCount.
		float delayTime = 1.5f * iPicCount;
		yield return new WaitForSeconds (delayTime);

		Debug.Log (PreInstallPic.gameObject.activeSelf);

        Utils.ShowLoadingUI(null, false);
		iPicIndex = 0;
		StartCoroutine (DownPicReq ());
	}

    /// <summary>
    /// 下载照片
    /// </summary>
    private IEnumerator DownPicReq()
	{
		// Slots are walked by index from 0 up to mDownPic.Count, so the keys must stay contiguous
		// from 0.
		if (iPicIndex < mDownPic.Count) {
			float delayTime = 0;

            if (mDownPic[iPicIndex])
            {
				Debug.Log ("DownPicReq:--iPicIndex="+iPicIndex + " mDownPic=" + mDownPic.Count);
				// A pause follows only a slot that was requested. With flags
				// true,false,true,false,false, requests go out for slots 0 and 2 with about 1 s of
				// waiting before the loading dialog closes.
				delayTime = 0.5f;
                NetManager.GetInstance().Call(mDownUrlDict[iPicIndex], null, gameObject, "DownCallBack", false, true, mDownCallBackDict[iPicIndex]);
            }
            iPicIndex++;

			yield return new WaitForSeconds (delayTime);
			StartCoroutine(DownPicReq());
		}
        else
        {
            Utils.CloseLoadingDialog();
        }
    }

    /// <summary>
    /// 下载照片
    /// </summary>
    /// <param name="TexturePic_Down">Texture pic_ down.</param>
    private void DownPic(Texture2D TexturePic_Down, Image curPic, string WritePath, int index)
    {        
        // The sprite pivot is the bottom-left corner, and the sprite covers the whole texture.
        Sprite sp = Sprite.Create(TexturePic_Down, new Rect(0.0f, 0.0f, TexturePic_Down.width, TexturePic_Down.height), new Vector2(0.0f, 0.0f));
		SetPic (curPic, sp);
        isDown = true;
        // Any earlier entry for this slot is removed first so that Add does not fail on an
        // existing key.
        if (mPicBase64Dict.ContainsKey(index))
        {
            mPicBase64Dict.Remove(index);
        }

        mPicBase64Dict.Add(index, gm.ConvertImgToBase64(sp));
	}

    /// <summary>
    /// 读取本地照片
    /// </summary>
    /// <param name="picPath">Pic path.</param>
    /// <param name="curPic">Current pic.</param>
    private void ReadPicByIO(string picPath, Image curPic)
    {
		// Reads the file through GameManager with 300 and 300 as its size arguments; a null result
		// leaves the Image unchanged.
		Sprite sp = gm.LoadFileByIO(picPath, 300, 300);
		if (sp != null) {
			SetPic (curPic, sp);
		}
    }

    public void preInstallPicCallBack(Texture2D TexturePic)
    {
        DownPic(TexturePic, mImageDict[0], mFilePathsList[0], 0);
    }

    public void InstalledPicCallBack(Texture2D TexturePic)
    {
        DownPic(TexturePic, mImageDict[1], mFilePathsList[1], 1);
    }

    public void FullPicCallBack(Texture2D TexturePic)
    {
        DownPic(TexturePic, mImageDict[2], mFilePathsList[2], 2);
    }

    public void FrontDoorPicCallBack(Texture2D TexturePic)
    {
        DownPic(TexturePic, mImageDict[4], mFilePathsList[4], 4);
    }

    public void WeightSensorPicCallBack(Texture2D TexturePic)
    {
        // The handler order in this class differs, but each handler passes its own slot index, so
        // index 3 is the weight sensor photo.
        DownPic(TexturePic, mImageDict[3], mFilePathsList[3], 3);
    }

    public void DownCallBack(string data)
    {
        Debug.Log(data);
    }

    #endregion

    #region 点击事件

    /// <summary>
    /// 设备信息更新，跳转到数据更新页面
    /// </summary>
    public void OnClickUpdate()
    {
        GameManager.GetInstance().UiCtrlType = UIControlTYPE.Update;
		new LoaderScene("DevVehicleRegisterScene", this, null, false, false).load();
    }

    /// <summary>
    /// 设备核验
    /// </summary>
    public void OnClickCheck()
    {
		if (!Utils.HasNetwork()) {
			Utils.ShowLoadingUI ("网络连接失败\n请重试", true);
			return;
		}

        Utils.ShowLoadingUI(null, false);
        WWWForm form = new WWWForm();
        Dictionary<string, string> headers = form.headers;
        // The request is tagged with the stored user id, and 1 is used when none has been saved.
        headers["UserId"] = PlayerPrefs.GetInt("UserID", 1).ToString();
        // The check request body is built from the device number as it is shown on screen, not
        // from the record.
        byte[] body = NetManager.GetInstance().GetCheckDevBody(DeviceName.text);
		NetManager.GetInstance().Call("DeviceItemByLocation", null, headers, body, gameObject, "CheckDevCallBack", true);
    }

    private void CheckDevCallBack(string data){
		Utils.CloseLoadingDialog ();
		// The reply is handed to GameManager; the check info scene is loaded only when that call
		// returns false.
		bool isJump = gm.SetDeviceItemLocationInfo (data);
		if (!isJump) {
			new LoaderScene ("CheckDevInfoScene", this, null, false, false).load ();
		}
    }

    /// <summary>
    /// 返回
    /// </summary>
    public void OnClickBack()
    {
		// Uses the back scene chosen in Start.
		new LoaderScene(gm.BackScene, this, null, false, false).load();
    }

    #endregion
    
    /// <summary>
    /// 界面消除时存储相关路径
    /// </summary>
    private void OnDisable()
    {
        // Base64 data is written back only after at least one photo has arrived, so leaving before
        // any download finishes stores nothing.
        if (mExtensionData != null && mExtensionData.DeviceNo != null && isDown)
        {           
            gm.m_ConstructionData.RefreshPicData(mExtensionData.DeviceNo, mPicBase64Dict);
        }
    }
}
