/*
 * Drives the app's screens with Player commands (load, tap, type, key) and reads the widgets by
 * name under the Canvas. No server runs here, so any request fails at the closed proxy port that
 * AppTest sets. The tests cover the wiring presets, a photo that cannot be read, where Back leads
 * from each screen and load type, the back key, and the messages for an unreachable network and a
 * failed connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : AppTest
{
    /// <summary>
    /// The order matters: AssertPreset expects the signals from index firstOn onwards to be on and
    /// the earlier ones off.
    /// </summary>
    private static readonly string[] s_Signals = { "Acc", "LeftTurn", "RightTurn", "LowLight", "DistanceLight", "Breaking", "Anode", "Cathode", "Speed", "CutOffOilPower" };
    /// <summary>
    /// Half-transparent black, the colour a switched-off signal image or an unchosen preset label
    /// is expected to take.
    /// </summary>
    private static readonly Color s_Dim = new Color(0, 0, 0, 0.5f);

    private static void AssertPreset(int firstOn, string chosen)
    {
        for (int i = 0; i < s_Signals.Length; i++)
        {
            Assert.Equal(i >= firstOn, Ui<Toggle>("Tg" + s_Signals[i]).isOn);
            Assert.Equal(i >= firstOn ? Color.white : s_Dim, Ui<Image>("TgImg" + s_Signals[i]).color);
        }
        foreach (string label in new[] { "Text10", "Text4", "TextAuto" })
            Assert.Equal(label == chosen ? Color.white : s_Dim, Ui<Text>(label).color);
    }

    [Fact]
    public void WiringPresets()
    {
        // Preset 4 is expected to turn on only the last four signals (Anode, Cathode, Speed and
        // CutOffOilPower), hence firstOn 6.
        Run("load DevVehicleRegisterScene", "tap OnClick4");
        AssertPreset(6, "Text4");
        // The custom preset leaves every signal off (firstOn 10), and preset 10 then turns all of
        // them on (firstOn 0).
        Run("tap OnCustom");
        AssertPreset(10, "TextAuto");
        Run("tap OnClick10");
        AssertPreset(0, "Text10");
    }

    [Fact]
    public void RegisterScreenWithoutANumberOrAReadablePhoto()
    {
        Gm.m_ConstructionData.RefreshPicData("13800000001", new Dictionary<int, string>());
        Gm.m_ConstructionData.DevVehicleExtensionData = new DevVehicleExtensionData { VehicleNo = "浙A1" };
        Gm.UiLoadType = UIControlTYPE.Update;
        Run("load DevVehicleRegisterScene");
        Assert.Equal("DevVehicleExtensionScene", Gm.BackScene);

        string album = Environment.GetEnvironmentVariable("ALBUM_DIR");
        string empty = Directory.CreateTempSubdirectory().FullName;
        // A zero-byte FullPic.jpg in a fresh album folder; the previous ALBUM_DIR is restored
        // right after the tap, so later tests keep their photos.
        File.WriteAllBytes(Path.Combine(empty, "FullPic.jpg"), new byte[0]);
        Environment.SetEnvironmentVariable("ALBUM_DIR", empty);
        // Index 2 picks FullPic; the unreadable file is expected to show neither a message nor an
        // image.
        Run("tap OnClickPic 2");
        Environment.SetEnvironmentVariable("ALBUM_DIR", album);
        Assert.Null(Message());
        Assert.Null(Ui<Image>("FullPic"));
    }

    /// <summary>
    /// Each row gives the screen, the load type set beforehand and the screen that Back must reach,
    /// so the same screen can lead back to different places.
    /// </summary>
    [Theory]
    [InlineData("ConstructionListScene", UIControlTYPE.NULL, "LoginScene")]
    [InlineData("DevVehicleRegisterScene", UIControlTYPE.Register, "ConstructionListScene")]
    [InlineData("DevVehicleRegisterScene", UIControlTYPE.Update, "DevVehicleExtensionScene")]
    [InlineData("DevVehicleExtensionScene", UIControlTYPE.Register, "DevVehicleRegisterScene")]
    [InlineData("DevVehicleExtensionScene", UIControlTYPE.NULL, "VehicleListByOrderScene")]
    [InlineData("CheckDevInfoScene", UIControlTYPE.CheckSelfPhone, "DeviceListScene")]
    [InlineData("CheckDevInfoScene", UIControlTYPE.NULL, "DevVehicleExtensionScene")]
    public void BackGoesWhereTheScreenChose(string scene, UIControlTYPE loadType, string back)
    {
        Gm.UiLoadType = loadType;
        Run("load " + scene, "tap OnClickBack");
        Assert.True(WaitFor(() => Scene() == back));
    }

    [Fact]
    public void BackKeyOpensExitOnLoginAndGoesBackElsewhere()
    {
        // On the login screen, the back key opens an exit dialog instead of navigating, and
        // confirming it ends the app.
        Run("key escape");
        Assert.Equal("确定退出?", Ui<Text>("ExitUI").text);
        Run("tap BtnOK");
        Assert.True(Engine.HasQuit);

        Run("load CheckDevInfoScene", "key escape");
        Assert.True(WaitFor(() => Scene() == "DevVehicleExtensionScene"));
    }

    [Fact]
    public void NoNetworkIsShownForAWhile()
    {
        // With the network marked unreachable, a search shows the failure message at once and it
        // is expected to close by itself within 3 seconds.
        Engine.SetReachability(NetworkReachability.NotReachable);
        Run("load DevVehicleRegisterScene", "tap OnClickSearch");
        Assert.Equal("网络连接失败\n请重试", Message());
        Assert.True(WaitFor(() => Message() == null, 3));
    }

    [Fact]
    public void ConnectionFailureGivesErrorCode99()
    {
        // The construction list requests data as it opens; the proxy points at closed port 1, so
        // the request fails and the WWW error text is shown as the message.
        Run("load ConstructionListScene");
        Assert.True(WaitFor(() => Message() == "Cannot connect to destination host"));
    }
}
