using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 施工数据: what the screens keep between scenes, held by GameManager.m_ConstructionData.
/// </summary>
public class ConstructionData
{
    //当前页信息
    public PageData PageInfo;
    //当前设备扩展信息
    public DevVehicleExtensionData DevVehicleExtensionData;
    //当前设备定位信息
    public GpsData GPSData;
    //搜索结果
    public List<VehicleInfo> SearchList;
    //施工单, by page index
    public Dictionary<int, List<ConstructionOrderData>> ConstructionModelData;
    //已安装车辆, by page index
    public Dictionary<int, List<VehicleInfo>> ConstructionInstalledData;
    //施工单下的车辆, by order id, then page index
    public Dictionary<int, Dictionary<int, List<VehicleInfo>>> VehicleInfoByOrderData;
    //部门, by device number
    public Dictionary<string, DepartmentData> DepartmentListData;
    //照片base64, by device number, then slot 0-4
    public Dictionary<string, Dictionary<int, string>> PicBase64ListData;

    public static ConstructionData Init()
    {
        ConstructionData data = new ConstructionData();
        data.ConstructionModelData = new Dictionary<int, List<ConstructionOrderData>>();
        data.ConstructionInstalledData = new Dictionary<int, List<VehicleInfo>>();
        data.VehicleInfoByOrderData = new Dictionary<int, Dictionary<int, List<VehicleInfo>>>();
        data.DepartmentListData = new Dictionary<string, DepartmentData>();
        data.PicBase64ListData = new Dictionary<string, Dictionary<int, string>>();
        return data;
    }

    public void RefreshConstructionModelData(int pageIndex, List<ConstructionOrderData> orders)
    {
        ConstructionModelData[pageIndex] = orders;
    }

    public void RefreshConstructionInstalledData(int pageIndex, List<VehicleInfo> vehicles)
    {
        ConstructionInstalledData[pageIndex] = vehicles;
    }

    public void RefreshVehicleInfoByOrderData(int pageIndex, int orderId, List<VehicleInfo> vehicles)
    {
        if (!VehicleInfoByOrderData.ContainsKey(orderId))
        {
            VehicleInfoByOrderData.Add(orderId, new Dictionary<int, List<VehicleInfo>>());
        }
        VehicleInfoByOrderData[orderId][pageIndex] = vehicles;
    }

    public void RefreshDepartmentData(string deviceNo, DepartmentData data)
    {
        DepartmentListData[deviceNo] = data;
    }

    public string GetDepartmentNameByDeviceNo(string deviceNo)
    {
        DepartmentData data;
        if (deviceNo != null && DepartmentListData.TryGetValue(deviceNo, out data))
        {
            return data.DepartmentName;
        }
        return null;
    }

    // A copy is kept, since the screens clear their own dictionaries.
    public void RefreshPicData(string deviceNo, Dictionary<int, string> photos)
    {
        PicBase64ListData[deviceNo] = new Dictionary<int, string>(photos);
    }
}
