/*
 * Serializable record tying a device number to a vehicle, company and driver phone, with picture
 * paths, times and status flags; SetUIData reads its DeviceNo and VehicleNo.
 */
using UnityEngine;

[System.Serializable]
public class DevVehicleExtensionData
{
    public int Id;
    public int ConstructionId;
    public int CompanyId;
    public int UpdateUserID;
    public string DeviceNo;
    public string VehicleNo;
    public string PreInstallPic;
    public string InstalledPic;
    public string FullPic;
    public string WeightSensorPic;
    public string FrontDoorPic;
    public string DriverPhoneNum;
    public string CompanyName;
    public string CreateTime;
    public string UpdateTime;
    public CStatusData DevStatus;
}
