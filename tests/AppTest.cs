using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the app afresh through the player's own LoginScene set-up.
public abstract class AppTest
{
    protected AppTest()
    {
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

    protected static T Ui<T>(string name) where T : Component
    {
        return (T)Player.FindUnder(GameObject.Find("Canvas"), name, typeof(T));
    }

    // The text of the newest open message panel, or null.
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
