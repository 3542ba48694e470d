using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity serializes these public fields by name, so renaming a field changes the key it is read
/// from and written to in serialized data.
/// </summary>
[Serializable]
public class PageData
{
    public int ID;
    public int PageIndex;
    public int PageSize;
    public int TotalCount;
    public int TotalPages;
    public int ReadyCount;
}


[Serializable]
public class VehicleInfo
{
    public string DeviceNo;
    public string VehicleNo;
}

[Serializable]
public class AttachData
{
    public int AttachId;//：DWORD，标识一个Attach的唯一ID
    public int AttachLen;//：unsigned int,Attach对象数据内容的大小
    public string AttachContent;//*      //对象的二进制数据内容

    //高炮初始化信息  DataType=1时padding数据格式
    public int WeightValue;	//高炮称重
    public int WeightStatus;	//称重状态，0：正常，非0：异常
    public int SensorSpped;   //雷达测速
    public bool LeightOn;          //信号灯开关信号 0关，1开
    public bool LeightGreenOn;     //信号灯绿色是否点亮
    public bool LeightRedOn;     //信号灯红色是否点亮
    public bool LeightYelloOn;     //信号灯黄色是否点亮
}

[Serializable]
public class GpsData
{
    public int Height;  //高度
    public int Weight;  //载重
    public int Speed;   //速度
    public int DriveSpeed;   //一分钟行驶距离
    public int Direction;
    public int Mileage;
    public int OnlineStatus;

    /// <summary>
    /// Lat and Lon are floats. Near 120 degrees the gap between adjacent floats is 2^-17, about
    /// 0.0000076 degrees or under a meter, so any finer precision in the source is lost.
    /// </summary>
    public float Lat;   //纬度
    public float Lon;   //经度

    public string PhoneNum;  //车主手机前
    public string VehicleNo; //车牌号

    public string Oil;
    public string DrumDirect; //转向   
    public string DrumSpeed;   //转速,仅摊铺机
    public string PoiInfo;    //兴趣点，如：浙江省区 杭州  上城区
    public string VehType;   //设备类型,10摊铺机,99皮卡,86斗铲,30 粉罐 86 全液压斗霸,51 雷达测速仪
    public string PlateColor;      //车牌颜色  c_vehicle_plate_color_UN_PLOR 未知颜色1 蓝色 2 黄色 3 白色 4 黑色 5 绿色 999 其它
    public string OutlineSec;      // 离线秒数
    public string VehicleStatus;       //车辆状态，有下发信号值为01 或11，超声波异常除以10   c_vehicle_status_ignition_on	//点火0x01
    //c_vehicle_status_acc_on	 //ACC开0x02
    //c_vehicle_status_position_on	//定位0x04
    //c_vehicle_status_east_latitude	//东经0x08
    //c_vehicle_status_north_latitude	//北纬0x10
    //c_vehicle_status_overspeed_alarm_stat	//超速报警0x20
    //c_vehicle_status_alarm_down_signal
    public string GpsDateTime;     //DataGPSTime,gps时间yy-mm-dd hh:mm:ss，此为gps回传时间格式  东八时区
    public string GpsTime;  //设备发送时间字符串，GPS实际获取时间
    public string HeartTime;//平台收到GPS时间字符串，GPS回传时间
    public CStatusData Status;//： 状态S1.SB32
    public AttachData Attach;

}
