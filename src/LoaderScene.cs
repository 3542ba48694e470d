/*
 * Loads a scene asynchronously with activation held back, and runs a coroutine on the given
 * MonoBehaviour that reports progress every 0.05 seconds; without the wait flag the coroutine
 * releases activation itself, otherwise start must be called after load.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class LoaderScene
{
    string levelName;
    UnityAction<float> processEvent;
    bool waitStart;
    bool additiveLoad;
    MonoBehaviour fromObj;
    AsyncOperation status;
    public LoaderScene(string name, MonoBehaviour from, UnityAction<float> ev = null, bool wait = false, bool additive = false)
    {
        // 要加载的场景名称
        levelName = name;
        // 获取当前脚本的Mono载体
        fromObj = from;
        processEvent = ev;
        waitStart = wait;
        additiveLoad = additive;
    }

    public void load()
    {
        // 获取场景
        status = SceneManager.LoadSceneAsync(levelName, additiveLoad ? LoadSceneMode.Additive : LoadSceneMode.Single);

        // While activation is held, Unity stops progress at 0.9 and keeps isDone false, so the
        // coroutine or start decides when the scene activates.
        status.allowSceneActivation = false;
        fromObj.StartCoroutine(LoadingBegin());
    }


    IEnumerator LoadingBegin()
    {

        while(!status.isDone)
        {
            if (null != processEvent)
            {
                processEvent(status.progress);
            }

            // 没有确定按钮等待进入则直接激活
            if (!waitStart)
            {
                status.allowSceneActivation = true;
            }
            yield return new WaitForSeconds(0.05f);
        }

        // The last progress reported inside the loop can be below 1, so completion is signalled
        // explicitly.
        if(null != processEvent)
            processEvent(1.0f);
    }

    public void start()
    {
        status.allowSceneActivation = true;
    }
}
