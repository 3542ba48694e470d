using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the app afresh through the player's own LoginScene set-up. Every request goes
// through the proxy, which points at a closed loopback port unless a test starts the server.
public abstract class AppTest
{
    protected static readonly WebProxy Proxy = new WebProxy("http://127.0.0.1:1");

    static AppTest()
    {
        HttpClient.DefaultProxy = Proxy;
    }

    protected AppTest()
    {
        Proxy.Address = new Uri("http://127.0.0.1:1");
        Player.Start();
    }

    protected static GameManager Gm
    {
        get { return GameManager.GetInstance(); }
    }

    protected static string Run(params string[] commands)
    {
        return string.Concat(commands.Select(Player.Execute));
    }

    protected static string Scene()
    {
        return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }

    protected static T Ui<T>(string name) where T : Component
    {
        return (T)Player.FindUnder(GameObject.Find("Canvas"), name, typeof(T));
    }

    // Runs frames until the condition holds, for at most the given seconds.
    protected static bool WaitFor(Func<bool> condition, float seconds = 5)
    {
        for (float t = 0; t < seconds && !condition(); t += 0.1f)
            Engine.Run(0.1f);
        return condition();
    }

    // The text of the newest open message or loading panel, or null.
    protected static string Message()
    {
        GameObject canvas = GameObject.Find("Canvas");
        for (int i = canvas.transform.childCount - 1; i >= 0; i--)
        {
            GameObject child = canvas.transform.GetChild(i).gameObject;
            if (child.name == "MessagePanel" || child.name == "LoadingUI")
                return child.GetComponent<Text>().text;
        }
        return null;
    }
}
