// Stand-ins for the analytics and social SDKs: Facebook (FB.LogAppEvent), Yandex AppMetrica
// (ReportEvent) and VK (InitVkAndSendMes). They keep nothing of what they are asked; VK is never
// signed in here, so it never reports a repost by itself.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
        }
    }
}

public class AppMetrica
{
    public static readonly AppMetrica Instance = new AppMetrica();

    public void ReportEvent(string message)
    {
    }

    public void ReportEvent(string message, Dictionary<string, object> parameters)
    {
    }
}

public class VK
{
    public static readonly VK Instance = new VK();

    public void InitVkAndSendMes(Action onSuccess)
    {
    }
}
