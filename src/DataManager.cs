/*
 * Keeps one instance alive across scenes that holds the logged-in user and the registered-user
 * list. Awake creates that list, GetLoginData returns the first entry with a matching Id, and
 * SaveUserData stores the logged-in user in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class DataManager : MonoBehaviour
{

    //登录数据
    [HideInInspector]
    public UserData m_UserData;
    //注册数据列表
    [HideInInspector]
    public List<UserData> UserDataList;

    static DataManager Instance = null;

    public static DataManager GetInstance()
    {
        return Instance;
    }


    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            // A later copy is destroyed before it can replace the instance or reset the list.
            DestroyObject(this.gameObject);
            return;
        }

        UserDataList = new List<UserData>();
    }

    public UserData GetLoginData(int id)
    {
        foreach(UserData data in UserDataList)
        {
            if (data.Id == id)
            {
                return data;
            }
        }
        return null;
    }

    public void SaveUserData()
    {
        PlayerPrefs.SetInt("UserID", m_UserData.Id);
        PlayerPrefs.SetString("UserName", m_UserData.UserName);
        PlayerPrefs.DeleteKey("UserPwd");
    }
}
