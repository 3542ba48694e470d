/*
 * Drives the form for registering a device on a vehicle, or updating one already registered: four
 * text fields, ten signal toggles with indicator images, and five photo slots. It uploads
 * everything as a POST form. Awake records the static instance and disables upload. Start builds
 * three index-keyed dictionaries for slots 0 to 4: picker file names, preview Images, and base64
 * of photos picked this session. It then assigns ExtensionData, whose setter runs InitUI to fill
 * the form and restore cached photos. Native photo results come back through OnAvaterCallBack0 to
 * 4 into PicCallBack. After a successful upload, the session's base64 photos are handed to the
 * construction data under the device number, which InitUI looks up on a later visit.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class DevVehicleRegisterCtrl : MonoBehaviour
{
    /// <summary>
    /// Preset applied by SetStatus: Ten turns on all ten toggles, Four turns on only Anode,
    /// Cathode, Speed and CutOffOilPower, and Custom turns all off.
    /// </summary>
    public enum TYPE
    {
        Ten,
        Four,
        Custom
    };
    #region UI组件
    public InputField DeviceName;
    public InputField VehicleNo;
    public InputField Phone;
    public InputField Company;
    public Text Text10;
    public Text Text4;
    public Text TextAuto;

    //预装照片
    public Image PreInstallPic;
    //安装后
    public Image AfterInstallPic;
    //满载
    public Image FullPic;
    //衡器传感器
    public Image WeightSensorPic;
    //车厢门
    public Image FrontDoorPic;

    public Toggle TgAcc;
    public Toggle TgLeftTurn;
    public Toggle TgRightTurn;
    public Toggle TgLowLight;
    public Toggle TgDistanceLight;
    public Toggle TgBreaking;
    public Toggle TgAnode;
    public Toggle TgCathode;
    public Toggle TgSpeed;
    public Toggle TgCutOffOilPower;
    public Image TgImgAcc;
    public Image TgImgLeftTurn;
    public Image TgImgRightTurn;
    public Image TgImgLowLight;
    public Image TgImgDistanceLight;
    public Image TgImgBreaking;
    public Image TgImgAnode;
    public Image TgImgCathode;
    public Image TgImgSpeed;
    public Image TgImgCutOffOilPower;
    public Button BtnUpload;
    #endregion
    #region 变量
    /// <summary>
    /// Defaults to Ten, the first enum member. InitUI applies it before the stored DevStatus
    /// values, so stored values win whenever DevStatus is present.
    /// </summary>
    [HideInInspector]
    public TYPE Type;
    private GameManager gm;
    /// <summary>
    /// Keys 0 to 4 in mPicDict, mImageDict and mPicBase64Dict name the same slot: pre-install,
    /// installed, full load, weight sensor, front door.
    /// </summary>
    private Dictionary<int, string> mPicDict;
    private Dictionary<int, Image> mImageDict;
    /// <summary>
    /// Seeded with empty strings for all five slots in Start. SavePic replaces an entry when a
    /// photo is picked.
    /// </summary>
    private Dictionary<int, string> mPicBase64Dict;
    /// <summary>
    /// Cached photo list for the current device, walked by the LoadPic coroutine; iPicIndex is the
    /// next entry to show and iPicCount the list length.
    /// </summary>
    Dictionary<int,string> mPicBase64;
    int iPicIndex=0;
    int iPicCount = 0;
    /// <summary>
    /// Set by the first instance to run Awake; later instances do not replace it.
    /// </summary>
    private static DevVehicleRegisterCtrl Instance = null;
    private NativeHandle m_Native;

    private DevVehicleExtensionData mExtensionData;
    /// <summary>
    /// Assigning runs InitUI, which reads gm and, through the coroutine, mImageDict. Start
    /// therefore assigns it only after both exist.
    /// </summary>
    public DevVehicleExtensionData ExtensionData
    {
        get { return mExtensionData; }
        set
        {
            mExtensionData = value;
            InitUI();
        }
    }
    ConstructionOrderData mOrderData;
    public ConstructionOrderData OrderData
    {
        get { return mOrderData; }
        set { mOrderData=value; }
    }

    public static DevVehicleRegisterCtrl GetInstance()
    {
        return Instance;
    }
    #endregion
    #region 基本方法

    /// <summary>
    /// Clears the four text fields and binds toggle listeners. It then applies the Type preset and
    /// overlays every non-null value from the extension data. Last, it starts loading cached photos
    /// for the device number.
    /// </summary>
    void InitUI()
    {
        DeviceName.text = string.Empty;
        VehicleNo.text = string.Empty;
        Company.text = string.Empty;
        Phone.text = string.Empty;
        OrderData = gm.m_ConstructionOrderData;
        // Bound before SetStatus and the DevStatus copy, so any toggle those steps flip also
        // recolours its indicator image.
        AddTgListeners();
        SetStatus(Type);

        // Without extension data the form keeps only empty fields and the Type preset.
        if (mExtensionData == null)
        {
            return;
        }
        if (mExtensionData.DeviceNo != null)
        {
            DeviceName.text = mExtensionData.DeviceNo;
        }
        if (mExtensionData.VehicleNo != null)
        {
            VehicleNo.text = mExtensionData.VehicleNo;
        }
        if (mExtensionData.CompanyName != null)
        {
            Company.text = mExtensionData.CompanyName;
        }

        if (mExtensionData.DriverPhoneNum != null)
        {
            Phone.text = mExtensionData.DriverPhoneNum;
        }
        // Stored signal states override the preset set just above.
        if (mExtensionData.DevStatus != null)
        {
            TgAcc.isOn = mExtensionData.DevStatus.ACC;
            TgLeftTurn.isOn = mExtensionData.DevStatus.LeftTurn;
            TgRightTurn.isOn = mExtensionData.DevStatus.RightTurn;
            TgLowLight.isOn = mExtensionData.DevStatus.LowLight;
            TgDistanceLight.isOn = mExtensionData.DevStatus.DistanceLight;
            TgBreaking.isOn = mExtensionData.DevStatus.Breaking;
            TgAnode.isOn = mExtensionData.DevStatus.Anode;
            TgCathode.isOn = mExtensionData.DevStatus.Cathode;
            TgSpeed.isOn = mExtensionData.DevStatus.Speed;
            TgCutOffOilPower.isOn = mExtensionData.DevStatus.CutOffOilPower;
        }
        // Cached photos are looked up by device number; nothing is loaded when the device has no
        // number, no entry or an empty list.
        if (gm.m_ConstructionData.PicBase64ListData.Count > 0)
        {
            if (mExtensionData.DeviceNo != null && gm.m_ConstructionData.PicBase64ListData.ContainsKey(mExtensionData.DeviceNo))
            {
                mPicBase64 = gm.m_ConstructionData.PicBase64ListData[mExtensionData.DeviceNo];
                if (mPicBase64 != null)
                {
                    iPicCount = mPicBase64.Count;
                    if (iPicCount > 0)
                    {
                        // The loading dialog opened here is closed by the LoadPic coroutine once
                        // iPicIndex reaches iPicCount.
                        Utils.ShowLoadingUI();
                        StartCoroutine(LoadPic());
                    }
                }
            }
        }
    }
    /// <summary>
    /// Shows one cached photo every 0.5 s by starting a new coroutine per step, and closes the
    /// loading dialog after the last. Cached entries beyond index 4 have no Image in mImageDict,
    /// and an empty entry, a slot without a photo, shows nothing.
    /// </summary>
    IEnumerator LoadPic()
    {
        if (iPicIndex < iPicCount)
        {
            Debug.Log("iPicIndex="+iPicIndex + " iPicCount=" + iPicCount);
            if (!string.IsNullOrEmpty(mPicBase64[iPicIndex]))
            {
                SetPic(mImageDict[iPicIndex], gm.Base64StringToSprite(mPicBase64[iPicIndex]));
            }
            // Advanced even for empty entries, so list position and slot key stay aligned: entry 2
            // always fills FullPic.
            iPicIndex++;
            yield return new WaitForSeconds(0.5f);
            StartCoroutine(LoadPic());

        }
        else
        {
            Utils.CloseLoadingDialog();
        }

    }

    /// <summary>
    /// Shows the sprite in the slot at its pixel size. If the sprite is taller than 400, the slot
    /// is scaled so it displays 400 high. Example: an 800-high, 300-wide sprite gets scale 400/800
    /// = 0.5 and shows as 150 by 400. A null slot Image returns without change.
    /// </summary>
    private void SetPic(Image curPic, Sprite sp)
    {
        float scale = 0.0f;
        if (curPic == null)
        {
            return;
        }
        // A slot becomes active only here; OnClickUpload treats an active slot as one holding a
        // photo.
        curPic.gameObject.SetActive(true);
        curPic.sprite = sp;
        curPic.rectTransform.sizeDelta = new Vector2(sp.rect.width, sp.rect.height);
        if (sp.rect.height > 400.0f)
        {
            scale = 400.0f / sp.rect.height;
            if (scale > 0.0f)
            {
                curPic.rectTransform.localScale = new Vector3(scale, scale, 0);
            }
        }
    }   
    /// <summary>
    /// Upload stays disabled until EnableButtonUpload, started in Start, re-enables it after 10
    /// seconds.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        BtnUpload.interactable = false;
    }
    // Use this for initialization
    void Start()
    {
        // Bridge to the native photo picker used by OnClickPic.
        m_Native = new NativeHandle();

        // File names the native picker writes into the fixed folder read by LoadPic(name, img,
        // index).
        mPicDict = new Dictionary<int, string>();
        mPicDict.Add(0, "preInstallPic.jpg");
        mPicDict.Add(1, "InstalledPic.jpg");
        mPicDict.Add(2, "FullPic.jpg");
        mPicDict.Add(3, "WeightSensorPic.jpg");
        mPicDict.Add(4, "FrontDoorPic.jpg");

        mImageDict = new Dictionary<int, Image>();
        mImageDict.Add(0, PreInstallPic);
        mImageDict.Add(1, AfterInstallPic);
        mImageDict.Add(2, FullPic);
        mImageDict.Add(3, WeightSensorPic);
        mImageDict.Add(4, FrontDoorPic);

        mPicBase64Dict = new Dictionary<int, string>();
        mPicBase64Dict.Add(0, string.Empty);
        mPicBase64Dict.Add(1, string.Empty);
        mPicBase64Dict.Add(2, string.Empty);
        mPicBase64Dict.Add(3, string.Empty);
        mPicBase64Dict.Add(4, string.Empty);
        // gm must be set before ExtensionData is assigned below, since the setter's InitUI reads
        // it.
        gm = GameManager.GetInstance();
        gm.CurCanvas = GameObject.Find("Canvas");

        ExtensionData = gm.m_ConstructionData.DevVehicleExtensionData;

        // Back leads to the construction list when the screen was opened for registration,
        // otherwise to the extension scene.
        gm.BackScene = "ConstructionListScene";
        if (gm.UiLoadType != UIControlTYPE.Register)
        {
            gm.BackScene = "DevVehicleExtensionScene";
        }
        StartCoroutine(EnableButtonUpload());
    }

    private void OnDestroy()
    {
        // Drops the session's base64 photos held by this instance.
        mPicBase64Dict.Clear();
        Destroy(gameObject);
    }



    public void OnClickBack()
    {
        // BackScene is set in Start, or by CallBackData before it leaves for the extension scene.
        new LoaderScene(gm.BackScene, this, null, false, false).load();
    }
    #endregion

    #region 按钮事件
    /// <summary>
    /// 查询设备
    /// </summary>
    public void OnClickSearch()
    {
        if (!Utils.HasNetwork())
        {
            Utils.ShowLoadingUI("网络连接失败\n请重试", true);
            return;
        }
        Utils.ShowLoadingUI();
        WWWForm form = new WWWForm();
        // UserId header comes from the saved UserID preference, 1 when none is stored.
        Dictionary<string, string> headers = form.headers;
        headers["UserId"] = PlayerPrefs.GetInt("UserID", 1).ToString();
        string url = NetManager.GetInstance().GetDeviceItemUrl(DeviceName.text);
        // NetManager delivers the reply by method name to CallBackData on this GameObject.
        NetManager.GetInstance().Call(url, null, headers, null, gameObject, "CallBackData");
    }

    /// <summary>
    /// SetDevVehicleExtensionInfo returns true when it has shown an error. Only on success does it
    /// open the extension scene, with Back set to return here.
    /// </summary>
    void CallBackData(string data)
    {
        Utils.CloseLoadingDialog();
        bool bShowError = GameManager.GetInstance().SetDevVehicleExtensionInfo(data);
        if (!bShowError)
        {
            gm.BackScene = "DevVehicleRegisterScene";
            new LoaderScene("DevVehicleExtensionScene", this, null, false, false).load();
        }
    }

    /// <summary>
    /// OnClick10, OnClick4 and OnCustom only apply their preset; values loaded from DevStatus are
    /// overwritten.
    /// </summary>
    public void OnClick10()
    {
        SetStatus(TYPE.Ten);
    }
    public void OnClick4()
    {
        SetStatus(TYPE.Four);
    }
    public void OnCustom()
    {
        SetStatus(TYPE.Custom);

    }
    /// <summary>
    /// Index 0 to 4 picks the file name, and the callback name "OnAvaterCallBack" + index resolves
    /// to one of the five handlers below. The loading dialog is closed by PicCallBack or LoadPic.
    /// </summary>
    public void OnClickPic(int index)
    {
        Utils.ShowLoadingUI();
        m_Native.SettingAvaterFormMobile("Canvas", "OnAvaterCallBack" + index, mPicDict[index]);
    }

    private void Callback_PickImage_With_Base64(string base64)
    {
    }
    private void Callback_imageSavedToAlbum(string msg)
    {
        Debug.Log("------Register------SavedToAlbum:" + msg);
        Utils.ShowMsgBox(msg);
    }
    void SaveToAlbum()
    {
    }

    /// <summary>
    /// 预装图片回调
    /// </summary>
    void OnAvaterCallBack0(string strResult)
    {
        PicCallBack(strResult, 0);
    }
    /// <summary>
    /// 安装后照片回调
    /// </summary>
    void OnAvaterCallBack1(string strResult)
    {
        PicCallBack(strResult, 1);
    }
    /// <summary>
    /// 满载回调
    /// </summary>
    void OnAvaterCallBack2(string strResult)
    {
        PicCallBack(strResult, 2);
    }
    /// <summary>
    /// 衡器传感器回调
    /// </summary>
    void OnAvaterCallBack3(string strResult)
    {
        PicCallBack(strResult, 3);
    }
    /// <summary>
    /// 车厢门照片回调
    /// </summary>
    void OnAvaterCallBack4(string strResult)
    {
        PicCallBack(strResult, 4);
    }
    /// <summary>
    /// Matches the native result text against the enum member names. Success loads the saved file
    /// into the slot; cancel and failure show a message and close the dialog.
    /// </summary>
    private void PicCallBack(string strResult, int index)
    {
        if (strResult.Equals(ENUM_AVATAR_RESULT.eResult_Success.ToString()))
        {
            LoadPic(mPicDict[index], mImageDict[index], index);
        }
        else if (strResult.Equals(ENUM_AVATAR_RESULT.eResult_Cancel.ToString()))
        {
            Utils.ShowMsgBox("取消");
            Utils.CloseLoadingDialog();
        }
        else if (strResult.Equals(ENUM_AVATAR_RESULT.eResult_Failed.ToString()))
        {
            Utils.ShowMsgBox("失败");
            Utils.CloseLoadingDialog();
        }
    }
    /// <summary>
    /// Reads the image the native picker saved, loaded at 300 by 300. If it cannot be loaded,
    /// the preview is not updated; the dialog closes either way.
    /// </summary>
    void LoadPic(string name, Image img, int index)
    {
        // The folder is fixed, so it must be where the native picker writes mPicDict's file names.
        string path = "/mnt/sdcard/com.garbetra.shigongbaobao/files/" + name;
        Sprite sp = gm.LoadFileByIO(path, 300, 300);
        if (sp != null)
        {
            SetPic(img, sp);
            // Keeps the photo's base64 for RegisterCallBack to hand to the construction data.
            SavePic(index, sp);
        }
        Utils.CloseLoadingDialog();
    }
    /// <summary>
    /// Replaces the slot's entry: the base64 of the sprite when one is given, otherwise strBase64,
    /// empty by default. Removing first keeps Add from failing on the five keys seeded in Start.
    /// </summary>
    void SavePic(int index, Sprite sp, string strBase64 = "")
    {
        if (mPicBase64Dict.ContainsKey(index))
        {
            mPicBase64Dict.Remove(index);
        }
        if (sp != null)
        {
            mPicBase64Dict.Add(index, gm.ConvertImgToBase64(sp));
        }
        else
        {
            mPicBase64Dict.Add(index, strBase64);
        }
    }
    /// <summary>
    /// 上传
    /// </summary>
    public void OnClickUpload()
    {
        if (!Utils.HasNetwork())
        {
            Utils.ShowLoadingUI("网络连接失败\n请重试", true);
            return;
        }
        Utils.ShowLoadingUI();

        string PreInstallPicBase64 = string.Empty;
        string AfterInstallPicBase64 = string.Empty;
        string FullPicBase64 = string.Empty;
        string WeightSensorPicBase64 = string.Empty;
        string FrontDoorPicBase64 = string.Empty;
        // Inactive slots have no photo and are sent as empty strings; active ones are re-encoded
        // from the sprite on screen.
        if (PreInstallPic.gameObject.activeSelf)
        {
            PreInstallPicBase64 = gm.ConvertImgToBase64(PreInstallPic.sprite);
        }
        if (AfterInstallPic.gameObject.activeSelf)
        {
            AfterInstallPicBase64 = gm.ConvertImgToBase64(AfterInstallPic.sprite);
        }
        if (FullPic.gameObject.activeSelf)
        {
            FullPicBase64 = gm.ConvertImgToBase64(FullPic.sprite);
        }
        if (WeightSensorPic.gameObject.activeSelf)
        {
            WeightSensorPicBase64 = gm.ConvertImgToBase64(WeightSensorPic.sprite);
        }
        if (FrontDoorPic.gameObject.activeSelf)
        {
            FrontDoorPicBase64 = gm.ConvertImgToBase64(FrontDoorPic.sprite);
        }

        // New registrations use the current order's Id. Update mode takes ConstructionId from the
        // extension data, adds its Id, and sends CompanyId only when it is 0 or more, otherwise
        // empty.
        int constructionId = mOrderData.Id;
        string companyId = string.Empty;

        string head = "{";
        if (gm.UiCtrlType == UIControlTYPE.Update)
        {
            head = "{\"Id\":" + mExtensionData.Id + ",";
            constructionId = mExtensionData.ConstructionId;
            if (mExtensionData.CompanyId >= 0)
            {
                companyId = mExtensionData.CompanyId.ToString();
            }
        }

        // This JSON text is only written to the log below; the request itself carries the form
        // fields.
        string signCmd = head + "\"ConstructionId\":\"" + constructionId
                                      + "\",\"DeviceNo\":\"" + DeviceName.text
                                      + "\",\"VehicleNo\":\"" + VehicleNo.text
                                      + "\",\"PreInstallPic\":\"" + PreInstallPicBase64
                                      + "\",\"InstalledPic\":\"" + AfterInstallPicBase64
                                      + "\",\"FullPic\":\"" + FullPicBase64
                                      + "\",\"WeightSensorPic\":\"" + WeightSensorPicBase64
                                      + "\",\"FrontDoorPic\":\"" + FrontDoorPicBase64
                                      + "\",\"ACC\":\"" + TgAcc.isOn
                                      + "\",\"Speed\":\"" + TgSpeed.isOn
                                      + "\",\"Breaking\":\"" + TgBreaking.isOn
                                      + "\",\"LeftTurn\":\"" + TgLeftTurn.isOn
                                      + "\",\"RightTurn\":\"" + TgRightTurn.isOn
                                      + "\",\"DistanceLight\":\"" + TgDistanceLight.isOn
                                      + "\",\"LowLight\":\"" + TgLowLight.isOn
                                      + "\",\"CutOffOilPower\":\"" + TgCutOffOilPower.isOn
                                      + "\",\"Anode\":\"" + TgAnode.isOn
                                      + "\",\"Cathode\":\"" + TgCathode.isOn
                                      + "\",\"DriverPhoneNum\":\"" + Phone.text
                                      + "\",\"CompanyName\":\"" + Company.text
                                      + "\",\"CompanyId\":\"" + companyId + "\"}";
        Debug.Log("登记上传:" + signCmd);
        WWWForm form = new WWWForm();
        if (gm.UiCtrlType == UIControlTYPE.Update)
        {
            form.AddField("Id", mExtensionData.Id);
        }
        form.AddField("ConstructionId", constructionId);
        form.AddField("DeviceNo", DeviceName.text);
        form.AddField("VehicleNo", VehicleNo.text);
        form.AddField("PreInstallPic", PreInstallPicBase64);
        form.AddField("InstalledPic", AfterInstallPicBase64);
        form.AddField("FullPic", FullPicBase64);
        form.AddField("WeightSensorPic", WeightSensorPicBase64);
        form.AddField("FrontDoorPic", FrontDoorPicBase64);
        // Toggle states go as bool.ToString, which gives "True" or "False".
        form.AddField("ACC", TgAcc.isOn.ToString());
        form.AddField("Speed", TgSpeed.isOn.ToString());
        form.AddField("Breaking", TgBreaking.isOn.ToString());
        form.AddField("LeftTurn", TgLeftTurn.isOn.ToString());
        form.AddField("RightTurn", TgRightTurn.isOn.ToString());
        form.AddField("DistanceLight", TgDistanceLight.isOn.ToString());
        form.AddField("LowLight", TgLowLight.isOn.ToString());
        form.AddField("CutOffOilPower", TgCutOffOilPower.isOn.ToString());
        form.AddField("Anode", TgAnode.isOn.ToString());
        form.AddField("Cathode", TgCathode.isOn.ToString());
        form.AddField("DriverPhoneNum", Phone.text);
        form.AddField("CompanyName", Company.text);
        form.AddField("CompanyId", companyId);

        Dictionary<string, string> headers = form.headers;
        headers["UserId"] = PlayerPrefs.GetInt("UserID", 1).ToString();
        // Update mode sends the same form with a PUT method override; registration stays a plain
        // POST.
        if (gm.UiCtrlType == UIControlTYPE.Update)
        {
            headers.Add("X-HTTP-Method-Override", "PUT");
        }
        NetManager.GetInstance().Call("Register", form, headers, null, gameObject, "RegisterCallBack");
    }

    /// <summary>
    /// CheckShowErrorTip returns true when it has shown an error, and nothing is stored then. On
    /// success the session photos are saved under the device number currently typed, which is the
    /// key InitUI looks up.
    /// </summary>
    private void RegisterCallBack(string data)
    {
        Utils.CloseLoadingDialog();
        JSONObject jsonObject = new JSONObject(data);

        bool bError = gm.CheckShowErrorTip(jsonObject);
        if (bError)
        {
            return;
        }

        //图片存入ConstructionData
        gm.m_ConstructionData.RefreshPicData(DeviceName.text, mPicBase64Dict);
        Utils.ShowMsgBox("上传成功!");
    }
    #endregion

    /// <summary>
    /// Along with the toggles, the chosen preset's label turns white and the other two turn
    /// half-transparent black.
    /// </summary>
    void SetStatus(TYPE type)
    {
        if (type == TYPE.Custom)
        {
            TgAcc.isOn = false;
            TgLeftTurn.isOn = false;
            TgRightTurn.isOn = false;
            TgLowLight.isOn = false;
            TgDistanceLight.isOn = false;
            TgBreaking.isOn = false;
            TgAnode.isOn = false;
            TgCathode.isOn = false;
            TgSpeed.isOn = false;
            TgCutOffOilPower.isOn = false;
            Text10.color = new Color(0, 0, 0, 0.5f);
            Text4.color = new Color(0, 0, 0, 0.5f);
            TextAuto.color = Color.white;
        }
        else if (type == TYPE.Ten)
        {
            TgAcc.isOn = true;
            TgLeftTurn.isOn = true;
            TgRightTurn.isOn = true;
            TgLowLight.isOn = true;
            TgDistanceLight.isOn = true;
            TgBreaking.isOn = true;
            TgAnode.isOn = true;
            TgCathode.isOn = true;
            TgSpeed.isOn = true;
            TgCutOffOilPower.isOn = true;
            Text10.color = Color.white;
            Text4.color = new Color(0, 0, 0, 0.5f);
            TextAuto.color = new Color(0, 0, 0, 0.5f);
        }
        else
        {
            TgAcc.isOn = false;
            TgLeftTurn.isOn = false;
            TgRightTurn.isOn = false;
            TgLowLight.isOn = false;
            TgDistanceLight.isOn = false;
            TgBreaking.isOn = false;
            TgAnode.isOn = true;
            TgCathode.isOn = true;
            TgSpeed.isOn = true;
            TgCutOffOilPower.isOn = true;
            Text10.color = new Color(0, 0, 0, 0.5f);
            Text4.color = Color.white;
            TextAuto.color = new Color(0, 0, 0, 0.5f);
        }
    }
    /// <summary>
    /// Indicator is white when on and half-transparent black when off, the same colours SetStatus
    /// uses for the preset labels.
    /// </summary>
    void OnValueChanged(Toggle tg, Image tgImg)
    {
        if (tg.isOn)
        {
            tgImg.color = Color.white;
        }
        else
        {
            tgImg.color = new Color(0, 0, 0, 0.5f);
        }
    }
    void AddTgListeners()
    {
        // Listeners are removed first because InitUI runs on every ExtensionData assignment;
        // otherwise each assignment would add another copy.
        TgAcc.onValueChanged.RemoveAllListeners();
        TgAcc.onValueChanged.AddListener((bool check) => { OnValueChanged(TgAcc, TgImgAcc); });
        TgLeftTurn.onValueChanged.RemoveAllListeners();
        TgLeftTurn.onValueChanged.AddListener((bool check) => { OnValueChanged(TgLeftTurn, TgImgLeftTurn); });
        TgRightTurn.onValueChanged.RemoveAllListeners();
        TgRightTurn.onValueChanged.AddListener((bool check) => { OnValueChanged(TgRightTurn, TgImgRightTurn); });
        TgLowLight.onValueChanged.RemoveAllListeners();
        TgLowLight.onValueChanged.AddListener((bool check) => { OnValueChanged(TgLowLight, TgImgLowLight); });
        TgDistanceLight.onValueChanged.RemoveAllListeners();
        TgDistanceLight.onValueChanged.AddListener((bool check) => { OnValueChanged(TgDistanceLight, TgImgDistanceLight); });
        TgBreaking.onValueChanged.RemoveAllListeners();
        TgBreaking.onValueChanged.AddListener((bool check) => { OnValueChanged(TgBreaking, TgImgBreaking); });
        TgAnode.onValueChanged.RemoveAllListeners();
        TgAnode.onValueChanged.AddListener((bool check) => { OnValueChanged(TgAnode, TgImgAnode); });
        TgCathode.onValueChanged.RemoveAllListeners();
        TgCathode.onValueChanged.AddListener((bool check) => { OnValueChanged(TgCathode, TgImgCathode); });
        TgSpeed.onValueChanged.RemoveAllListeners();
        TgSpeed.onValueChanged.AddListener((bool check) => { OnValueChanged(TgSpeed, TgImgSpeed); });
        TgCutOffOilPower.onValueChanged.RemoveAllListeners();
        TgCutOffOilPower.onValueChanged.AddListener((bool check) => { OnValueChanged(TgCutOffOilPower, TgImgCutOffOilPower); });
    }

    private char PhoneValidate(char charToValidate)
    {
        Debug.Log(charToValidate);
        return charToValidate;
    }

    /// <summary>
    /// Started from Start; this is the only place BtnUpload is re-enabled after Awake disables it.
    /// </summary>
    IEnumerator EnableButtonUpload()
    {
        yield return new WaitForSeconds(10.0f);
        BtnUpload.interactable = true;
    }
}
