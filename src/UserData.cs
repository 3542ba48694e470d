/*
 * One login as kept in DataManager: server id, typed name and password.
 */
using UnityEngine;

[System.Serializable]
public class UserData
{
    public int Id;
    public string UserName;
    public string UserPwd;
}
