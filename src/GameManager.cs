/*
 * Persistent singleton that holds shared UI prefabs and screen state, parses server JSON replies
 * into the data objects kept in m_ConstructionData, and converts images between files, base64
 * strings and sprites. Each Set* parser first passes the reply to CheckShowErrorTip. If the reply
 * is an error, the parser returns true and the stored data stays untouched, apart from any field
 * it cleared beforehand. Otherwise it reads the payload and stores or forwards it, then returns
 * false. Awake must run before any parser is called, because m_ConstructionData is created there.
 * Update maps the Escape key to ShowExitDialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {

	public GameObject MessagePanelPrefab;
	public GameObject OrderInfoPrefab;
	public GameObject LoadingUIPrefab;
	public GameObject ExitUIPrefab;
	public GameObject OpenCameraPrefab;
	public GameObject CurCanvas;

	[HideInInspector]
	public int PageSize = 10;
	[HideInInspector]
	public List<string> EventList = null;
	[HideInInspector]
	public ConstructionData m_ConstructionData = null;
	[HideInInspector]
	public ConstructionOrderData m_ConstructionOrderData = null;
	[HideInInspector]
	public VehicleInfo m_VehicleInfo = null;
	[HideInInspector]
	public int CurPage = 1;
	[HideInInspector]
	public Dictionary<string, List<string>> mPicPathForDeviceNoDict = null;
	/// 当前界面控件类型
	[HideInInspector]
	public UIControlTYPE UiCtrlType = UIControlTYPE.Register;
	[HideInInspector]
	public UIControlTYPE UiLoadType = UIControlTYPE.NULL;
	[HideInInspector]
	public string BackScene = null;

	private GameRes[] CommonResUI = null;
	
	/// <summary>
	/// Set by the first GameManager to run Awake; GetInstance returns null until then.
	/// </summary>
	private static GameManager Instance = null;	
	public static GameManager GetInstance(){
		return Instance;
	}

	// Awake is called when the script instance is being loaded.
	private void Awake () {
		
		// Turns off Unity's default logger, so the Debug.Log calls here and in NetManager print
		// nothing unless logging is switched back on elsewhere.
		UnityEngine.Debug.logger.logEnabled = false;

		// A later copy, for example from reloading a scene that contains this object, destroys
		// itself and returns before reinitialising, so the surviving instance keeps its parsed
		// data across scene loads.
		if (Instance == null) {
			Instance = this;  
			DontDestroyOnLoad(gameObject);  

		} else {
			DestroyObject(gameObject);  
			return;
		}

		Application.targetFrameRate = 60;

		// The only place m_ConstructionData is assigned in this class; every Set* method
		// dereferences it without a null check.
		m_ConstructionData = ConstructionData.Init();
		mPicPathForDeviceNoDict = new Dictionary<string, List<string>>();
	}

	void Update () {
		// On mobile platforms Unity reports the system back button as Escape, so back presses also
		// reach ShowExitDialog.
		if (Input.GetKeyUp (KeyCode.Escape)) {
			ShowExitDialog ();
		}
	}

	public void ShowExitDialog () {

        string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        UnityEngine.Debug.Log(sceneName);
        // On the login scene the exit UI is shown; on every other scene the app goes back to
        // whatever scene name was last stored in BackScene.
        if (sceneName == "LoginScene") {
            Utils.ShowExitUI();
        }
         else {
            new LoaderScene(BackScene, this, null, false, false).load();
        }
	}

    /// <summary>
    /// Recognises three error shapes in order, and a later match overwrites the message from an
    /// earlier one. Any ErrorCode field counts whatever its value, so NetManager's made-up network
    /// replies are caught. IsSuccess counts only when false, and RetCode only when it equals 1. For
    /// example, {"IsSuccess":false,"Msg":"x"} shows "x" and returns true, while {"RetCode":0} shows
    /// nothing and returns false.
    /// </summary>
    public bool CheckShowErrorTip (JSONObject json) {
        bool IsErrorCode = false;
        string strMsg = null;
        if (json.HasField ("ErrorCode")) {
            IsErrorCode = true;
            strMsg = json.GetField ("Msg").str;
        }
        if (json.HasField ("IsSuccess")) {
            bool IsResult = json.GetField ("IsSuccess").b;
            if (!IsResult) {
                IsErrorCode = true;
                strMsg = json.GetField ("Msg").str;
            }
        }
        if (json.HasField ("RetCode")) {
            int Result = (int) json.GetField ("RetCode").n;
            if (Result == 1) {
                IsErrorCode = true;
                strMsg = json.GetField ("RetMsg").str;
            }
        }
        if (!IsErrorCode) {
            return false;
        }
        Utils.ShowMsgBox (strMsg, null, false, null);
        return true;
    }

	public bool SetConstructionMode (string data) {
		// Cleared before parsing so that after an error reply PageInfo stays null instead of
		// describing an earlier page.
		m_ConstructionData.PageInfo = null;
		JSONObject json = new JSONObject (data);
		bool IsErrorCode = CheckShowErrorTip(json);
		if (IsErrorCode) {
			return IsErrorCode;
		}

		List<ConstructionOrderData> orderData = new List<ConstructionOrderData> ();
		// The paging fields and DataList sit under ReturnValue; ReadyCount is read only by this
		// parser and not by SetDeviceList.
		json = json.GetField ("ReturnValue");
		PageData page = new PageData ();
		page.PageIndex = (int)json.GetField("PageIndex").n;
		page.PageSize = (int)json.GetField("PageSize").n;
		page.TotalCount = (int)json.GetField("TotalCount").n;
		page.TotalPages = (int)json.GetField("TotalPages").n;
		page.ReadyCount = (int)json.GetField("ReadyCount").n;
		m_ConstructionData.PageInfo = page;
		Debug.Log ("ConstructionCtrl:ConstructionOrderCallBack:PageIndex=" + page.PageIndex);

		foreach (JSONObject row in json.GetField("DataList").list) {
			// A row without Id ends parsing and returns false. PageInfo has already been set, but
			// none of the rows read so far are stored.
			if (row.GetField("Id") == null)
				return IsErrorCode;
			ConstructionOrderData item = new ConstructionOrderData();
			item.Id = (int)row.GetField ("Id").n;
			item.OrderID = (int)row.GetField ("OrderID").n;
			item.TotalCount = (int)row.GetField ("TotalCount").n;
			item.InstalledCount = (int)row.GetField ("InstalledCount").n;
			item.DeviceInstallCount = (int)row.GetField ("DeviceInstallCount").n;
			item.DeviceInstalledCount = (int)row.GetField ("DeviceInstalledCount").n;
			item.Name = row.GetField ("Name").str;
			item.StateName = row.GetField ("StateName").str;
			item.RequireTime = row.GetField ("RequireTime").str;
			item.RequireTimeStr = row.GetField ("RequireTimeStr").str;
			item.TypeName = row.GetField ("TypeName").str;
			item.Remark = row.GetField ("Remark").str;
			orderData.Add (item);
		}
		// An empty page is not passed on, so whatever was stored earlier for that page index
		// remains.
		if (orderData.Count > 0) {
			m_ConstructionData.RefreshConstructionModelData(page.PageIndex, orderData);
		}
		return IsErrorCode;
	}

	/// <summary>
	/// iOrderID is -1 when no order is given. The value picks where the parsed list goes, and an
	/// order ID takes precedence over isSearch. For example, iOrderID = 5 with isSearch = true
	/// still goes to RefreshVehicleInfoByOrderData.
	/// </summary>
	public bool SetDeviceList (string data, int iOrderID = -1, bool isSearch=false) {
		m_ConstructionData.PageInfo = null;
		JSONObject json = new JSONObject (data);
		bool IsErrorCode = CheckShowErrorTip (json);
		if (IsErrorCode) {
			return IsErrorCode;
		}

		json = json.GetField ("ReturnValue");
		PageData page = new PageData ();
		page.PageIndex = (int)json.GetField("PageIndex").n;
		page.PageSize = (int)json.GetField("PageSize").n;
		page.TotalCount = (int)json.GetField("TotalCount").n;
		page.TotalPages = (int)json.GetField("TotalPages").n;
		m_ConstructionData.PageInfo = page;
		// Keeps CurPage in step with the page the server actually returned, not the one requested.
		CurPage = page.PageIndex;

		List<VehicleInfo> vehicleList = new List<VehicleInfo> ();
		foreach (JSONObject row in json.GetField("DataList").list) {
			if (row.GetField ("DeviceNo") == null)
				return IsErrorCode;
			VehicleInfo item = new VehicleInfo();
			item.DeviceNo = row.GetField ("DeviceNo").str;
			item.VehicleNo = row.GetField ("VehicleNo").str;
			vehicleList.Add (item);
		}
		if (iOrderID != -1) {
			m_ConstructionData.RefreshVehicleInfoByOrderData (page.PageIndex, iOrderID, vehicleList);
		} else if (isSearch) {
			// Search results replace SearchList outright and are not merged by page index.
			m_ConstructionData.SearchList = vehicleList;
		} else {
			m_ConstructionData.RefreshConstructionInstalledData (page.PageIndex, vehicleList);
		}
		return IsErrorCode;
	}

	/// <summary>
	/// Reads one object under ReturnValue and replaces DevVehicleExtensionData with it. If Id is
	/// missing, the method returns false and the previous value is kept.
	/// </summary>
	public bool SetDevVehicleExtensionInfo (string data) {
		JSONObject json = new JSONObject (data);
		bool IsErrorCode = CheckShowErrorTip (json);
		if (IsErrorCode) {
			return IsErrorCode;
		}

		DevVehicleExtensionData extensionData = new DevVehicleExtensionData ();
		CStatusData DevStatus = new CStatusData ();
		json = json.GetField ("ReturnValue");
		if (json.GetField ("Id") == null)
			return IsErrorCode;
		extensionData.Id = (int)json.GetField ("Id").n;
		extensionData.ConstructionId = (int)json.GetField ("ConstructionId").n;
		extensionData.CompanyId = (int)json.GetField ("CompanyId").n;
		extensionData.UpdateUserID = (int)json.GetField ("UpdateUserID").n;
		extensionData.DeviceNo = json.GetField ("DeviceNo").str;
		extensionData.VehicleNo = json.GetField ("VehicleNo").str;
		extensionData.PreInstallPic = json.GetField ("PreInstallPic").str;
		extensionData.InstalledPic = json.GetField ("InstalledPic").str;
		extensionData.FullPic = json.GetField ("FullPic").str;
		extensionData.WeightSensorPic = json.GetField ("WeightSensorPic").str;
		extensionData.FrontDoorPic = json.GetField ("FrontDoorPic").str;
		extensionData.DriverPhoneNum = json.GetField ("DriverPhoneNum").str;
		extensionData.CompanyName = json.GetField ("CompanyName").str;
		extensionData.CreateTime = json.GetField ("CreateTime").str;
		extensionData.UpdateTime = json.GetField ("UpdateTime").str;

		// These device status flags are read from the top level of ReturnValue, not from a nested
		// Status object as in SetDeviceItemLocationInfo.
		DevStatus.ACC = json.GetField ("ACC").b;
		DevStatus.Speed = json.GetField ("Speed").b;
		DevStatus.Breaking = json.GetField ("Breaking").b;
		DevStatus.LeftTurn = json.GetField ("LeftTurn").b;
		DevStatus.RightTurn = json.GetField ("RightTurn").b;
		DevStatus.DistanceLight = json.GetField ("DistanceLight").b;
		DevStatus.LowLight = json.GetField ("LowLight").b;
		DevStatus.CutOffOilPower = json.GetField ("CutOffOilPower").b;
		DevStatus.Anode = json.GetField ("Anode").b;
		DevStatus.Cathode = json.GetField ("Cathode").b;
		extensionData.DevStatus = DevStatus;

		m_ConstructionData.DevVehicleExtensionData = extensionData;
		return IsErrorCode;
	}

	public bool SetDeviceItemLocationInfo (string data) {
		// Cleared up front, so an error reply or a first row without Height leaves GPSData null.
		m_ConstructionData.GPSData = null;
		JSONObject json = new JSONObject (data);
		bool IsErrorCode = CheckShowErrorTip(json);
		if (IsErrorCode) {
			return IsErrorCode;
		}

		// Created once before the loop and refilled for each row, so what ends up in GPSData
		// reflects the last row and the last Attach entry of that row.
		GpsData Data = new GpsData ();
		AttachData atta = new AttachData ();
		CStatusData Status = new CStatusData();
		// DataList is read from the top level of the reply here, not from under ReturnValue as in
		// the other parsers.
		foreach (JSONObject row in json.GetField("DataList").list) {
			if (row.GetField ("Height") == null)
				return IsErrorCode;
			Data.Height = (int)row.GetField ("Height").n;
			Data.Weight = (int)row.GetField ("Weight").n;
			Data.Speed = (int)row.GetField ("Speed").n;
			Data.Direction = (int)row.GetField ("Direction").n;
			Data.Mileage = (int)row.GetField ("Mileage").n;
			Data.DriveSpeed = (int)row.GetField ("DriveSpeed").n;
			Data.OnlineStatus = (int)row.GetField ("OnlineStatus").n;
			Data.Lat = (float)row.GetField("Lat").n;
			Data.Lon = (float)row.GetField("Lon").n;
			Data.PhoneNum = row.GetField ("PhoneNum").str;
			Data.VehicleNo = row.GetField ("VehicleNo").str;
			Data.GpsTime = row.GetField ("GpsTime").str;
			Data.Oil = row.GetField ("Oil").str;
			Data.DrumDirect = row.GetField ("DrumDirect").str;
			Data.DrumSpeed = row.GetField ("DrumSpeed").str;
			Data.PoiInfo = row.GetField ("PoiInfo").str;
			Data.GpsDateTime = row.GetField ("GpsDateTime").str;
			Data.VehType = row.GetField ("VehType").str;
			Data.PlateColor = row.GetField ("PlateColor").str;
			Data.OutlineSec = row.GetField ("OutlineSec").str;
			Data.VehicleStatus = row.GetField ("VehicleStatus").str;
			Data.HeartTime = row.GetField ("HeartTime").str;
				
			// Fills the nested Status object with a different set of flags from those in
			// SetDevVehicleExtensionInfo.
			JSONObject status = row.GetField ("Status");
			Status.ACC = status.GetField ("ACC").b;
			Status.Located = status.GetField ("Located").b;
			Status.LatInfo = status.GetField ("LatInfo").b;
			Status.LonInfo = status.GetField ("LonInfo").b;
			Status.BusinessStatus = status.GetField ("BusinessStatus").b;
			Status.LonLatEncrypt = status.GetField ("LonLatEncrypt").b;
			Status.OilLine = status.GetField ("OilLine").b;
			Status.ElectricCircuit = status.GetField ("ElectricCircuit").b;
			Status.DoorLock = status.GetField ("DoorLock").b;
			Status.Breaking = status.GetField ("Breaking").b;
			Status.LeftTurn = status.GetField ("LeftTurn").b;
			Status.RightTurn = status.GetField ("RightTurn").b;
			Status.DistanceLight = status.GetField ("DistanceLight").b;
			Status.LowLight = status.GetField ("LowLight").b;
			Status.FrontDoor = status.GetField ("FrontDoor").b;
			Data.Status = Status;

			foreach (JSONObject attach in row.GetField("Attach").list) {
				// The weight and light values come from the nested AttachObject, while the ID,
				// length and content come from the entry itself.
				JSONObject attachObject = attach.GetField ("AttachObject");

				atta.AttachId = (int)attach.GetField ("AttachId").n;
				atta.AttachLen = (int)attach.GetField ("AttachLen").n;
				atta.AttachContent = attach.GetField ("AttachContent").str;
				atta.WeightValue = (int)attachObject.GetField ("WeightValue").n;
				atta.WeightStatus = (int)attachObject.GetField ("WeightStatus").n;
				atta.SensorSpped = (int)attachObject.GetField ("SensorSpped").n;
				atta.LeightOn = attachObject.GetField ("LeightOn").b;
				atta.LeightGreenOn = attachObject.GetField ("LeightGreenOn").b;
				atta.LeightRedOn = attachObject.GetField ("LeightRedOn").b;
				atta.LeightYelloOn = attachObject.GetField ("LeightYelloOn").b;
				Data.Attach = atta;
			}
		}
		m_ConstructionData.GPSData = Data;
		return IsErrorCode;
	}

	public bool SetDepartmentData (string data) {
		JSONObject json = new JSONObject (data);
		bool IsErrorCode = CheckShowErrorTip(json);
		if (IsErrorCode) {
			return IsErrorCode;
		}

		DepartmentData itemData = new DepartmentData ();
		// DeviceNo and DevId come from ReturnValue, while the department fields come from its
		// nested Vehicle object; the result is stored under DeviceNo.
		json = json.GetField ("ReturnValue");
		itemData.DeviceNo = json.GetField ("DeviceNo").str;
		itemData.DevId = (int)json.GetField("DevId").n;

		json = json.GetField ("Vehicle");
		itemData.DepartmentId = (int)json.GetField("DepartmentId").n;
		itemData.DepartmentName = json.GetField ("DepartmentName").str;
		Debug.Log ("DeviceNo=" + itemData.DeviceNo + " DepartmentName=" + itemData.DepartmentName);
		if (itemData != null)
			m_ConstructionData.RefreshDepartmentData (itemData.DeviceNo, itemData);
		return IsErrorCode;
	}

	/// <summary>
	/// Returns null when the file is missing or empty. Otherwise it reads the whole file into
	/// memory and decodes it. LoadImage resizes the texture to the image's own size, so width and
	/// height only set the size before decoding. The sprite covers the full texture with a centred
	/// pivot.
	/// </summary>
	public Sprite LoadFileByIO( string strPath, int width=300, int height=300 ) {   
		if (!System.IO.File.Exists(strPath)) {
			return null;
		}

		double startTime = Time.time; 

		System.IO.FileStream fs = new System.IO.FileStream(strPath, System.IO.FileMode.Open, 
			System.IO.FileAccess.Read);   

		if (fs.Length <= 0) {
			fs.Close();
			return null;
		}

		fs.Seek(0,System.IO.SeekOrigin.Begin);   

		byte[] bytes = new byte[fs.Length];    

		fs.Read (bytes, 0, (int)fs.Length); 

		fs.Close();fs.Dispose();fs = null;

		Texture2D texture = new Texture2D (width, height);    
		texture.LoadImage(bytes);  

		Sprite sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), new Vector2 (0.5f, 0.5f));
		startTime = Time.time - startTime; 
		Debug.Log ("IO加载用时:" + startTime);
		return sprite;
	}

	public Sprite Base64StringToSprite(string base64) {
		// If the string is not valid base64, the exception is logged and the sprite is still
		// built, from this unloaded 4x4 texture. The pivot is the bottom-left corner, unlike
		// LoadFileByIO's centred pivot.
		Texture2D texture = new Texture2D (4, 4,TextureFormat.ARGB32,false);
		try {
			byte[] btImage = System.Convert.FromBase64String(base64);
			texture.LoadImage (btImage);
		} catch (System.Exception e) {
			Debug.LogError (e.Message);
		}
		Sprite sprite = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height),new Vector2(0,0));
		return sprite; 
	}

	/// <summary>
	/// Encodes the sprite's whole texture as JPG, not just the sprite's rect. Unity's EncodeToJPG
	/// needs a readable texture.
	/// </summary>
	public string ConvertImgToBase64(Sprite sp) {
		if(sp == null) {
			return null;
		}
		byte[] byt = sp.texture.EncodeToJPG();    
		return System.Convert.ToBase64String(byt);    
	}
}
