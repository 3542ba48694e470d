/*
 * Serializable record pairing a device with its department's id and name.
 */
using UnityEngine;

[System.Serializable]
public class DepartmentData
{
    public int DevId;               //设备ID
    public int DepartmentId;        //公司ID
    public string DeviceNo;         //DeviceNo
    public string DepartmentName;   //部门名称
}
