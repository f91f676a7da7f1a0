/*
 * Builds, once per app run, a set of randomized room-interior sprites and stores them in
 * GameConstants.Interior. It toggles and tints child objects under regenerateWindow, renders them
 * through two cameras and copies the pixels into sprites. GenerateInteriorTextures drives the work
 * frame by frame: it reads the item lists from JSON, then for each of 15 slots hides every child,
 * activates a random arrangement through RegenerateInterior and ActivateItem, and captures it.
 * Opened-window slots get a full and a chunk capture, closed-window slots only a full one, and
 * each slot adds to the main menu loading progress. When all slots are done the component destroys
 * its own GameObject.
 */
using JsonClasses;
using System.Collections;
using UnityEngine;

public class LoadInterior : MonoBehaviour 
{
    /// <summary>
    /// Static, so it survives scene reloads; a later LoadInterior in the same run skips generation
    /// and the sprites already in GameConstants.Interior are kept.
    /// </summary>
    private static bool justOnce = false;

    public Camera FullCamera;
    public Camera ChunkCamera;

    public GameObject regenerateWindow;

    /// <summary>
    /// Parsed contents of JsonData/WindowItems; it is null until ReadWindowItemsData runs inside
    /// the coroutine.
    /// </summary>
    private WindowItems wndowItems;
    /// <summary>
    /// Number of sprites generated per array; 15 open and 15 closed slots, each adding 0.2 to the
    /// loading progress, sum to 6.0 in total.
    /// </summary>
    private int size = 15;

	// Use this for initialization
	void Start ()
	{
	    if (!justOnce)
	    {
	        StartCoroutine(GenerateInteriorTextures());
	        justOnce = true;
	    }
	}

    private IEnumerator GenerateInteriorTextures()
    {
        yield return null;

        ReadWindowItemsData();

        yield return null;

        // The arrays are allocated before the loops so each slot index can be filled in place;
        // slots not reached yet stay null while the coroutine is still running.
        GameConstants.Interior.interiorsOpen = new Sprite[size];
        GameConstants.Interior.interiorsOpen_Chunk = new Sprite[size];
        GameConstants.Interior.interiorsClosed = new Sprite[size];

        //generate interiors on opened windows
        for (int i = 0; i < size; i++)
	    {
            // Every child is deactivated before each arrangement so that items from the previous
            // slot do not stay visible in the next capture.
            HideAllChildObjects(regenerateWindow);

            RegenerateInterior(true);

            // One frame passes between activating the new arrangement and rendering it.
            yield return null;

            //generate interiors for full sprite

            int ratX = 100;
            int ratY = 75;
            // The capture size scales the screen by fixed ratios, using integer division after the
            // multiply; on a 1080x1920 screen this gives 1080*100/270 = 400 by 1920*75/480 = 300
            // pixels.
            int width = Screen.width * ratX / 270;
            int height = Screen.height * ratY / 480;

            // The camera renders into a temporary target, ReadPixels copies from
            // RenderTexture.active into the CPU texture, and Apply uploads it. The active target
            // is cleared and the temporary texture released before the sprite is made, while the
            // Texture2D stays referenced by the new sprite.
            RenderTexture rt_full = RenderTexture.GetTemporary(width, height, 24);
            FullCamera.targetTexture = rt_full;
            Texture2D texture_full = new Texture2D(rt_full.width, rt_full.height, TextureFormat.RGB24, false);
            FullCamera.Render();
            RenderTexture.active = rt_full;
            texture_full.ReadPixels(new Rect(0, 0, rt_full.width, rt_full.height), 0, 0);
            texture_full.Apply();
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(rt_full);
            GameConstants.Interior.interiorsOpen[i] = Sprite.Create(texture_full, new Rect(0, 0, texture_full.width, texture_full.height), new Vector2(0.5f, 0.5f));

            yield return null;
            //generate interiors for chunk sprite

            ratX = 79;
            ratY = 27;
            // The chunk capture covers a narrower, shorter region: on a 1080x1920 screen it is
            // 1080*79/270 = 316 by 1920*27/480 = 108 pixels.
            width = Screen.width * ratX / 270;
            height = Screen.height * ratY / 480;

            RenderTexture rt_chunk = RenderTexture.GetTemporary(width, height, 24);
            ChunkCamera.targetTexture = rt_chunk;
            Texture2D texture_chunk = new Texture2D(rt_chunk.width, rt_chunk.height, TextureFormat.RGB24, false);
            ChunkCamera.Render();
            RenderTexture.active = rt_chunk;
            texture_chunk.ReadPixels(new Rect(0, 0, rt_chunk.width, rt_chunk.height), 0, 0);
            texture_chunk.Apply();
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(rt_chunk);
            GameConstants.Interior.interiorsOpen_Chunk[i] = Sprite.Create(texture_chunk, new Rect(0, 0, texture_chunk.width, texture_chunk.height), new Vector2(0.5f, 0.5f));

            GameLoad.mainMenuLoadingProgress += 0.2f;
        }

        //generate interiors on closed openings
        for (int i = 0; i < size; i++)
	    {
            // Here the frame yield comes before the rearrangement, so each closed-window
            // arrangement is rendered in the same frame it is activated.
            yield return null;

            HideAllChildObjects(regenerateWindow);

            RegenerateInterior(false);

            //generate interiors for full sprite

            int ratX = 100;
            int ratY = 75;
            int width = Screen.width * ratX / 270;
            int height = Screen.height * ratY / 480;


            RenderTexture rt_full = RenderTexture.GetTemporary(width, height, 24);
            FullCamera.targetTexture = rt_full;
            Texture2D texture_full = new Texture2D(rt_full.width, rt_full.height, TextureFormat.RGB24, false);
            FullCamera.Render();
            RenderTexture.active = rt_full;
            texture_full.ReadPixels(new Rect(0, 0, rt_full.width, rt_full.height), 0, 0);
            texture_full.Apply();
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(rt_full);
            GameConstants.Interior.interiorsClosed[i] = Sprite.Create(texture_full, new Rect(0, 0, texture_full.width, texture_full.height), new Vector2(0.5f, 0.5f));

            GameLoad.mainMenuLoadingProgress += 0.2f;
        }

        // Removes the generator once all 30 slots are filled; the static justOnce flag keeps any
        // later instance from generating again.
        Destroy(gameObject);
    }

