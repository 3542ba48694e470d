using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 已安装设备列表界面: lists one page of the installed devices, or those whose number holds the
/// searched one; tapping a row checks that device.
/// </summary>
public class DeviceListCtrl : MonoBehaviour
{
    //搜索的设备号
    public InputField SearchNumber;
    //列表
    public UIWarpContent WarpContent;
    //列表行
    public GameObject DeviceItem;
    private GameManager gm;

    // Use this for initialization
    void Start()
    {
        gm = GameManager.GetInstance();
        gm.CurCanvas = GameObject.Find("Canvas");
        // Back from the check screen returns to this list.
        gm.UiLoadType = UIControlTYPE.CheckSelfPhone;
        gm.BackScene = "ConstructionListScene";
        string url = NetManager.GetInstance().GetDeviceListUrl(gm.CurPage, gm.PageSize);
        Utils.CallServer(url, gameObject, "DeviceListCallBack");
    }

    void DeviceListCallBack(string data)
    {
        Utils.CloseLoadingDialog();
        if (gm.SetDeviceList(data))
        {
            return;
        }
        List<VehicleInfo> vehicles;
        gm.m_ConstructionData.ConstructionInstalledData.TryGetValue(gm.CurPage, out vehicles);
        ShowRows(DeviceItem, WarpContent, vehicles);
    }

    public void OnClickSearch()
    {
        string url = NetManager.GetInstance().GetDeviceForNumUrl(SearchNumber.text);
        Utils.CallServer(url, gameObject, "SearchCallBack");
    }

    void SearchCallBack(string data)
    {
        Utils.CloseLoadingDialog();
        if (gm.SetDeviceList(data, -1, true))
        {
            return;
        }
        ShowRows(DeviceItem, WarpContent, gm.m_ConstructionData.SearchList);
    }

    public void OnClickBack()
    {
        new LoaderScene(gm.BackScene, this, null, false, false).load();
    }

    /// <summary>
    /// Puts a copy of the row asset under the list for each vehicle, in place of the old rows.
    /// </summary>
    public static List<DeviceItemCtrl> ShowRows(GameObject itemPrefab, UIWarpContent content, List<VehicleInfo> vehicles)
    {
        foreach (Transform old in content.transform)
        {
            Destroy(old.gameObject);
        }
        List<DeviceItemCtrl> rows = new List<DeviceItemCtrl>();
        for (int i = 0; vehicles != null && i < vehicles.Count; i++)
        {
            DeviceItemCtrl item = Instantiate(itemPrefab, content.transform).GetComponent<DeviceItemCtrl>();
            // DeviceItemCtrl needs WarpContent before ID, and ID before DeviceData.
            item.WarpContent = content;
            item.ID = i;
            item.DeviceData = vehicles[i];
            rows.Add(item);
        }
        return rows;
    }
}
