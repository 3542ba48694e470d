/*
 * Feeds JSON replies shaped like the server's straight to the GameManager parsers and checks where
 * each value lands in m_ConstructionData. It also covers the error-tip check, the NetManager URL
 * builders, the saved user, the photo helpers and LoaderScene. Every test runs the AppTest set-up
 * first, and some rely on the collections they inspect starting empty or null. No server is
 * started here, and each parser the tests call returns false for the reply it is handed.
 */
using System.Collections.Generic;
using System.IO;
using StbImageWriteSharp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ParserTests : AppTest
{
    [Fact]
    public void ConstructionPageIsKeptByPageIndex()
    {
        // A reply for page 2 with a single row, so the row is expected under key 2 of
        // ConstructionModelData at index 0, while PageInfo takes the counts from ReturnValue.
        string data = "{\"IsSuccess\":true,\"ReturnValue\":{\"PageIndex\":2,\"PageSize\":10,\"TotalCount\":12,\"TotalPages\":2,\"ReadyCount\":1,\"DataList\":["
            + "{\"Id\":7,\"OrderID\":70,\"TotalCount\":3,\"InstalledCount\":1,\"DeviceInstallCount\":3,\"DeviceInstalledCount\":1,\"Name\":\"东区\",\"StateName\":\"施工中\",\"RequireTime\":\"t\",\"RequireTimeStr\":\"s\",\"TypeName\":\"GPS\",\"Remark\":\"r\"}]}}";
        // The parser reports false for this successful reply, so a true result would mean it
        // treated the data as an error.
        Assert.False(Gm.SetConstructionMode(data));
        Assert.Equal(12, Gm.m_ConstructionData.PageInfo.TotalCount);
        ConstructionOrderData order = Gm.m_ConstructionData.ConstructionModelData[2][0];
        Assert.Equal(70, order.OrderID);
        Assert.Equal("东区", order.Name);
        Assert.Equal(1, order.InstalledCount);
    }

    [Fact]
    public void DeviceListGoesByOrderBySearchOrByPage()
    {
        // Page 3 of a device list with one row; the same reply is filed in three places depending
        // on the order and search arguments.
        string data = "{\"ReturnValue\":{\"PageIndex\":3,\"PageSize\":10,\"TotalCount\":21,\"TotalPages\":3,\"DataList\":[{\"DeviceNo\":\"13800000001\",\"VehicleNo\":\"浙A1\"}]}}";
        // With an order number of 5, the rows are filed by order and then by page, as
        // VehicleInfoByOrderData[5][3].
        Gm.SetDeviceList(data, 5);
        Assert.Equal("13800000001", Gm.m_ConstructionData.VehicleInfoByOrderData[5][3][0].DeviceNo);
        // An order-keyed call must not touch the search list, which is still null from the fresh
        // set-up.
        Assert.Null(Gm.m_ConstructionData.SearchList);
        // Order -1 with the search flag set puts the rows in SearchList as a flat list and still
        // leaves the installed-device pages empty.
        Gm.SetDeviceList(data, -1, true);
        Assert.Equal("浙A1", Gm.m_ConstructionData.SearchList[0].VehicleNo);
        Assert.Empty(Gm.m_ConstructionData.ConstructionInstalledData);
        // With no order and no search flag, the rows go into ConstructionInstalledData under their
        // page, and CurPage follows PageIndex, giving 3.
        Gm.SetDeviceList(data);
        Assert.Equal("浙A1", Gm.m_ConstructionData.ConstructionInstalledData[3][0].VehicleNo);
        Assert.Equal(3, Gm.CurPage);
    }

    [Fact]
    public void ExtensionInfoIsRead()
    {
        // The signal flags sit beside the other fields at the top of ReturnValue, but the asserts
        // below read them from ext.DevStatus, so the parser gathers them into that object.
        string data = "{\"ReturnValue\":{\"Id\":4,\"ConstructionId\":7,\"CompanyId\":-1,\"UpdateUserID\":1,\"DeviceNo\":\"13800000001\",\"VehicleNo\":\"浙A1\",\"PreInstallPic\":\"a.jpg\",\"InstalledPic\":\"\",\"FullPic\":\"\",\"WeightSensorPic\":\"\",\"FrontDoorPic\":\"e.jpg\",\"DriverPhoneNum\":\"139\",\"CompanyName\":\"土方公司\",\"CreateTime\":\"c\",\"UpdateTime\":\"u\","
            + "\"ACC\":true,\"Speed\":false,\"Breaking\":true,\"LeftTurn\":false,\"RightTurn\":false,\"DistanceLight\":false,\"LowLight\":false,\"CutOffOilPower\":true,\"Anode\":true,\"Cathode\":false}}";
        Assert.False(Gm.SetDevVehicleExtensionInfo(data));
        DevVehicleExtensionData ext = Gm.m_ConstructionData.DevVehicleExtensionData;
        Assert.Equal(7, ext.ConstructionId);
        Assert.Equal("e.jpg", ext.FrontDoorPic);
        Assert.Equal("土方公司", ext.CompanyName);
        Assert.True(ext.DevStatus.CutOffOilPower);
        Assert.True(ext.DevStatus.Breaking);
        Assert.False(ext.DevStatus.Cathode);
    }

    [Fact]
    public void LocationReportIsRead()
    {
        // Unlike the other replies, this report sits under a top-level DataList. Its Status object
        // and the AttachObject of its first Attach entry come out as gps.Status and gps.Attach,
        // the latter a single object even though Attach is an array.
        string data = "{\"IsSuccess\":true,\"DataList\":[{\"Height\":5,\"Weight\":1200,\"Speed\":36,\"Direction\":90,\"Mileage\":100,\"DriveSpeed\":1,\"OnlineStatus\":1,\"Lat\":30.25,\"Lon\":120.5,\"PhoneNum\":\"13800000001\",\"VehicleNo\":\"浙A1\",\"GpsTime\":\"g\",\"Oil\":\"\",\"DrumDirect\":\"\",\"DrumSpeed\":\"\",\"PoiInfo\":\"杭州\",\"GpsDateTime\":\"2026-12-01T08:00:00\",\"VehType\":\"\",\"PlateColor\":\"\",\"OutlineSec\":\"\",\"VehicleStatus\":\"行驶\",\"HeartTime\":\"\","
            + "\"Status\":{\"ACC\":true,\"Located\":true,\"LatInfo\":false,\"LonInfo\":false,\"BusinessStatus\":false,\"LonLatEncrypt\":false,\"OilLine\":false,\"ElectricCircuit\":false,\"DoorLock\":false,\"Breaking\":false,\"LeftTurn\":true,\"RightTurn\":false,\"DistanceLight\":false,\"LowLight\":false,\"FrontDoor\":true},"
            + "\"Attach\":[{\"AttachId\":1,\"AttachLen\":8,\"AttachContent\":\"\",\"AttachObject\":{\"WeightValue\":1200,\"WeightStatus\":0,\"SensorSpped\":0,\"LeightOn\":false,\"LeightGreenOn\":false,\"LeightRedOn\":true,\"LeightYelloOn\":false}}]}]}";
        Assert.False(Gm.SetDeviceItemLocationInfo(data));
        GpsData gps = Gm.m_ConstructionData.GPSData;
        Assert.Equal(1200, gps.Weight);
        Assert.Equal(30.25f, gps.Lat);
        Assert.Equal("杭州", gps.PoiInfo);
        Assert.True(gps.Status.LeftTurn);
        Assert.True(gps.Status.FrontDoor);
        Assert.True(gps.Attach.LeightRedOn);
    }

    [Fact]
    public void DepartmentIsCachedByDevice()
    {
        // No department is cached for the device before the reply is parsed, so the lookup gives
        // null rather than throwing.
        Assert.Null(Gm.m_ConstructionData.GetDepartmentNameByDeviceNo("13800000001"));
        // The cache is keyed by the reply's DeviceNo, and the DepartmentData keeps DevId along
        // with the DepartmentId and DepartmentName nested under Vehicle.
        string data = "{\"ReturnValue\":{\"DeviceNo\":\"13800000001\",\"DevId\":11,\"Vehicle\":{\"DepartmentId\":22,\"DepartmentName\":\"运输部\"}}}";
        Assert.False(Gm.SetDepartmentData(data));
        Assert.Equal("运输部", Gm.m_ConstructionData.GetDepartmentNameByDeviceNo("13800000001"));
        DepartmentData dept = Gm.m_ConstructionData.DepartmentListData["13800000001"];
        Assert.Equal(11, dept.DevId);
        Assert.Equal(22, dept.DepartmentId);
    }

    /// <summary>
    /// Three error shapes, each expected to return true and to open a message panel with the
    /// server's text: ErrorCode and ReturnCode 99 with Msg, IsSuccess false with Msg, and a
    /// non-zero RetCode with RetMsg.
    /// </summary>
    [Theory]
    [InlineData("{\"ErrorCode\":99,\"ReturnCode\":99,\"Msg\":\"无法连接\"}", "无法连接")]
    [InlineData("{\"IsSuccess\":false,\"Msg\":\"设备未登记\"}", "设备未登记")]
    [InlineData("{\"RetCode\":1,\"RetMsg\":\"设备不在线\"}", "设备不在线")]
    public void ErrorFormsShowTheServersMessage(string data, string shown)
    {
        Assert.True(Gm.CheckShowErrorTip(new JSONObject(data)));
        Assert.Equal(shown, Message());
        // A reply with IsSuccess true and RetCode 0 counts as no error; only the return value is
        // checked, since the earlier panel may still be open.
        Assert.False(Gm.CheckShowErrorTip(new JSONObject("{\"IsSuccess\":true,\"RetCode\":0}")));
    }

    [Fact]
    public void UrlBuilders()
    {
        NetManager net = NetManager.GetInstance();
        // The builders return paths without a host, and the construction list always asks for a
        // page size of 10.
        Assert.Equal("api/Construction?pageIndex=2&pageSize=10", net.GetConstructioneListUrl(2));
        Assert.Equal("api/Construction/?orderID=7&pageIndex=1&pageSize=5", net.GetSearchVehicleInfoUrl(7, 1, 5));
        Assert.Equal("api/Construction?deviceNo=138", net.GetDeviceItemUrl("138"));
        Assert.Equal("api/Construction?search=&number=138&pageIndex=1&pageSize=10", net.GetDeviceForNumUrl("138"));
        // The department lookup sends an empty vehicleNo and dindDeviceType=3 whatever the device
        // number is.
        Assert.Equal("api/DeviceAndVehicle?vehicleNo=&dindDeviceType=3&deviceNo=138", net.GetDepartmentNameUrl("138"));
        Assert.Equal("api/Login/?type=1&username=u&userpwd=p", net.GetLoginUrl("Login", "u", "p"));
        Assert.Equal("{\"DeviceNum\":\"138\"}", System.Text.Encoding.UTF8.GetString(net.GetCheckDevBody("138")));
    }

    [Fact]
    public void UserDataIsFoundAndSaved()
    {
        DataManager dm = DataManager.GetInstance();
        // The user is added straight to the in-memory list, so no login round trip is involved.
        dm.UserDataList.Add(new UserData { Id = 3, UserName = "王工", UserPwd = "pw" });
        // An id that is not in the list gives null.
        Assert.Null(dm.GetLoginData(4));
        dm.m_UserData = dm.GetLoginData(3);
        dm.SaveUserData();
        // The default of 1 differs from the expected 3, so this passes only if SaveUserData wrote
        // the key.
        Assert.Equal(3, PlayerPrefs.GetInt("UserID", 1));
        Assert.Equal("王工", PlayerPrefs.GetString("UserName"));
        // The password must not be stored, even though the saved user has one.
        Assert.False(PlayerPrefs.HasKey("UserPwd"));
    }

    [Fact]
    public void PhotoHelpersKeepTheSize()
    {
        string path = Path.Combine(Path.GetTempPath(), "photo-helpers.png");
        // Writes a 30 by 20 PNG of zero bytes to the temp folder for the helpers to read back.
        using (FileStream file = File.Create(path))
            new ImageWriter().WritePng(new byte[30 * 20 * 4], 30, 20, ColorComponents.RedGreenBlueAlpha, file);
        Sprite sprite = Gm.LoadFileByIO(path);
        Assert.Equal(30, sprite.rect.width);
        // A round trip through base64 must keep the height of 20, which shows that both width and
        // height survive the conversion.
        Sprite back = Gm.Base64StringToSprite(Gm.ConvertImgToBase64(sprite));
        Assert.Equal(20, back.texture.height);
        // A path with no file behind it gives null instead of an exception.
        Assert.Null(Gm.LoadFileByIO(path + ".none"));
    }

    [Fact]
    public void LoaderWaitsForStart()
    {
        List<float> progress = new List<float>();
        // The fourth argument true makes the loader hold the switch: progress stops at 0.9 until
        // start() is called, and only then reaches 1.0 with the scene changed.
        LoaderScene loader = new LoaderScene("DeviceListScene", Gm, progress.Add, true);
        loader.load();
        Engine.Run(0.3f);
        Assert.Equal("LoginScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(0.9f, progress[progress.Count - 1]);
        loader.start();
        Engine.Run(0.3f);
        Assert.Equal("DeviceListScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(1.0f, progress[progress.Count - 1]);

        GameObject shown = GameObject.Find("Canvas");
        // With a null progress callback, the fourth argument false and the fifth true, the loader
        // is expected to leave both the scene and its Canvas in place after 0.3 seconds of frames.
        new LoaderScene("ConstructionListScene", Gm, null, false, true).load();
        Engine.Run(0.3f);
        Assert.True(shown != null);
        Assert.Equal("DeviceListScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
