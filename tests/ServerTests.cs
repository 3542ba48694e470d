/*
 * Runs the FleetServer web app on a free loopback port for each test and points the shared proxy
 * at it, so the app's requests reach it; Dispose stops it afterwards. A static set-up writes five
 * PNG photos under .jpg names into a per-process album folder and sets ALBUM_DIR to it. The
 * helpers read the known device's record straight from the server, register devices there
 * directly, or register through the app's own screen and then open the check screen. The tests
 * follow login, registration, lookup, update, the check screen and its commands, and the device
 * and vehicle lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using StbImageWriteSharp;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The jobs that reach the fleet platform, with its stand-in started on a free loopback port.
public class ServerTests : AppTest, IDisposable
{
    /// <summary>
    /// The device number that the app registers and that the check and list tests look up.
    /// </summary>
    private const string Known = "15900000009";
    private readonly WebApplication m_Server;

    static ServerTests()
    {
        string album = Path.Combine(Path.GetTempPath(), "album-" + Environment.ProcessId);
        Directory.CreateDirectory(album);
        string[] names = { "preInstallPic", "InstalledPic", "FullPic", "WeightSensorPic", "FrontDoorPic" };
        for (int i = 0; i < names.Length; i++)
        {
            // Each photo is 40 wide, and the heights run from 10 to 14 in the order of names, so a
            // test can tell photos apart: preInstallPic is 10 high and FrontDoorPic 14.
            using (FileStream file = File.Create(Path.Combine(album, names[i] + ".jpg")))
                new ImageWriter().WritePng(new byte[40 * (10 + i) * 4], 40, 10 + i, ColorComponents.RedGreenBlueAlpha, file);
        }
        Environment.SetEnvironmentVariable("ALBUM_DIR", album);
    }

    public ServerTests()
    {
        // Port 0 lets the server take any free port; the data file is read from the test binaries'
        // folder.
        m_Server = FleetServer.Create(new[] { "--urls", "http://127.0.0.1:0", "--data", Path.Combine(AppContext.BaseDirectory, "fleet.json") });
        m_Server.Start();
        // The base constructor has already set the proxy to the closed port 1, and this overrides
        // it with the server's actual address.
        Proxy.Address = new Uri(m_Server.Urls.First());
    }

    public void Dispose()
    {
        m_Server.StopAsync().Wait();
    }

    private string Registration()
    {
        // Blocks until the server returns its JSON record for the known device, which the tests
        // then search as text.
        return new HttpClient().GetStringAsync(m_Server.Urls.First() + "/api/Construction?deviceNo=" + Known).Result;
    }

    // Registers a device straight with the server, as another installer's phone would.
    private void RegisterOnServer(string deviceNo, int constructionId)
    {
        // The vehicle number is derived from the device number, e.g. 100 gives 沪C100; the
        // construction id decides which order the device belongs to.
        Dictionary<string, string> fields = new Dictionary<string, string> { { "DeviceNo", deviceNo }, { "VehicleNo", "沪C" + deviceNo }, { "ConstructionId", constructionId.ToString() } };
        new HttpClient().PostAsync(m_Server.Urls.First() + "/api/Construction", new FormUrlEncodedContent(fields)).Result.EnsureSuccessStatusCode();
    }

    // The device numbers of the list's rows, in order.
    private static string Rows()
    {
        UIWarpContent list = Ui<UIWarpContent>("WarpContent");
        // Row texts are joined with single spaces in child order, e.g. "15900000009 100"; null
        // means no list is on screen yet.
        return list == null ? null : string.Join(" ", list.transform.Cast<Transform>().Select(row => row.GetComponent<DeviceItemCtrl>().DeviceName.text));
    }

    // Registers the known device with its first photo, calling the upload handler at once.
    private void RegisterThroughApp()
    {
        // Order Id 5 becomes the ConstructionId of the new server record.
        Gm.m_ConstructionOrderData = new ConstructionOrderData { Id = 5 };
        Gm.UiLoadType = UIControlTYPE.Register;
        Run("load DevVehicleRegisterScene", "type DeviceName " + Known, "type Company 港区车队", "tap OnClickPic 0");
        // A tap would be refused at this point, because BtnUpload only becomes interactable about
        // ten seconds after the screen opens.
        GameObject.Find("Canvas").GetComponent<DevVehicleRegisterCtrl>().OnClickUpload();
        Assert.True(WaitFor(() => Message() == "上传成功!"));
        Run("tap BtnOK");
    }

    private void OpenCheckScreen()
    {
        RegisterThroughApp();
        Run("tap OnClickSearch");
        Assert.True(WaitFor(() => Scene() == "DevVehicleExtensionScene"));
        Run("tap OnClickCheck");
        // The scene changes before the report arrives, so the wait also requires the company name
        // to be filled in.
        Assert.True(WaitFor(() => Scene() == "CheckDevInfoScene" && Ui<Text>("CompanyName").text != string.Empty));
    }

    [Fact]
    public void LoginChecksThePairAndKeepsTheUser()
    {
        // The first password is expected to be rejected and to leave the app on the login screen;
        // the second one contains & and +, which must reach the server intact for the login to
        // pass.
        Run("type UserName 张工", "type UserPwd pw", "tap OnClickLogin");
        Assert.True(WaitFor(() => Message() == "用户名或密码错误"));
        Assert.Equal("LoginScene", Scene());
        Run("tap BtnOK", "type UserPwd p&w+7", "tap OnClickLogin");
        Assert.True(WaitFor(() => Scene() == "ConstructionListScene"));
        // The default of 1 differs from 7, so this checks that the logged-in user id was saved.
        Assert.Equal(7, PlayerPrefs.GetInt("UserID", 1));
    }

    [Fact]
    public void RegisterListsOrdersAndUploadsAfterTenSeconds()
    {
        Run("load ConstructionListScene");
        // Each line reads index, name, state and installed/total, in the order the server returns
        // the orders.
        Assert.True(WaitFor(() => Ui<Text>("OrderList").text == "0. 港区安装 施工中 0/2\n1. 堆场安装 待施工 0/1\n"));
        Run("tap OnClickOrder 0");
        Assert.True(WaitFor(() => Scene() == "DevVehicleRegisterScene"));
        // Preset 4 is expected to set CutOffOilPower on and ACC off in the uploaded record.
        Run("type VehicleNo 沪B99", "type Phone 13700000000", "tap OnClick4");
        for (int i = 0; i < 5; i++)
            Run("tap OnClickPic " + i);
        // Tapping picture 4 picks FrontDoorPic, whose height of 14 shows which album file was
        // loaded.
        Assert.Equal(14f, Ui<Image>("FrontDoorPic").sprite.rect.height);
        // After 8.5 seconds the button still refuses taps, and the next wait allows 3 more seconds
        // for it to become active.
        Assert.Equal("OnClickUpload is not interactable\n", Run("wait 8.5", "tap OnClickUpload"));

        Assert.True(WaitFor(() => Ui<Button>("BtnUpload").interactable, 3));
        Run("tap OnClickUpload");
        // The device number is checked before anything is sent, so an empty one only brings up the
        // message.
        Assert.True(WaitFor(() => Message() == "设备号不能为空"));
        Run("tap BtnOK", "type DeviceName " + Known, "tap OnClickUpload");
        Assert.True(WaitFor(() => Message() == "上传成功!"));
        string reg = Registration();
        Assert.Contains("\"ConstructionId\":5", reg);
        Assert.Contains("\"CutOffOilPower\":true", reg);
        Assert.Contains("\"ACC\":false", reg);
        // The stored photo name starts with 1 followed by the field name, e.g. 1FrontDoorPic.jpg.
        Assert.Contains("\"FrontDoorPic\":\"1FrontDoorPic.jpg\"", reg);
    }

    [Fact]
    public void LookUpShowsTheRegistrationAndKeepsItsPhotos()
    {
        RegisterThroughApp();
        Run("tap OnClickSearch");
        Assert.True(WaitFor(() => Scene() == "DevVehicleExtensionScene"));
        Assert.Equal("港区车队", Ui<Text>("Company").text);
        // Photos load after the screen opens, so the wait is needed before the size is read; only
        // the first photo was uploaded, so FullPic stays empty.
        Assert.True(WaitFor(() => Ui<Image>("PreInstallPic") != null));
        Assert.Equal(40f, Ui<Image>("PreInstallPic").sprite.rect.width);
        Assert.Null(Ui<Image>("FullPic"));

        Run("tap OnClickBack");
        // Going back to the register screen keeps the downloaded photo, still 10 high.
        Assert.True(WaitFor(() => Scene() == "DevVehicleRegisterScene" && Ui<Image>("PreInstallPic") != null));
        Assert.Equal(10f, Ui<Image>("PreInstallPic").sprite.rect.height);
    }

    [Fact]
    public void UpdateChangesTheRegistration()
    {
        RegisterThroughApp();
        Run("tap OnClickSearch");
        Assert.True(WaitFor(() => Scene() == "DevVehicleExtensionScene"));
        Run("tap OnClickUpdate");
        Assert.True(WaitFor(() => Scene() == "DevVehicleRegisterScene"));
        Assert.Equal("港区车队", Ui<InputField>("Company").text);
        Assert.True(WaitFor(() => Message() == null));
        Run("type VehicleNo HB100");
        GameObject.Find("Canvas").GetComponent<DevVehicleRegisterCtrl>().OnClickUpload();
        Assert.True(WaitFor(() => Message() == "上传成功!"));
        // The update must change the existing record, Id 1, rather than add a new one, and a photo
        // that was never uploaded stays an empty string.
        Assert.Contains("\"Id\":1,", Registration());
        Assert.Contains("\"VehicleNo\":\"HB100\"", Registration());
        Assert.Contains("\"InstalledPic\":\"\"", Registration());
    }

    [Fact]
    public void CheckShowsTheReportAndTheCompany()
    {
        OpenCheckScreen();
        Assert.Equal("港区车队", Ui<Text>("CompanyName").text);
        Assert.Equal("2026-11-30 17:05:00", Ui<Text>("GpsDateTime").text);
        Assert.Equal("42km/h", Ui<Text>("Speed").text);
        Assert.Equal("密闭", Ui<Text>("FrontDoor").text);
        Assert.True(Ui<Toggle>("TgLeftTurn").isOn);
        Assert.Equal("熄灯", Ui<Text>("Leight").text);

        // A cached department name is expected to replace the company name when the check screen
        // is opened from the device list.
        Gm.m_ConstructionData.RefreshDepartmentData(Known, new DepartmentData { DepartmentName = "本地" });
        Run("load DeviceListScene");
        Assert.True(WaitFor(() => Rows() == Known));
        Run("tap 00 OnClick");
        Assert.True(WaitFor(() => Scene() == "CheckDevInfoScene" && Ui<Text>("CompanyName").text == "本地"));
    }

    [Fact]
    public void CommandsAndTheRoofLamp()
    {
        OpenCheckScreen();
        // Each command is expected to open a message naming the tg_ job it sent; BtnOK closes it
        // before the next command.
        foreach (string command in new[] { "OnClickLocationQuery", "OnClickMsgTxtDistribute", "OnClickDeviceSetFaParam", "OnClickDeviceSetParam", "OnClickDrivedelPolygonalArea" })
        {
            Run("tap " + command);
            Assert.True(WaitFor(() => Message() != null && Message().StartsWith("指令已下发: tg_")));
            Run("tap BtnOK");
        }
        // The first tap on the red lamp switch changes its label at once, while the lamp reading
        // on the screen may take up to 10 seconds to follow.
        Run("tap OnClickFlicker 0");
        Assert.Equal("红灯关", Ui<Text>("TextRedF").text);
        Assert.True(WaitFor(() => Ui<Text>("Leight").text == "红灯", 10));
        // A second tap on the same switch is expected to send the DeviceSetParam job, and a
        // refresh then reads the lamp as off again.
        Run("tap BtnOK", "tap OnClickFlicker 0");
        Assert.True(WaitFor(() => Message() == "指令已下发: tg_DeviceSetParam"));
        Run("tap OnClickRefresh");
        Assert.True(WaitFor(() => Ui<Text>("Leight").text == "熄灯"));
    }

    [Fact]
    public void DeviceListSearchesAndChecksItsRows()
    {
        RegisterOnServer(Known, 5);
        RegisterOnServer("100", 6);
        Run("load ConstructionListScene", "tap OnClickDeviceList");
        // Rows come in registration order, the known device first.
        Assert.True(WaitFor(() => Rows() == Known + " 100"));
        Run("tap 01 OnClick");
        // Device 100 has no report on the server, so its row shows a not-found message and the app
        // stays on the list.
        Assert.True(WaitFor(() => Message() == "设备不存在: 100"));
        Assert.Equal("DeviceListScene", Scene());

        // A search for 0009 is expected to leave only the known device's row.
        Run("tap BtnOK", "type SearchNumber 0009", "tap OnClickSearch");
        Assert.True(WaitFor(() => Rows() == Known));
        Run("tap 00 OnClick");
        Assert.True(WaitFor(() => Scene() == "CheckDevInfoScene"));
        Run("tap OnClickBack");
        // Back from the check screen must bring the whole list back, not the search result.
        Assert.True(WaitFor(() => Scene() == "DeviceListScene" && Rows() == Known + " 100"));
    }

    [Fact]
    public void VehiclesOfAnOrderOpenTheirRegistration()
    {
        RegisterOnServer(Known, 5);
        RegisterOnServer("100", 6);
        Gm.UiLoadType = UIControlTYPE.Register;
        Run("load ConstructionListScene");
        Assert.True(WaitFor(() => Ui<Text>("OrderList").text != string.Empty));
        // The second order (index 1) is expected to list only device 100, which was registered
        // under construction 6.
        Run("tap OnClickVehicles 1");
        Assert.True(WaitFor(() => Rows() == "100"));
        Run("tap 00 BtnInfo");
        Assert.True(WaitFor(() => Scene() == "DevVehicleExtensionScene"));
        // The registration screen shows the device number of the tapped row.
        Assert.Equal("100", Ui<Text>("DeviceName").text);
        Run("tap OnClickBack");
        Assert.True(WaitFor(() => Scene() == "VehicleListByOrderScene" && Rows() == "100"));
    }
}
