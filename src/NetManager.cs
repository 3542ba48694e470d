/*
 * Singleton that builds request paths and sends HTTP requests through coroutines, then delivers
 * the reply text to a callback by Unity's SendMessage. Each Call overload turns its id into a full
 * URL with GetUrl and starts ServerCall. ServerCall picks a WWW constructor from the arguments it
 * is given and polls until the request is done or 60 seconds pass. Network errors and timeouts
 * become JSON replies with an ErrorCode, which GameManager.CheckShowErrorTip treats as errors.
 * Base URLs are set by SetURL during Awake and can be switched later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class NetManager : MonoBehaviour
{
	[HideInInspector]
	public bool IsTestServer = false;

	/// <summary>
	/// Maps short ids to relative paths. Ids not in this map are used directly as relative paths,
	/// which is how the Get*Url builders' results are sent.
	/// </summary>
	private Dictionary<string, string> m_UrlList = null;

	string m_RealServerURL;
	string m_TestServerURL;

	private static NetManager Instance = null;
	public static NetManager GetInstance()
	{
		return Instance;
	}

	// Awake is called when the script instance is being loaded.
	private void Awake()
	{
		// A later copy destroys itself before InitURL, so the first instance's URLs and any SetURL
		// choice stay in effect.
		if (Instance != null) {
			DestroyObject (gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);

		InitURL ();
	}

	private void InitURL() {
		// Runs before any request can be made, so GetUrl always has base URLs to prefix.
		SetURL (false);

		m_UrlList = new Dictionary<string, string> ();
		m_UrlList.Add("Login","api/Login/?type=1");
		m_UrlList.Add("DistributeBatch","api/device/DistributeBatch");
		m_UrlList.Add("DeviceItemByLocation","api/Location/GetCurPosByPhoneNum");
		m_UrlList.Add ("Register", "api/Construction");
	}

	/// <summary>
	/// Sets both base URLs together; requests started afterwards use the new pair, while requests
	/// already running keep their URL.
	/// </summary>
	public void SetURL (bool isTest) {
		if (isTest) {
			IsTestServer = true;
			m_TestServerURL = "http://192.168.1.236:8084/";
			m_RealServerURL = "http://192.168.1.247:10206/";
		} else {
			IsTestServer = false;
			m_TestServerURL = "http://api.fleet-service.example/";
			m_RealServerURL = "http://signalr.fleet-service.example/";
		}
		Debug.Log (m_RealServerURL);
	}

	/// <summary>
	/// The stored Login path already contains a query string, so the escaped credentials are
	/// appended with "&amp;". An id missing from m_UrlList makes the dictionary lookup throw
	/// KeyNotFoundException. The result is a relative path to be passed back through Call.
	/// </summary>
	public string GetLoginUrl(string id, string userName, string userPwd) {
		return string.Format("{0}&username={1}&userpwd={2}", m_UrlList [id], WWW.EscapeURL(userName), WWW.EscapeURL(userPwd));
	}

	/// <summary>
	/// Like the builders below, this returns a relative path without a base URL; for example, (7,
	/// 2) gives "api/Construction/?orderID=7&amp;pageIndex=2&amp;pageSize=10".
	/// </summary>
	public string GetSearchVehicleInfoUrl(int orderID, int index, int pageSize=10) {
		return string.Format("api/Construction/?orderID={0}&pageIndex={1}&pageSize={2}", orderID, index, pageSize);
    }

	public string GetConstructioneListUrl(int index, int pageSize=10) {
		return string.Format("api/Construction?pageIndex={0}&pageSize={1}", index, pageSize);
	}

	public string GetDeviceListUrl(int index, int pageSize=10) {
		return string.Format("api/Construction?search=&number=&pageIndex={0}&pageSize={1}", index, pageSize);
	}

	/// <summary>
	/// Always asks for the first page of 10 results.
	/// </summary>
	public string GetDeviceForNumUrl(string strNumber) {
		return string.Format("api/Construction?search=&number={0}&pageIndex=1&pageSize=10", strNumber);
	}

	public string GetDeviceItemUrl(string deviceNo) {
		return string.Format("api/Construction?deviceNo={0}", deviceNo);
	}

	/// <summary>
	/// Builds a small JSON body by string concatenation and returns it as UTF-8 bytes, for use as
	/// rawData in the Call overload that takes headers.
	/// </summary>
	public byte[] GetCheckDevBody(string deviceNo) {
		string strBodyData = "{\"DeviceNum\":\"" + deviceNo + "\"}";
		byte[] postBytes = System.Text.Encoding.UTF8.GetBytes(strBodyData);
		Debug.Log ("strBodyData:" + strBodyData);
		return postBytes;
	}

	public string GetDepartmentNameUrl(string deviceNo) {
		return string.Format("api/DeviceAndVehicle?vehicleNo=&dindDeviceType=3&deviceNo={0}", deviceNo);
	}

	/// <summary>
	/// isReal selects the base URL. For example, "Login" becomes the base URL plus
	/// "api/Login/?type=1", and "api/Construction?deviceNo=7" is appended to the base URL as it
	/// stands.
	/// </summary>
	private string GetUrl(string id, bool isReal) {
		string serverUrl = m_RealServerURL;
		if (!isReal) {
			serverUrl = m_TestServerURL;
		}
		if( !m_UrlList.ContainsKey( id )) {
			if (id == null) 
				return null;
			return serverUrl + id;
		}
		return serverUrl + m_UrlList [id];
	}

	public void Call(string id, WWWForm form, Dictionary<string,string> headers, byte[] rawData, GameObject target, string fun_name, bool isReal = true)
	{
		string url = GetUrl (id, isReal);
		if (url == null)
			return;
		// An empty object_name means the reply goes only to target; with a null target it is only
		// logged.
		StartCoroutine(ServerCall(url, form, target, string.Empty, fun_name,headers,rawData));
	}

	/// <summary>
	/// 执行脚本调用，带参数调用
	/// </summary>
	/// <param name="id">地址</param>
	/// <param name="form">脚本参数</param>
	/// <param name="target">执行此方法的自身对象</param>
	/// <param name="fun_name">执行方法名</param>
	/// <param name="isReal">是否正式服务器</param>
	public void Call(string id, WWWForm form, GameObject target, string fun_name, bool isReal = true, bool isDown = false, string fun_name_down = null)
	{
		string url = GetUrl (id, isReal);
		if (url == null)
			return;
		// With isDown, a successful reply also sends the downloaded texture to fun_name_down on
		// the same target.
		StartCoroutine(ServerCall(url, form, target, string.Empty, fun_name,null,null,isDown,fun_name_down));
	}

	/// <summary>
	/// 执行脚本调用，不带参数调用
	/// </summary>
	/// <param name="id">地址</param>
	/// <param name="target">执行此方法的自身对象</param>
	/// <param name="fun_name">执行方法名</param>
	/// <param name="isReal">是否正式服务器</param>
	public void Call(string id, GameObject target, string fun_name, bool isReal = true)
	{
		string url = GetUrl (id, isReal);
		if (url == null)
			return;
		StartCoroutine(ServerCall(url, null, target, string.Empty, fun_name));
	}

	/// <summary>
	/// 执行脚本调用，带参数调用
	/// </summary>
	/// <param name="id">地址</param>
	/// <param name="form">脚本参数</param>
	/// <param name="object_name">执行此方法的自身对象名</param>
	/// <param name="fun_name">执行方法名</param>
	/// <param name="isReal">是否正式服务器</param>
	public void Call(string id, WWWForm form, string object_name, string fun_name, bool isReal = true)
	{
		string url = GetUrl (id, isReal);
		if (url == null)
			return;
		StartCoroutine(ServerCall(url, form, null, object_name, fun_name));
	}

	/// <summary>
	/// 执行脚本调用，不带参数调用
	/// </summary>
	/// <param name="id">地址</param>
	/// <param name="object_name">执行此方法的自身对象名</param>
	/// <param name="fun_name">执行方法名</param>
	/// <param name="isReal">是否正式服务器</param>
	public void Call(string id, string object_name, string fun_name, bool isReal = true)
	{
		string url = GetUrl (id, isReal);
		if (url == null)
			return;
		StartCoroutine(ServerCall(url, null, null, object_name, fun_name));
	}

	/// <summary>
	/// 执行脚本调用，带参数调用，但不执行任何方法
	/// </summary>
	/// <param name="id">地址</param>
	/// <param name="form">脚本参数</param>
	/// <param name="isReal">是否正式服务器</param>
	public void Call(string id, WWWForm form, bool isReal = true)
	{
		string url = GetUrl (id, isReal);
		if (url == null)
			return;
		// Fire-and-forget: with no target and no object name, the reply is only logged.
		StartCoroutine(ServerCall(url, form, null, string.Empty, string.Empty));
	}

	/// <summary>
	/// 执行脚本调用，不带参数调用，但不执行任何方法
	/// </summary>
	/// <param name="id">地址</param>
	/// <param name="isReal">是否正式服务器</param>
	public void Call(string id, bool isReal = true)
	{
		string url = GetUrl (id, isReal);
		if (url == null)
			return;
		StartCoroutine(ServerCall(url, null, null, string.Empty, string.Empty));
	}

	/// <summary>
	/// 服务器调用实现
	/// </summary>
	/// <param name="url">地址</param>
	/// <param name="form">脚本参数</param>
	/// <param name="target">执行此方法的自身对象</param>
	/// <param name="object_name">执行此方法的自身对象名</param>
	/// <param name="fun_name">执行方法名</param>
	/// <returns></returns>
	IEnumerator ServerCall(string url, WWWForm form, GameObject target, string object_name, string fun_name,
		Dictionary<string,string> headers=null, byte[] rawData=null, bool isDown = false, string fun_name_down = null) 
	{
		Debug.Log ("server call1:" + url);
		bool IsResult = true;

		WWW www;
		// Constructor choice follows these cases. Headers alone give a request with headers and no
		// body. rawData is posted, with headers if they are given, and a form is then ignored. A
		// form alone is posted as a form. A form with headers posts form.data with only the given
		// headers. Anything else is a plain GET.
		if (headers != null && rawData == null && form==null) {
			www = new WWW(url,(byte[])null,headers);
		} else if (headers == null && rawData != null) {
			www = new WWW(url,rawData);
		} else if (headers != null && rawData != null) {
			www = new WWW(url,rawData,headers);
		} else if (form != null && headers == null && rawData == null){
			www = new WWW(url,form);
		} else if (form != null && headers != null && rawData == null){
			www = new WWW(url,form.data,headers);
		} else {
			www = new WWW(url);
		}
		float LastTime = Time.time;
		// Polls every 0.1 seconds, measured in Time.time. After 60 seconds it stops waiting and
		// marks the call as timed out.
		while (!www.isDone) {
			if (Time.time - LastTime > 60f) {
				IsResult = false;
				break;
			}
			yield return new WaitForSeconds(0.1f);
		}
		string returnData = "";
		// A WWW error is reported before a timeout. Both are replaced by a JSON reply with
		// ErrorCode 99 or 88, so receivers parse every outcome the same way.
		if (!string.IsNullOrEmpty(www.error)) {
			returnData = "{\"ErrorCode\":99,\"ReturnCode\":99,\"Msg\":\"" + www.error + "\"}";
		} else if (!IsResult) {
			returnData = "{\"ErrorCode\":88,\"ReturnCode\":88,\"Msg\":\"网络超时\"}";
		} else {
			// A successful body is URL-unescaped before it is delivered.
			returnData = WWW.UnEscapeURL(www.text);
		}
		Debug.Log ("server call2:" + url + "\n" + returnData);
		// A direct target wins over a name lookup. GameObject.Find only finds active objects, and
		// DontRequireReceiver means a missing method or object is skipped without an error.
		if (target != null)
			target.SendMessage(fun_name, returnData, SendMessageOptions.DontRequireReceiver);
		else if(object_name.Length>0)
		{
			GameObject o = GameObject.Find(object_name);
			if(o!=null)
				o.SendMessage(fun_name, returnData, SendMessageOptions.DontRequireReceiver);
		}
		// The texture is sent only when the first message went to a direct target and the request
		// neither timed out nor failed.
		if (isDown && target != null && IsResult && string.IsNullOrEmpty(www.error)) {
			target.SendMessage (fun_name_down, www.texture, SendMessageOptions.DontRequireReceiver);
		}
		// SendMessage runs its receivers before returning, so both callbacks have finished with
		// the reply before the request is disposed.
		www.Dispose();
	}
}
