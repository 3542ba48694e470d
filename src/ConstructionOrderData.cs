/*
 * Serializable record for one construction order, holding identifiers, name, state and type
 * labels, required time as two strings, and total versus installed counts.
 */
using UnityEngine;

[System.Serializable]
public class ConstructionOrderData
{
    public int Id;
    public int OrderID;
    public int TotalCount;
    public int InstalledCount;
    public int DeviceInstallCount;
    public int DeviceInstalledCount;
    public string Name;
    public string StateName;
    public string RequireTime;
    public string RequireTimeStr;
    public string TypeName;
    public string Remark;
}
