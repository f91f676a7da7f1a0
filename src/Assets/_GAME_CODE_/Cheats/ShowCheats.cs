/*
 * Hidden debug unlock: OnVersionClicked counts calls, and on every tenth it resets the static
 * counter, shows the debug button only when GameConstants.DebugMode is set, and activates each
 * non-null object in OpenHided.
 */
using UnityEngine;

public class ShowCheats : MonoBehaviour
{
    static private int OpenDebugCountNeeded = 10;
    public GameObject OpenDebugButton;
    public GameObject[] OpenHided;
    static private int OpenDebugCount = 0;


    // Use this for initialization
    void Start()
    {
        OpenDebugCount = 0;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void OnVersionClicked()
    {
        OpenDebugCount++;
        if (OpenDebugCount >= OpenDebugCountNeeded)
        {
            OpenDebugCount = 0;
            OpenDebugButton.SetActive(GameConstants.DebugMode);
            for(int i=0; i<OpenHided.Length; i++)
                if(OpenHided[i] != null)
                    OpenHided[i].SetActive(true);
        }
    }
}
