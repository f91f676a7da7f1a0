/*
 * A dialog that opens through its OpenableWindow on every enable and, once closed, destroys itself
 * and has MainMenu either skip or start the tutorial. Escape acts as skip.
 */
using UnityEngine;

public class SkipTutorial : MonoBehaviour
{
    OpenableWindow openable;

    void Awake()
    {
        // Fetched in Awake so it is ready when OnEnable runs.
        openable = GetComponent<OpenableWindow>();
    }

    void OnEnable()
    {
        openable.OpenMe();
    }

    public void SkipTutorialNow()
    {
        openable.CloseMe(()=> {
            // Unity defers Destroy to the end of the frame, so the MainMenu call after it still
            // runs.
            Destroy(gameObject);
            MainMenu.Instance.TutorialSkip();
        });
    }

    public void PlayTutorialNow()
    {
        openable.CloseMe(()=>{
            Destroy(gameObject);
            MainMenu.Instance.TutorialStart();
        }); 
    }


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && this.gameObject.AmIActive())
        {
            SkipTutorialNow();
        }
    }
}
