using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 施工单下的车辆界面: lists one page of the vehicles registered under the chosen order; a row's
/// info button opens that device's registration.
/// </summary>
public class VehicleListByOrderCtrl : MonoBehaviour
{
    //列表
    public UIWarpContent WarpContent;
    //列表行
    public GameObject DeviceItem;
    private GameManager gm;
    private int mOrderID;

    // Use this for initialization
    void Start()
    {
        gm = GameManager.GetInstance();
        gm.CurCanvas = GameObject.Find("Canvas");
        // Neither the Register nor the CheckSelfPhone branch applies: back from the extension
        // screen returns to this list.
        gm.UiLoadType = UIControlTYPE.NULL;
        gm.BackScene = "ConstructionListScene";
        mOrderID = gm.m_ConstructionOrderData.OrderID;
        string url = NetManager.GetInstance().GetSearchVehicleInfoUrl(mOrderID, gm.CurPage, gm.PageSize);
        Utils.CallServer(url, gameObject, "VehicleListCallBack");
    }

    void VehicleListCallBack(string data)
    {
        Utils.CloseLoadingDialog();
        if (gm.SetDeviceList(data, mOrderID))
        {
            return;
        }
        Dictionary<int, List<VehicleInfo>> pages;
        List<VehicleInfo> vehicles = null;
        if (gm.m_ConstructionData.VehicleInfoByOrderData.TryGetValue(mOrderID, out pages))
        {
            pages.TryGetValue(gm.CurPage, out vehicles);
        }
        foreach (DeviceItemCtrl item in DeviceListCtrl.ShowRows(DeviceItem, WarpContent, vehicles))
        {
            string deviceNo = item.DeviceData.DeviceNo;
            item.BtnInfo.onClick.AddListener(() => OnClickInfo(deviceNo));
        }
    }

    //查询设备登记信息
    private void OnClickInfo(string deviceNo)
    {
        string url = NetManager.GetInstance().GetDeviceItemUrl(deviceNo);
        Utils.CallServer(url, gameObject, "DeviceInfoCallBack");
    }

    void DeviceInfoCallBack(string data)
    {
        Utils.CloseLoadingDialog();
        if (!gm.SetDevVehicleExtensionInfo(data))
        {
            new LoaderScene("DevVehicleExtensionScene", this, null, false, false).load();
        }
    }

    public void OnClickBack()
    {
        new LoaderScene(gm.BackScene, this, null, false, false).load();
    }
}
