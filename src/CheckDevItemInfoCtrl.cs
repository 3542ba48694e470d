/*
 * Shows one device's latest GPS and vehicle status on a Unity screen and sends remote commands to
 * it. Start takes the GpsData left in GameManager's shared data, and the property's setter fills
 * the labels and toggles; Start then builds the common JSON head that SetBodyData puts in front of
 * every command body. Command buttons post to DistributeBatch, while location refreshes go to
 * DeviceItemByLocation and come back through LocationCallBack into the same setter. A lamp command
 * is shown on its button at once. After the server replies, a coroutine chain re-queries the
 * location every 8 seconds until the reported lamp matches or the poll limit is reached, and
 * lightType carries the pending command between these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//当前页面状态
public enum LightType
{
    /// <summary>
    /// None means no lamp command is waiting for confirmation; RefreshUIData rewrites the three
    /// lamp buttons only in this state, or when a reply confirms the pending command and sets it
    /// back to None.
    /// </summary>
    None,
    Red,
    Yellow,
    Green,
    /// <summary>
    /// Close stands for a pending switch-off; Attach.LeightOn confirms it, not any of the three
    /// colour flags.
    /// </summary>
    Close,
}

public class CheckDevItemInfoCtrl : MonoBehaviour
{
    /// <summary>
    /// Setting this refreshes the screen immediately through SetUIData, which reads gm, so gm has
    /// to be assigned before the first set, as Start does.
    /// </summary>
    public GpsData GpsData
    {
        get { return mGpsData; }
        set
        {
            mGpsData = value;
            SetUIData();
        }
    }

    public Text DeviceName;         //设备名
    public Text VehicleName;        //车辆名
    public Text CompanyName;        //公司名
    public Text VehicleStatus;      //车辆状态
    public Text GpsDateTime;        //定位时间
    public Text PoiInfo;            //定位地点
    public Text Speed;              //时速

    public Text Weight;             //渣土重量
    public Text Leight;             //顶灯状态
    public Text FrontDoor;          //车门状态
    public Image ImgRedF;           //红灯闪按钮
    public Image ImgYellowF;        //黄灯闪按钮
    public Image ImgGreenF;         //绿灯闪按钮
    public Text TextRedF;           //红灯闪文字
    public Text TextYellowF;        //黄灯闪文字
    public Text TextGreenF;         //绿灯闪文字

    public Toggle TgAcc;                        //ACC
    public Toggle TgLeftTurn;                   //左转灯
    public Toggle TgRightTurn;                  //右转灯
    public Toggle TgLowLight;                   //小灯
    public Toggle TgDistanceLight;              //远光灯
    public Toggle TgBreaking;                   //刹车灯
    public Toggle TgCutOffOilPower;             //切断油电
    //图片开关
    public Image TgImgAcc;
    public Image TgImgLeftTurn;
    public Image TgImgRightTurn;
    public Image TgImgLowLight;
    public Image TgImgDistanceLight;
    public Image TgImgBreaking;
    public Image TgImgCutOffOilPower;

    private string strMsg;                       //测试意向内容
    private bool isInit = true;                 //是否首次进入
    private bool isClose = false;               //是否全灭
    private bool isRefresh = false;             //是否刷新控件文字（进入当前界面首次点击时）
    /// <summary>
    /// Caps the polling chain in RefreshWithClickLight; with 8-second waits, ten rounds span about
    /// 80 seconds before ResetLightState takes over.
    /// </summary>
    private int iMaxRefreshCount = 10;          //最大自动刷新次数(间隔8秒)
    /// <summary>
    /// Only OnClickFlicker sets this to true, and every other command clears it, so a reply starts
    /// lamp polling only if no other command was pressed since the lamp press.
    /// </summary>
    private bool isClickBtnLight = false;       //判断是否点击了顶灯控制
    private Color btnColor;                     //按钮原色
    private LightType lightType;                //当前页面状态
    private int iRefreshCount = 0;              //刷新次数
    /// <summary>
    /// Kept so a newer lamp command can stop the previous chain; each round of the chain overwrites
    /// it with the next coroutine.
    /// </summary>
    private Coroutine mRefreshCoroutine;        //当前的顶灯刷新协程
    GameManager gm;                             //生成一个游戏管理类对象
    /// <summary>
    /// JSON head shared by all commands, left without its closing brace so the tail passed to
    /// SetBodyData can append more fields.
    /// </summary>
    private string strCenterBody;
    private GpsData mGpsData;       //保存请求返回对象

    void Awake()
    {
        // Captured in Awake, before any code recolours ImgRedF, and used as the idle colour for
        // all three lamp buttons.
        btnColor = ImgRedF.color;
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("CheckDevItemInfoCtrl:Start");
        AddTgListeners();
        gm = GameManager.GetInstance();
        gm.CurCanvas = GameObject.Find("Canvas");
        // The setter fills DeviceName, which GetDepartmentNameReq and strCenterBody read below, so
        // this assignment has to stay ahead of them.
        GpsData = gm.m_ConstructionData.GPSData;
        // Clears the shared slot once this screen holds the reference.
        gm.m_ConstructionData.GPSData = null;
        GetDepartmentNameReq();
        // UserID falls back to 1 when PlayerPrefs has no stored value.
        string id = PlayerPrefs.GetInt("UserID", 1).ToString();
        string name = PlayerPrefs.GetString("UserName");
        string phonenum = DeviceName.text;

        // Example: SetBodyData("tg_locationQuery", "}") yields the command name, then this head,
        // then a brace that closes the object right after the PhoneNum value.
        strCenterBody = "|||typename|||{\"UserId\":\"" + id + "\",\"UserName\":\"" + name + "\",\"RequestId\":null,\"PhoneNum\":\"" + phonenum + "\"";

        // OnClickBack loads whichever scene is chosen here, and the device list replaces the
        // default only when UiLoadType is CheckSelfPhone.
        gm.BackScene = "DevVehicleExtensionScene";
        if (gm.UiLoadType == UIControlTYPE.CheckSelfPhone)
        {
            gm.BackScene = "DeviceListScene";
        }
    }

    //显示界面数据
    private void SetUIData()
    {
        // With no GPS data, the names come from DevVehicleExtensionData if present, otherwise from
        // m_VehicleInfo, and all seven toggles are switched off.
        if (mGpsData == null)
        {
            //设置数据
            if (gm.m_ConstructionData.DevVehicleExtensionData != null)
            {
                DeviceName.text = gm.m_ConstructionData.DevVehicleExtensionData.DeviceNo;
                VehicleName.text = gm.m_ConstructionData.DevVehicleExtensionData.VehicleNo;
            }
            else if (gm.m_VehicleInfo != null)
            {
                DeviceName.text = gm.m_VehicleInfo.DeviceNo;
                VehicleName.text = gm.m_VehicleInfo.VehicleNo;
                Debug.Log(gm.m_VehicleInfo.DeviceNo);
            }

            TgAcc.isOn = false;
            TgLeftTurn.isOn = false;
            TgRightTurn.isOn = false;
            TgLowLight.isOn = false;
            TgDistanceLight.isOn = false;
            TgBreaking.isOn = false;
            TgCutOffOilPower.isOn = false;
        }
        else
        {
            // isInit is true only for the first non-null value and is cleared after that call.
            RefreshUIData(isInit);
            isInit = false;
        }
    }

    //刷新界面数据
    private void RefreshUIData(bool _isInit)
    {
        if (mGpsData == null)
        {
            return;
        }
        //设置数据
        //isRefresh为距上次刷新时，是否有过点击操作
        isRefresh = false;
        //因刷新请求时间可长达20s,一定时间后中文被复原
        if (lightType == LightType.None)
        {
            isRefresh = true;
        }
        // Each check pairs a reported lamp flag with the pending command, and a match clears
        // lightType, which also ends the polling chain. Example: after pressing red, lightType is
        // Red; a reply without LeightRedOn leaves isRefresh false and the buttons keep their
        // pressed texts, while a reply with it rewrites them.
        if (mGpsData.Attach.LeightOn && lightType == LightType.Close)
        {
            lightType = LightType.None;
            isRefresh = true;
        }
        if (mGpsData.Attach.LeightRedOn && lightType == LightType.Red)
        {
            lightType = LightType.None;
            isRefresh = true;
        }
        if (mGpsData.Attach.LeightYelloOn && lightType == LightType.Yellow)
        {
            lightType = LightType.None;
            isRefresh = true;
        }
        if (mGpsData.Attach.LeightGreenOn && lightType == LightType.Green)
        {
            lightType = LightType.None;
            isRefresh = true;
        }

        DeviceName.text = mGpsData.PhoneNum;
        VehicleName.text = mGpsData.VehicleNo;
        VehicleStatus.text = mGpsData.VehicleStatus;
        // Turns a "dateTtime" string into "date time" for display; every T in the string is
        // replaced.
        GpsDateTime.text = mGpsData.GpsDateTime.Replace("T", " ");
        PoiInfo.text = mGpsData.PoiInfo;
        // For example, a Speed of 35 shows as "35km/h".
        Speed.text = mGpsData.Speed.ToString() + "km/h";
        Weight.text = mGpsData.Weight.ToString();
        // A true Status.FrontDoor shows 未密闭 and a false one shows 密闭; the label is red in both
        // cases.
        FrontDoor.text = "未密闭";
        if (!mGpsData.Status.FrontDoor)
        {
            FrontDoor.text = "密闭";
        }
        FrontDoor.color = Color.red;

        // Setting isOn raises onValueChanged only when the value changes, and that is when the
        // listeners from AddTgListeners recolour the matching images.
        TgAcc.isOn = mGpsData.Status.ACC;
        TgLeftTurn.isOn = mGpsData.Status.LeftTurn;
        TgRightTurn.isOn = mGpsData.Status.RightTurn;
        TgLowLight.isOn = mGpsData.Status.LowLight;
        TgDistanceLight.isOn = mGpsData.Status.DistanceLight;
        TgBreaking.isOn = mGpsData.Status.Breaking;
        TgCutOffOilPower.isOn = mGpsData.Status.CutOffOilPower;

        //顶灯状态
        if (mGpsData.Attach.LeightOn || !mGpsData.Attach.LeightOn && !mGpsData.Attach.LeightRedOn && !mGpsData.Attach.LeightYelloOn && !mGpsData.Attach.LeightGreenOn)
        {
            // LeightOn counts as the off state here, as does a reply with all four lamp flags
            // false; both show 熄灯.
            Leight.text = "熄灯";
            Leight.color = Color.black;
            if (isRefresh)
            {
                TextRedF.text = "红灯闪";
                ImgRedF.color = btnColor;
                TextYellowF.text = "黄灯闪";
                ImgYellowF.color = btnColor;
                TextGreenF.text = "绿灯闪";
                ImgGreenF.color = btnColor;
            }
        }
        else if (!mGpsData.Attach.LeightOn && !mGpsData.Attach.LeightRedOn && !mGpsData.Attach.LeightYelloOn && !mGpsData.Attach.LeightGreenOn)
        {
            Leight.text = "熄灯";
            Leight.color = Color.black;
            if (isRefresh)
            {
                TextRedF.text = "红灯闪";
                ImgRedF.color = btnColor;
                TextYellowF.text = "黄灯闪";
                ImgYellowF.color = btnColor;
                TextGreenF.text = "绿灯闪";
                ImgGreenF.color = btnColor;
            }
        }
        else if (mGpsData.Attach.LeightRedOn)
        {
            // When several colour flags are set, red wins over yellow and yellow over green,
            // because the branches are tested in that order.
            Leight.text = "红灯";
            Leight.color = Color.red;
            if (isRefresh)
            {
                // While red is confirmed, the red button shows 红灯关, so OnClickFlicker treats the
                // next press as a switch-off.
                TextRedF.text = "红灯关";
                ImgRedF.color = Color.red;
                TextYellowF.text = "黄灯闪";
                ImgYellowF.color = btnColor;
                TextGreenF.text = "绿灯闪";
                ImgGreenF.color = btnColor;
            }
        }
        else if (mGpsData.Attach.LeightYelloOn)
        {
            Leight.text = "黄灯";
            Leight.color = Color.yellow;
            if (isRefresh)
            {
                TextRedF.text = "红灯闪";
                ImgRedF.color = btnColor;
                TextYellowF.text = "黄灯关";
                ImgYellowF.color = Color.yellow;
                TextGreenF.text = "绿灯闪";
                ImgGreenF.color = btnColor;
            }
        }
        else if (mGpsData.Attach.LeightGreenOn)
        {
            Leight.text = "绿灯";
            Leight.color = Color.green;
            if (isRefresh)
            {
                TextRedF.text = "红灯闪";
                ImgRedF.color = btnColor;
                TextYellowF.text = "黄灯闪";
                ImgYellowF.color = btnColor;
                TextGreenF.text = "绿灯关";
                ImgGreenF.color = Color.green;
            }
        }
    }

    //点击控灯顶灯协程
    private IEnumerator RefreshWithClickLight()
    {
        // Polls every 8 seconds after a lamp command until the device confirms it, which sets
        // lightType to None and ends the chain. With the limit of 10 and the count starting at 0
        // this makes up to 10 requests.
        if (lightType != LightType.None)
        {
            //控制刷新次数上限, 8秒刷新一次
            if (iRefreshCount < iMaxRefreshCount)
            {
                yield return new WaitForSeconds(8.0f);
                // The reply goes through LocationCallBack into RefreshUIData, which may reset
                // lightType and so stop the next round.
                RefreshReq();
                iRefreshCount++;
                // Each round starts a fresh coroutine instead of looping, so the counter bounds
                // the chain, and the newest round is kept for a new lamp command to stop.
                mRefreshCoroutine = StartCoroutine(RefreshWithClickLight());
            }
            else
                mRefreshCoroutine = StartCoroutine(ResetLightState());
        }
    }

    //重置顶灯文字协程
    private IEnumerator ResetLightState()
    {
        // Reached when the poll limit passes without confirmation; five seconds later lightType
        // returns to None, so the next location reply rewrites the lamp buttons from the reported
        // state.
        yield return new WaitForSeconds(5.0f);

        lightType = LightType.None;
    }

    //发送请求获取部门名称
    private void GetDepartmentNameReq()
    {
        if (DeviceName.text == null)
        {
            return;
        }
        // Looks in the department data already held first; only a null result sends a network
        // request.
        string cname = gm.m_ConstructionData.GetDepartmentNameByDeviceNo(DeviceName.text);
        if (cname != null)
        {
            CompanyName.text = cname;
            Debug.Log("本地读取部门名称");
            return;
        }
        else
        {
            //首先创建WWWForm表单对象
            WWWForm form = new WWWForm();
            //然后向表单headers类型的字段里添加键值对
            Dictionary<string, string> headers = form.headers;
            headers["UserId"] = "87";
            headers["AppKey"] = "YOUR_APP_KEY";
            string url = NetManager.GetInstance().GetDepartmentNameUrl(DeviceName.text);

            // The reply is routed to CallBackDepartmentName on this GameObject, which is named by
            // string here.
            NetManager.GetInstance().Call(url, null, headers, null, this.gameObject, "CallBackDepartmentName", false);
        }
    }

    //解析回调数据
    public void CallBackDepartmentName(string data)
    {
        // Only a false result reads the name again from the data SetDepartmentData just handled; a
        // null name leaves CompanyName unchanged.
        bool isToastMsg = GameManager.GetInstance().SetDepartmentData(data);
        if (!isToastMsg)
        {
            string companyName = gm.m_ConstructionData.GetDepartmentNameByDeviceNo(DeviceName.text);
            if (companyName != null)
            {
                CompanyName.text = companyName;
            }
        }
    }

    /// <summary>
    /// Joins the command name, the shared head and a tail; the tail has to close the JSON object,
    /// so callers pass at least "}", and the head exists only after Start has run.
    /// </summary>
    public string SetBodyData(string strTgName, string strTailBody)
    {
        return strTgName + strCenterBody + strTailBody;
    }

    //场景关闭时调用
    void OnDisable()
    {

    }

    //返回
    public void OnClickBack()
    {
        new LoaderScene(GameManager.GetInstance().BackScene, this).load();
    }

    //更新, 不重载场景
    public void OnClickRefresh()
    {
        //网络不通显示
        if (!Utils.HasNetwork())
        {
            Utils.ShowLoadingUI("网络连接失败\n请重试", true);
            return;
        }
        Utils.ShowLoadingUI(null, false);
        //进来时刷新
        RefreshReq();
    }

    //位置查询 设备最新位置数据
    private void RefreshReq()
    {
        // The body is built from the device number currently shown in DeviceName.
        byte[] body = NetManager.GetInstance().GetCheckDevBody(DeviceName.text);
        NetManager.GetInstance().Call("DeviceItemByLocation", null, null, body, this.gameObject, "LocationCallBack", true);
    }

    private void LocationCallBack(string data)
    {
        //关闭loading界面
        Utils.CloseLoadingDialog();
        // On a false result, GpsData is read from the shared slot; its setter already refreshes
        // the screen before the explicit call with false.
        bool isToastMsg = GameManager.GetInstance().SetDeviceItemLocationInfo(data);
        if (!isToastMsg)
        {
            GpsData = gm.m_ConstructionData.GPSData;
            RefreshUIData(false);
        }
    }

    /// <summary>
    /// //位置查询 获取GPS位置信息
    /// </summary>
    public void OnClickLocationQuery()
    {
        if (!Utils.HasNetwork())
        {
            Utils.ShowLoadingUI("网络连接失败\n请重试", true);
            return;
        }
        Utils.ShowLoadingUI(null, false);
        // Clears the lamp flag so this command's reply starts no lamp polling.
        isClickBtnLight = false;
        string strBody = SetBodyData("tg_locationQuery", "}");
        byte[] body = System.Text.Encoding.UTF8.GetBytes(strBody);
        Debug.Log("点名:" + strBody);
        strMsg = "点名:" + strBody + "\n";
        NetManager.GetInstance().Call("DistributeBatch", null, null, body, this.gameObject, "DistributeBatchCallBack", true);
    }

    //短信下发
    public void OnClickMsgTxtDistribute()
    {
        if (!Utils.HasNetwork())
        {
            Utils.ShowLoadingUI("网络连接失败\n请重试", true);
            return;
        }
        Utils.ShowLoadingUI(null, false);
        isClickBtnLight = false;
        // The text value is the current local time from DateTime.Now, formatted by the current
        // culture.
        string strBody = SetBodyData("tg_msgtxtDistribute", ",\"Flag\":8,\"Text\":\"" + System.DateTime.Now + "\"}");
        byte[] body = System.Text.Encoding.UTF8.GetBytes(strBody);
        Debug.Log("短信下发:" + strBody);
        strMsg = "短信下发:" + strBody + "\n";
        NetManager.GetInstance().Call("DistributeBatch", null, null, body, this.gameObject, "DistributeBatchCallBack", true);
    }

    //远程升级
    public void OnClick()
    {

    }

    //顶灯控制
    public void OnClickFlicker(int iColor)
    {
        if (!Utils.HasNetwork())
        {
            Utils.ShowLoadingUI("网络连接失败\n请重试", true);
            return;
        }
        Utils.ShowLoadingUI(null, false);
        isClickBtnLight = true;
        string strParam = "2";
        // A value matching none of the three colours sends the default strParam, or the switch-off
        // value if isClose is still true from an earlier press.
        DeviceControlColor enumDcColor = (DeviceControlColor)iColor;
        if (enumDcColor == DeviceControlColor.Red)
        {
            strParam = "0c02";
            // The button's own text holds its state: 红灯闪 means red is not on, so this press asks
            // for red and records Red, while any other text makes the press a switch-off recorded
            // as Close.
            if (TextRedF.text == "红灯闪")
            {
                TextRedF.text = "红灯关";
                ImgRedF.color = Color.red;
                isClose = false;
                lightType = LightType.Red;
            }
            else
            {
                TextRedF.text = "红灯闪";
                ImgRedF.color = btnColor;
                isClose = true;
                lightType = LightType.Close;
            }
            // Pressing one colour resets the other two buttons to their idle text and colour.
            TextYellowF.text = "黄灯闪";
            ImgYellowF.color = btnColor;
            TextGreenF.text = "绿灯闪";
            ImgGreenF.color = btnColor;
        }
        else if (enumDcColor == DeviceControlColor.Yellow)
        {
            strParam = "0a02";
            if (TextYellowF.text == "黄灯闪")
            {
                TextYellowF.text = "黄灯关";
                ImgYellowF.color = Color.yellow;
                isClose = false;
                lightType = LightType.Yellow;
            }
            else
            {
                TextYellowF.text = "黄灯闪";
                ImgYellowF.color = btnColor;
                isClose = true;
                lightType = LightType.Close;
            }
            TextRedF.text = "红灯闪";
            ImgRedF.color = btnColor;
            TextGreenF.text = "绿灯闪";
            ImgGreenF.color = btnColor;
        }
        else if (enumDcColor == DeviceControlColor.Green)
        {
            strParam = "0902";
            if (TextGreenF.text == "绿灯闪")
            {
                TextGreenF.text = "绿灯关";
                ImgGreenF.color = Color.green;
                isClose = false;
                lightType = LightType.Green;
            }
            else
            {
                TextGreenF.text = "绿灯闪";
                ImgGreenF.color = btnColor;
                isClose = true;
                lightType = LightType.Close;
            }
            TextRedF.text = "红灯闪";
            ImgRedF.color = btnColor;
            TextYellowF.text = "黄灯闪";
            ImgYellowF.color = btnColor;
        }

        // A switch-off sends this same value, whichever colour's button was pressed.
        if (isClose)
        {
            strParam = "0802";
        }
        // Sent as a single parameter with id 160 and the value chosen above; ParamCount matches
        // the one item in LtItems.
        string strBody = SetBodyData("tg_DeviceSetParam", ",\"ParamCount\":1,\"LtItems\":[{\"ParamId\":\"160\",\"Value\":\"" + strParam + "\"}]}");
        byte[] body = System.Text.Encoding.UTF8.GetBytes(strBody);
        Debug.Log("顶灯控制:闪" + strBody);
        strMsg = "顶灯控制:闪:" + strBody + "\n";
        NetManager.GetInstance().Call("DistributeBatch", null, null, body, this.gameObject, "DistributeBatchCallBack", true);
    }

    //阈值设置
    public void OnClickDeviceSetFaParam()
    {
        if (!Utils.HasNetwork())
        {
            Utils.ShowLoadingUI("网络连接失败\n请重试", true);
            return;
        }
        Utils.ShowLoadingUI(null, false);
        isClickBtnLight = false;
        // ParamCount is 3 for the three items listed.
        string strBody = SetBodyData("tg_DeviceSetParam", ",\"ParamCount\":3,\"LtItems\":[{\"ParamId\":26,\"Value\":1},{\"ParamId\":27,\"Value\":300},{\"ParamId\":29,\"Value\":600}]}");
        byte[] body = System.Text.Encoding.UTF8.GetBytes(strBody);
        Debug.Log("阀值设置:" + strBody);
        strMsg = "阀值设置:" + strBody + "\n";
        NetManager.GetInstance().Call("DistributeBatch", null, null, body, this.gameObject, "DistributeBatchCallBack", true);
    }
    //ACC参数设置
    public void OnClickDeviceSetParam()
    {
        if (!Utils.HasNetwork())
        {
            Utils.ShowLoadingUI("网络连接失败\n请重试", true);
            return;
        }
        Utils.ShowLoadingUI(null, false);
        isClickBtnLight = false;
        string strBody = SetBodyData("tg_DeviceSetParam", ",\"ParamCount\":1,\"LtItems\":[{\"ParamId\":28,\"Value\":31}]}");
        byte[] body = System.Text.Encoding.UTF8.GetBytes(strBody);
        Debug.Log("参数设置:" + strBody);
        strMsg = "参数设置:" + strBody + "\n";
        NetManager.GetInstance().Call("DistributeBatch", null, null, body, this.gameObject, "DistributeBatchCallBack", true);
    }

    //清除围栏
    public void OnClickDrivedelPolygonalArea()
    {
        if (!Utils.HasNetwork())
        {
            Utils.ShowLoadingUI("网络连接失败\n请重试", true);
            return;
        }
        Utils.ShowLoadingUI(null, false);
        isClickBtnLight = false;
        // AreaCount 0 goes with an empty AreaidList.
        string strBody = SetBodyData("tg_drivedelPolygonalArea", ",\"AreaCount\":0,\"AreaidList\":[]}");
        byte[] body = System.Text.Encoding.UTF8.GetBytes(strBody);
        Debug.Log("围栏清除:" + strBody);
        strMsg = "围栏清除:" + strBody + "\n";
        NetManager.GetInstance().Call("DistributeBatch", null, null, body, this.gameObject, "DistributeBatchCallBack", true);
    }

    //请求回调
    private void DistributeBatchCallBack(string data)
    {
        //关闭loading界面
        Utils.CloseLoadingDialog();
        JSONObject j = new JSONObject(data);
        //显示异常界面，return
        bool retflag = GameManager.GetInstance().CheckShowErrorTip(j);
        // An error reply returns before the message box and before any polling, so a failed lamp
        // command leaves lightType pending and keeps its pressed button texts.
        if (retflag)
        {
            return;
        }
        //显示结果弹框
        Utils.ShowMsgBox(j.GetField("RetMsg").str);
        // The lamp flag is read when the reply arrives, so another command pressed before then
        // changes whether polling starts. A new lamp command replaces the polling of the last one.
        if (isClickBtnLight)
        {
            // Resets the count so each lamp command gets the full ten rounds.
            iRefreshCount = 0;
            if (mRefreshCoroutine != null)
            {
                StopCoroutine(mRefreshCoroutine);
            }
            mRefreshCoroutine = StartCoroutine(RefreshWithClickLight());
        }
    }

    /// <summary>
    /// Makes the image opaque white when the toggle is on and half-transparent black when it is
    /// off.
    /// </summary>
    private void OnValueChanged(Toggle tg, Image tgImg)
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

    #region Toggle监听
    //状态改变时，调用函数设置图片
    private void AddTgListeners()
    {
        // Removing existing listeners first keeps a second call from stacking duplicate handlers.
        TgAcc.onValueChanged.RemoveAllListeners();
        TgAcc.onValueChanged.AddListener((check) =>
        {
            OnValueChanged(TgAcc, TgImgAcc);
        });
        TgLeftTurn.onValueChanged.RemoveAllListeners();
        TgLeftTurn.onValueChanged.AddListener((check) =>
        {
            OnValueChanged(TgLeftTurn, TgImgLeftTurn);
        });
        TgRightTurn.onValueChanged.RemoveAllListeners();
        TgRightTurn.onValueChanged.AddListener((check) =>
        {
            OnValueChanged(TgRightTurn, TgImgRightTurn);
        });
        TgLowLight.onValueChanged.RemoveAllListeners();
        TgLowLight.onValueChanged.AddListener((check) =>
        {
            OnValueChanged(TgLowLight, TgImgLowLight);
        });
        TgDistanceLight.onValueChanged.RemoveAllListeners();
        TgDistanceLight.onValueChanged.AddListener((check) =>
        {
            OnValueChanged(TgDistanceLight, TgImgDistanceLight);
        });
        TgBreaking.onValueChanged.RemoveAllListeners();
        TgBreaking.onValueChanged.AddListener((check) =>
        {
            OnValueChanged(TgBreaking, TgImgBreaking);
        });
        TgCutOffOilPower.onValueChanged.RemoveAllListeners();
        TgCutOffOilPower.onValueChanged.AddListener((check) =>
        {
            OnValueChanged(TgCutOffOilPower, TgImgCutOffOilPower);
        });
    }

    #endregion
}
