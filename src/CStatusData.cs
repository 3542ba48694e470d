/*
 * Plain serializable record of boolean device status flags, one per signal such as ACC, turn
 * lamps, door lock and oil or power cutoff; DevVehicleExtensionData carries one as DevStatus.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CStatusData
{
    public bool ACC;
    public bool Located;
    public bool LatInfo;
    public bool LonInfo;
    public bool BusinessStatus;
    public bool LonLatEncrypt;
    public bool OilLine;
    public bool ElectricCircuit;
    public bool DoorLock;
    public bool Breaking;
    public bool LeftTurn;
    public bool RightTurn;
    public bool DistanceLight;
    public bool LowLight;
    public bool FrontDoor;
    public bool ThisProvince;
    public bool Speed;
    public bool CutOffOilPower;
    public bool Anode;
    public bool Cathode;
}
