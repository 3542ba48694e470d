// The player: a console host that does Unity's part for the scripts of src/. It builds each
// scene (engine scenes are not written), runs the frames, and takes typed commands for taps,
// typing and the back key, printing the screen on "show".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    // Handlers whose button is one of the controller's own Button fields.
    private static readonly Dictionary<string, string> s_ButtonFor = new Dictionary<string, string> { { "OnClickUpload", "BtnUpload" } };
    /// <summary>
    /// The field types that Wire gives a child object of the field's name; fields of other types
    /// are skipped, except GameObject.
    /// </summary>
    private static readonly Type[] s_UiTypes = { typeof(Text), typeof(Image), typeof(Toggle), typeof(InputField), typeof(Button), typeof(UIWarpContent) };
    /// <summary>
    /// The tap argument. Tap sets it just before it invokes a button, and the one-int listeners
    /// added by Wire read it at click time. It is reset to 0 on each tap, so a tap with no number
    /// passes 0.
    /// </summary>
    private static int s_TapArg;

    public static void Main()
    {
        Start();
        BlockingCollection<string> lines = new BlockingCollection<string>();
        // Console.ReadLine blocks, so it runs on its own thread and the main loop can run a frame
        // on every pass. At end of input it queues "quit".
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.Add("quit");
        });
        // A background thread does not keep the process alive while it still waits on ReadLine.
        reader.IsBackground = true;
        reader.Start();
        while (!Engine.HasQuit)
        {
            string line;
            // TryTake does not wait, so at most one command is carried out before each frame.
            if (lines.TryTake(out line))
                Console.Write(Execute(line));
            Engine.Run(0);
        }
    }

    /// <summary>Registers every scene and opens LoginScene, as a fresh start of the app.</summary>
    public static void Start()
    {
        Engine.Reset();
        Engine.AddScene("LoginScene", BuildLoginScene);
        AddScreen("ConstructionListScene", typeof(ConstructionCtrl));
        AddScreen("DevVehicleRegisterScene", typeof(DevVehicleRegisterCtrl));
        AddScreen("DevVehicleExtensionScene", typeof(DevVehicleExtensionCtrl));
        AddScreen("CheckDevInfoScene", typeof(CheckDevItemInfoCtrl));
        AddScreen("DeviceListScene", typeof(DeviceListCtrl));
        AddScreen("VehicleListByOrderScene", typeof(VehicleListByOrderCtrl));
        SceneManager.LoadScene("LoginScene");
    }

    private static void AddScreen(string name, Type controller)
    {
        // The holder is named Canvas because Canvas() and the controllers' Start methods look it
        // up by that name.
        Engine.AddScene(name, () => Wire(new GameObject("Canvas"), controller));
    }

    private static void BuildLoginScene()
    {
        // Only this builder makes the manager objects; the scenes added by AddScreen build just a
        // Canvas.
        GameManager gm = new GameObject("GameManager").AddComponent<GameManager>();
        gm.MessagePanelPrefab = Panel("MessagePanel", string.Empty);
        // Utils replaces a panel's text only when it is given a message, so this text shows when
        // ShowLoadingUI is called without one. ExitUI always keeps its own text.
        gm.LoadingUIPrefab = Panel("LoadingUI", "加载中...");
        gm.ExitUIPrefab = Panel("ExitUI", "确定退出?");
        new GameObject("NetManager").AddComponent<NetManager>();
        new GameObject("DataManager").AddComponent<DataManager>();
        gm.CurCanvas = Wire(new GameObject("Canvas"), typeof(LoginCtrl)).gameObject;
    }

    // A blank panel asset: a Text and the buttons that Utils uses.
    private static GameObject Panel(string name, string text)
    {
        GameObject panel = new GameObject(name);
        panel.AddComponent<Text>().text = text;
        // These names are the ones Utils.SetButton and ShowMsgBox look up among the panel's direct
        // children.
        foreach (string button in new[] { "BtnOK", "BtnCancel" })
        {
            GameObject child = new GameObject(button);
            child.transform.parent = panel.transform;
            child.AddComponent<Button>();
        }
        Engine.MakeAsset(panel);
        return panel;
    }

    // Adds the controller with a child for each public UI field, a list row asset for a GameObject
    // field, and a button for each handler.
    private static Component Wire(GameObject holder, Type controller)
    {
        Component ctrl = holder.AddComponent(controller);
        foreach (FieldInfo field in controller.GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.FieldType == typeof(GameObject))
            {
                // A GameObject field becomes a separately wired DeviceItemCtrl row, not parented
                // under the holder. DeviceListCtrl.ShowRows makes copies of it for each list
                // entry.
                GameObject row = Wire(new GameObject(field.Name), typeof(DeviceItemCtrl)).gameObject;
                Engine.MakeAsset(row);
                field.SetValue(ctrl, row);
                continue;
            }
            if (Array.IndexOf(s_UiTypes, field.FieldType) < 0)
                continue;
            GameObject child = new GameObject(field.Name);
            child.transform.parent = holder.transform;
            // Each child is named after its field, so "type UserName ..." or "tap BtnUpload" find
            // it, and Show prints that name.
            field.SetValue(ctrl, child.AddComponent(field.FieldType));
            // Fields ending in Pic start inactive. FindUnder and Show skip them and everything
            // under them.
            if (field.Name.EndsWith("Pic"))
                child.SetActive(false);
        }
        foreach (MethodInfo handler in controller.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            ParameterInfo[] ps = handler.GetParameters();
            // Only public void methods declared on the controller itself, taking nothing or one
            // int, become buttons. For example, OnClickOrder(int) is kept, while property
            // accessors and the non-public reply callbacks are not.
            if (handler.IsSpecialName || handler.ReturnType != typeof(void) || ps.Length > 1 || ps.Length == 1 && ps[0].ParameterType != typeof(int))
                continue;
            string buttonName;
            // Transform.Find with a plain name looks only at direct children, so this reuses the
            // Button field child made by the first loop.
            Transform own = s_ButtonFor.TryGetValue(handler.Name, out buttonName) ? holder.transform.Find(buttonName) : null;
            GameObject child = own != null ? own.gameObject : new GameObject(handler.Name);
            child.transform.parent = holder.transform;
            // A reused field child already has its Button from the first loop, so no second one is
            // added.
            Button button = child.GetComponent<Button>() ?? child.AddComponent<Button>();
            // Saved with the object, so that a copy of an asset taps its own copy of the controller.
            if (ps.Length == 0)
                UnityEventTools.AddPersistentListener(button.onClick, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), ctrl, handler));
            else
                button.onClick.AddListener(() => handler.Invoke(ctrl, new object[] { s_TapArg }));
        }
        return ctrl;
    }

    /// <summary>Carries out one typed command and returns what it prints.</summary>
    public static string Execute(string line)
    {
        // Empty entries are dropped, so several spaces between words act as one.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return string.Empty;
        switch (words[0])
        {
            case "load":
                new LoaderScene(words[1], GameManager.GetInstance()).load();
                // This reports a failure only after all of RunUntil's frames pass without the
                // active scene getting that name.
                return RunUntil(() => SceneManager.GetActiveScene().name == words[1]) ? string.Empty : "could not load " + words[1] + "\n";
            case "tap":
                return Tap(words);
            case "type":
                InputField field = FindUnder(Canvas(), words[1], typeof(InputField)) as InputField;
                if (field == null)
                    return "no field " + words[1] + "\n";
                // This split keeps any spaces inside the text. For example, "type UserName a b"
                // sets the field to "a b", and "type UserName" sets it to empty.
                string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                field.text = parts.Length > 2 ? parts[2].Trim() : string.Empty;
                return string.Empty;
            case "key":
                // Any argument after "key" is ignored; Escape is always pressed, then one frame
                // runs.
                Engine.PressKey(KeyCode.Escape);
                Engine.Run(0);
                return string.Empty;
            case "wait":
                // The invariant culture makes "0.5" parse the same on every system locale.
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return string.Empty;
            case "show":
                return Show();
            case "quit":
                Application.Quit();
                return string.Empty;
            default:
                // Any unknown command prints this usage line.
                return "commands: load SCENE | tap [OBJECT] HANDLER [ARG] | type FIELD TEXT | key escape | wait SECONDS | show | quit\n";
        }
    }

    // Runs frames until the condition holds, then one more so that Start has run.
    private static bool RunUntil(Func<bool> condition)
    {
        // This runs at most 300 frames. For example, if the condition first holds after 3 frames,
        // 4 run in all; if it never holds, the final check returns false.
        for (int i = 0; i < 300 && !condition(); i++)
            Engine.Run(0);
        Engine.Run(0);
        return condition();
    }

    private static string Tap(string[] words)
    {
        int arg;
        int count = words.Length;
        s_TapArg = 0;
        // The last word is a number only when there are more than two words. For example, "tap
        // OnClickOrder 2" sets the argument to 2 and leaves count at 2, so the handler is words[1]
        // and the holder is Canvas. "tap 5" treats 5 as a handler name.
        if (count > 2 && int.TryParse(words[count - 1], out arg))
        {
            s_TapArg = arg;
            count--;
        }
        string handler = words[count - 1];
        // With three words left, such as "tap Row OnClickOrder", the first word names the holder
        // object to search under.
        GameObject holder = count > 2 ? GameObject.Find(words[1]) : Canvas();
        string buttonName;
        // A handler in s_ButtonFor is found by its button's name; for example, OnClickUpload looks
        // for BtnUpload.
        Button button = FindUnder(holder, s_ButtonFor.TryGetValue(handler, out buttonName) ? buttonName : handler, typeof(Button)) as Button;
        if (button == null)
            return "no button " + handler + "\n";
        if (!button.interactable)
            return handler + " is not interactable\n";
        // Invoke runs both the persistent and the added listeners, then one frame runs.
        button.onClick.Invoke();
        Engine.Run(0);
        return string.Empty;
    }

    private static GameObject Canvas()
    {
        return GameObject.Find("Canvas");
    }

    // The newest active object of that name under the holder that has the component.
    public static Component FindUnder(GameObject holder, string name, Type type)
    {
        // The search stops at any inactive object, so nothing under a hidden object is found.
        if (holder == null || !holder.activeSelf)
            return null;
        // Children are tried last to first and deepest first, so a panel added later under Canvas
        // wins over an older object of the same name.
        for (int i = holder.transform.childCount - 1; i >= 0; i--)
        {
            Component found = FindUnder(holder.transform.GetChild(i).gameObject, name, type);
            if (found != null)
                return found;
        }
        // The holder itself is checked last. If its name matches but it lacks the component, this
        // gives null and the parent goes on to its next child.
        return holder.name == name ? holder.GetComponent(type) : null;
    }

    /// <summary>The active scene and every active object under its Canvas, open panels included.</summary>
    public static string Show()
    {
        StringBuilder text = new StringBuilder("scene " + SceneManager.GetActiveScene().name + "\n");
        GameObject canvas = Canvas();
        // With no Canvas, only the scene line is printed.
        if (canvas != null)
            Describe(canvas, 0, text);
        return text.ToString();
    }

    private static void Describe(GameObject go, int depth, StringBuilder text)
    {
        // Two spaces of indent per depth. Newlines in Text are escaped so that each object stays
        // on one output line.
        text.Append(new string(' ', depth * 2)).Append(go.name);
        Text label = go.GetComponent<Text>();
        if (label != null)
            text.Append(" text=\"").Append(label.text.Replace("\n", "\\n")).Append('"');
        InputField input = go.GetComponent<InputField>();
        if (input != null)
            text.Append(" input=\"").Append(input.text).Append('"');
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null)
            text.Append(toggle.isOn ? " on" : " off");
        Image image = go.GetComponent<Image>();
        if (image != null)
        {
            text.Append(" color=").Append(image.color);
            if (image.sprite != null)
                text.Append(" sprite=").Append(image.sprite.rect.width).Append('x').Append(image.sprite.rect.height);
        }
        Button button = go.GetComponent<Button>();
        // Only buttons that are not interactable are marked.
        if (button != null && !button.interactable)
            text.Append(" (not interactable)");
        text.Append('\n');
        foreach (Transform child in go.transform)
        {
            // An inactive child and its whole subtree are left out.
            if (child.gameObject.activeSelf)
                Describe(child.gameObject, depth + 1, text);
        }
    }
}
