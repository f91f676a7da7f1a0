// Stand-ins for the analytics and social SDKs: Facebook (FB.LogAppEvent), Yandex AppMetrica
// (ReportEvent) and VK (InitVkAndSendMes). They log what they are asked (UnityEngine.Debug); VK is never
// signed in here, so it never reports a repost by itself.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            UnityEngine.Debug.Log("FB event " + logEvent);
        }
    }
}

public class AppMetrica
{
    public static readonly AppMetrica Instance = new AppMetrica();

    public void ReportEvent(string message)
    {
        UnityEngine.Debug.Log("AppMetrica event " + message);
    }

    public void ReportEvent(string message, Dictionary<string, object> parameters)
    {
        ReportEvent(message);
    }
}

public class VK
{
    public static readonly VK Instance = new VK();

    public void InitVkAndSendMes(Action onSuccess)
    {
        UnityEngine.Debug.Log("VK repost asked: not signed in");
    }
}
