/*
 * Places a window object at a given local position, then attaches an AppearingWindow component and
 * initialises it. This is reached through an extension method that does nothing until a
 * WindowsThrower has woken.
 */
using UnityEngine;

public class WindowsThrower : MonoBehaviour
{
    public static WindowsThrower Instance;
    public void ThrowWindow(GameObject throwMe, Vector3 from)
    {
        throwMe.transform.localPosition = from;
        AppearingWindow window = throwMe.AddComponent<AppearingWindow>();
        window.Init();
    }


    private void Awake()
    {
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
public static class WindowThrowerExtension
{
    public static void ThrowWindowFrom(this GameObject throwMe, Vector3 from)
    {
        if(WindowsThrower.Instance != null)
        {
            WindowsThrower.Instance.ThrowWindow(throwMe, from);
        }
    }
}
