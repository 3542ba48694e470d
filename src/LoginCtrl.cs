/*
 * Logs in with the typed user name and password. Start saves this Canvas in GameManager, and
 * OnClickLogin sends the two fields to the server, naming LoginCallBack for the reply. The
 * callback stops when gm.CheckShowErrorTip reports an error. Otherwise it takes ReturnValue.Id as
 * the user id, makes this user current in DataManager, adds it to the saved list when no entry has
 * that id, saves, and opens the order list.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 登录界面: checks the typed user name and password with the server, keeps the user, and opens
/// the construction order list.
/// </summary>
public class LoginCtrl : MonoBehaviour
{
    public InputField UserName;
    public InputField UserPwd;
    private GameManager gm;

    // Use this for initialization
    void Start()
    {
        gm = GameManager.GetInstance();
        gm.CurCanvas = GameObject.Find("Canvas");
    }

    public void OnClickLogin()
    {
        // With no network, a tip panel is shown and no request is sent.
        if (!Utils.HasNetwork())
        {
            Utils.ShowLoadingUI("网络连接失败\n请重试", true);
            return;
        }
        Utils.ShowLoadingUI();
        string url = NetManager.GetInstance().GetLoginUrl("Login", UserName.text, UserPwd.text);
        NetManager.GetInstance().Call(url, gameObject, "LoginCallBack");
    }

    void LoginCallBack(string data)
    {
        Utils.CloseLoadingDialog();
        JSONObject json = new JSONObject(data);
        if (gm.CheckShowErrorTip(json))
        {
            return;
        }
        DataManager dm = DataManager.GetInstance();
        UserData user = new UserData();
        user.Id = (int)json.GetField("ReturnValue").GetField("Id").n;
        user.UserName = UserName.text;
        user.UserPwd = UserPwd.text;
        dm.m_UserData = user;
        if (dm.GetLoginData(user.Id) == null)
        {
            dm.UserDataList.Add(user);
        }
        dm.SaveUserData();
        new LoaderScene("ConstructionListScene", this, null, false, false).load();
    }
}
