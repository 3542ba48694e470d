/*
 * Builds the shared panels from GameManager's prefabs and makes server calls behind the loading
 * panel. ShowPanel puts a copy of a prefab under gm.CurCanvas, or under the object named Canvas,
 * and sets its first Text when a message is given. SetButton makes a named child button destroy
 * its panel before running the action. Only one loading panel is tracked, in mLoadingUI:
 * ShowLoadingUI closes the previous one first, and the controllers' reply callbacks close it with
 * CloseLoadingDialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 公共界面: the loading, message and exit panels made from GameManager's prefabs.
/// </summary>
public class Utils
{
    private static GameObject mLoadingUI = null;

    public static bool HasNetwork()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    //带用户Id请求服务器, 无网络时提示
    public static void CallServer(string url, GameObject target, string funName)
    {
        if (!HasNetwork())
        {
            ShowLoadingUI("网络连接失败\n请重试", true);
            return;
        }
        ShowLoadingUI();
        WWWForm form = new WWWForm();
        Dictionary<string, string> headers = form.headers;
        // The UserId header comes from the UserID preference, which is 1 when it was never set.
        headers["UserId"] = PlayerPrefs.GetInt("UserID", 1).ToString();
        NetManager.GetInstance().Call(url, null, headers, null, target, funName);
    }

    //面板放在当前画布下
    private static GameObject ShowPanel(GameObject prefab, string msg)
    {
        GameManager gm = GameManager.GetInstance();
        GameObject canvas = gm.CurCanvas != null ? gm.CurCanvas : GameObject.Find("Canvas");
        GameObject panel = Object.Instantiate(prefab, canvas != null ? canvas.transform : null);
        if (msg != null)
        {
            // GetComponentInChildren also checks the panel itself, so a Text on the panel's root
            // object gets the message.
            panel.GetComponentInChildren<Text>().text = msg;
        }
        return panel;
    }

    private static void SetButton(GameObject panel, string name, UnityAction action)
    {
        Button btn = panel.transform.Find(name).GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            Object.Destroy(panel);
            if (action != null)
            {
                action();
            }
        });
    }

    //加载界面, isTip时2秒后自动关闭
    public static void ShowLoadingUI(string msg = null, bool isTip = false)
    {
        CloseLoadingDialog();
        GameObject panel = ShowPanel(GameManager.GetInstance().LoadingUIPrefab, msg);
        mLoadingUI = panel;
        if (isTip)
        {
            GameManager.GetInstance().StartCoroutine(CloseTip(panel));
        }
    }

    private static IEnumerator CloseTip(GameObject panel)
    {
        yield return new WaitForSeconds(2.0f);
        // The tip closes only while it is still the tracked panel, so a newer loading panel shown
        // within the two seconds stays open.
        if (mLoadingUI == panel)
        {
            CloseLoadingDialog();
        }
    }

    public static void CloseLoadingDialog()
    {
        if (mLoadingUI != null)
        {
            Object.Destroy(mLoadingUI);
        }
        // Cleared in every case, so the next ShowLoadingUI starts with nothing tracked.
        mLoadingUI = null;
    }

    public static void ShowMsgBox(string msg, UnityAction okAction = null, bool isShowCancel = false, UnityAction cancelAction = null)
    {
        GameObject panel = ShowPanel(GameManager.GetInstance().MessagePanelPrefab, msg);
        SetButton(panel, "BtnOK", okAction);
        SetButton(panel, "BtnCancel", cancelAction);
        // The Cancel button stays wired but is hidden unless isShowCancel is true.
        panel.transform.Find("BtnCancel").gameObject.SetActive(isShowCancel);
    }

    public static void ShowExitUI()
    {
        GameObject panel = ShowPanel(GameManager.GetInstance().ExitUIPrefab, null);
        SetButton(panel, "BtnOK", Application.Quit);
        SetButton(panel, "BtnCancel", null);
    }
}
