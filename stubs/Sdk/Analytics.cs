// Stand-ins for the analytics and social SDKs: Facebook (FB.LogAppEvent), Yandex AppMetrica
// (ReportEvent) and VK (InitVkAndSendMes). They log what they are asked; VK is never signed in here,
// so it never reports a repost by itself.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static readonly List<string> Events = new List<string>();

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Events.Add(logEvent);
        }
    }
}

public class AppMetrica
{
    public static readonly AppMetrica Instance = new AppMetrica();
    public readonly List<string> Events = new List<string>();

    public void ReportEvent(string message)
    {
        Events.Add(message);
    }

    public void ReportEvent(string message, Dictionary<string, object> parameters)
    {
        Events.Add(message);
    }
}

public class VK
{
    public static readonly VK Instance = new VK();
    public readonly List<string> Calls = new List<string>();

    public void InitVkAndSendMes(Action onSuccess)
    {
        Calls.Add("InitVkAndSendMes");
    }
}