    /// <summary>
    /// Recursively deactivates every descendant of obj, children before their parent, and at each
    /// level destroys all children of a direct child named Enemy; Unity defers Destroy, so
    /// childCount does not shrink during the index loop.
    /// </summary>
    void HideAllChildObjects(GameObject obj)
    {
        foreach (Transform child in obj.transform)
        {
            HideAllChildObjects(child.gameObject);
            child.gameObject.SetActive(false);
        }
        Transform enem = obj.transform.Find("Enemy");
        if (enem != null)
        {
            for (int i = 0; i < enem.childCount; i++)
            {
                Destroy(enem.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// true = open, false = close
    /// </summary>
    /// <param name="isWindowOpened"></param>
    void RegenerateInterior(bool isWindowOpened)
    {
        // Picks one random curtain from the opened or closed list and activates every room item
        // untinted. It then activates one random lamp and one random interior set whose Left,
        // Center and Right parts share a single index; items passed with SetColor may get a random
        // tint.
        if (isWindowOpened)
            ActivateItem(regenerateWindow, wndowItems.openedWindow.curtainList[Utils.RandomRange(0, wndowItems.openedWindow.curtainList.Length)].Path, true);
        else
            ActivateItem(regenerateWindow, wndowItems.closedWindow.curtainList[Utils.RandomRange(0, wndowItems.closedWindow.curtainList.Length)].Path, true);

        foreach (JsonClasses.Item item in wndowItems.roomList)
        {
            ActivateItem(regenerateWindow, item.Path, false);
        }

        ActivateItem(regenerateWindow, wndowItems.lampList[Utils.RandomRange(0, wndowItems.lampList.Length)].Path, true);

        int index = Utils.RandomRange(0, wndowItems.interiorList.Length);

        ActivateItem(regenerateWindow, wndowItems.interiorList[index].Left, true);
        ActivateItem(regenerateWindow, wndowItems.interiorList[index].Center, true);
        ActivateItem(regenerateWindow, wndowItems.interiorList[index].Right, true);
    }

    /// <summary>
    /// Path is resolved with Transform.Find relative to Parent, so it can name a nested child; an
    /// empty path, or one that finds nothing, changes nothing.
    /// </summary>
    private void ActivateItem(GameObject Parent, string Path, bool SetColor = false)
    {
        if (string.IsNullOrEmpty(Path)) { return; }
        Transform bckgrItem = Parent.transform.Find(Path);
        if (bckgrItem != null)
        {
            // On a coin flip, a tintable item gets a random hue with saturation between about 0.12
            // and 0.24 and value between about 0.31 and 0.63; otherwise it keeps whatever color it
            // already had.
            if (SetColor && Utils.RandomBool())
            {
                SpriteRenderer wndRender = bckgrItem.gameObject.GetComponent<SpriteRenderer>();
                if (wndRender != null)
                    wndRender.color = Color.HSVToRGB(Utils.RandomRange(0f, 1f), Utils.RandomRange(0.11764706f, 0.23529412f), Utils.RandomRange(0.3137255f, 0.627451f));
            }

            // The item, its parent and its grandparent are reactivated because HideAllChildObjects
            // switched the whole hierarchy off; only the item's direct children are switched back
            // on, not deeper descendants.
            bckgrItem.gameObject.SetActive(true);
            bckgrItem.parent.gameObject.SetActive(true);
            bckgrItem.parent.parent.gameObject.SetActive(true);
            for (int i = 0; i < bckgrItem.childCount; i++)
                bckgrItem.GetChild(i).gameObject.SetActive(true);

            // The root's own sprite is reset to white on every successful activation.
            SpriteRenderer ParentRender = Parent.gameObject.GetComponent<SpriteRenderer>();
            if (ParentRender != null)
                ParentRender.color = Color.white;

        }
    }

    void ReadWindowItemsData()
    {
        TextAsset json = Resources.Load<TextAsset>("JsonData/WindowItems");
        // JsonUtility fills a WindowItems object from the text asset; a null result is only
        // logged, not thrown.
        wndowItems = JsonUtility.FromJson<WindowItems>(json.text);
        if (wndowItems == null) { Utils.LOG_ERROR("WindowItems data is empty"); }
    }
}
