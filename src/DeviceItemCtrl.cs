/*
 * Row of a recycled scrolling list that shows one device's number and vehicle number. WarpContent
 * must be set before ID, because the ID setter places the row at the index position the warp
 * content gives and renames it. Setting DeviceData fills the texts. Clicking queries the device's
 * location, and on success stores this row's VehicleInfo in GameManager and opens the check scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeviceItemCtrl : MonoBehaviour
{
    public Text DeviceName;
    public Text VehicleName;
    public Button BtnInfo;
    public Toggle Tg;

    VehicleInfo mDeviceData;
    UIWarpContent mWarpContent;
    public UIWarpContent WarpContent
    {
        set { mWarpContent = value; }
    }
    int id;
    public int ID
    {
        get { return id; }
        set
        {
            id = value;
            // IDs below 10 get a leading zero, so 7 becomes "07" and 12 stays "12". Only the y
            // position comes from the index; x is kept.
            name = id < 10 ? "0" + id : string.Empty + id;
            Vector3 pos = mWarpContent.getLocalPositionByIndex(id);
            this.transform.localPosition = new Vector3(this.transform.localPosition.x, pos.y, 0);
        }
    }
    public VehicleInfo DeviceData
    {
        get
        {
            return mDeviceData;
        }
        set
        {
            mDeviceData = value;
            InitUI();
        }
    }
    private void InitUI()
    {
        DeviceName.text = mDeviceData.DeviceNo;
        VehicleName.text = mDeviceData.VehicleNo;
        GameManager.GetInstance().CurCanvas = GameObject.Find("Canvas");
    }



    public void OnClick()
    {
        if (!Utils.HasNetwork())
        {
            Utils.ShowLoadingUI("网络连接失败\n请重试", true);
            return;
        }
        Utils.ShowLoadingUI();
        byte[] Body = NetManager.GetInstance().GetCheckDevBody(DeviceName.text);
        // The reply is delivered by method name to DeviceItemCallBack; SetDeviceItemLocationInfo
        // returns true when it has shown an error.
        NetManager.GetInstance().Call("DeviceItemByLocation", null, null, Body, gameObject, "DeviceItemCallBack", true);
    }

    private void DeviceItemCallBack(string data)
    {
        Utils.CloseLoadingDialog();
        bool bShowError = GameManager.GetInstance().SetDeviceItemLocationInfo(data);
        if (!bShowError)
        {
            GameManager.GetInstance().m_VehicleInfo = mDeviceData;
            new LoaderScene("CheckDevInfoScene", this, null, false, false).load();
        }
    }
}
