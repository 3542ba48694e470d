/*
 * Shows one page of construction orders and lets the user pick one. Start saves this Canvas and
 * LoginScene as the back target in the shared GameManager. It then asks the server for page
 * CurPage, and the reply comes back by name in ConstructionOrderCallBack. That callback returns
 * early when gm.SetConstructionMode gives true. Otherwise it takes the orders stored for the
 * reply's page and prints one numbered line for each. The order handlers use that printed number
 * as an index into mOrders, store the chosen order in gm, and load the next scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 施工单列表界面: lists one page of construction orders; choosing one opens the register screen
/// for it, or the list of its vehicles. It also opens the list of installed devices.
/// </summary>
public class ConstructionCtrl : MonoBehaviour
{
    //施工单列表
    public Text OrderList;
    private GameManager gm;
    private List<ConstructionOrderData> mOrders = new List<ConstructionOrderData>();

    // Use this for initialization
    void Start()
    {
        gm = GameManager.GetInstance();
        gm.CurCanvas = GameObject.Find("Canvas");
        gm.BackScene = "LoginScene";
        string url = NetManager.GetInstance().GetConstructioneListUrl(gm.CurPage, gm.PageSize);
        Utils.CallServer(url, gameObject, "ConstructionOrderCallBack");
    }

    void ConstructionOrderCallBack(string data)
    {
        Utils.CloseLoadingDialog();
        if (gm.SetConstructionMode(data))
        {
            return;
        }
        mOrders.Clear();
        List<ConstructionOrderData> orders;
        // The key is the page index the reply carries, not gm.CurPage. When that page is missing,
        // mOrders stays empty and the list text is blank.
        if (gm.m_ConstructionData.ConstructionModelData.TryGetValue(gm.m_ConstructionData.PageInfo.PageIndex, out orders))
        {
            mOrders = orders;
        }
        string text = string.Empty;
        for (int i = 0; i < mOrders.Count; i++)
        {
            ConstructionOrderData order = mOrders[i];
            // For example, the first order with 3 of 10 installed prints as "0. Name StateName
            // 3/10".
            text += i + ". " + order.Name + " " + order.StateName + " " + order.InstalledCount + "/" + order.TotalCount + "\n";
        }
        OrderList.text = text;
    }

    public void OnClickOrder(int index)
    {
        gm.m_ConstructionOrderData = mOrders[index];
        // Both fields are set to Register before the register scene is loaded.
        gm.UiCtrlType = UIControlTYPE.Register;
        gm.UiLoadType = UIControlTYPE.Register;
        new LoaderScene("DevVehicleRegisterScene", this, null, false, false).load();
    }

    //已安装设备列表
    public void OnClickDeviceList()
    {
        new LoaderScene("DeviceListScene", this, null, false, false).load();
    }

    //施工单下的车辆
    public void OnClickVehicles(int index)
    {
        gm.m_ConstructionOrderData = mOrders[index];
        new LoaderScene("VehicleListByOrderScene", this, null, false, false).load();
    }

    public void OnClickBack()
    {
        new LoaderScene(gm.BackScene, this, null, false, false).load();
    }
}
