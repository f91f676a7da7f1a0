/*
 * Dresses the main-menu character in the active player's equipped sword and helmet. Sprites load
 * once from Resources into a static list shared by all instances. ShowAllThatNeed runs on Start
 * and through the static UpdateMe, picks which climber object to show, then calls
 * SetImagesAndAngles. That method maps equipped item Ids to indices, and indices to names. Each
 * name selects both a sprite and an entry in posAndRotListData, which supplies the local positions
 * and the arm angle. Sword index 2 replaces the body and arm with a separate saw climber object.
 */
using System.Collections.Generic;
using System.Linq;
using static MainMenuPlayerControl;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuPlayerControl : MonoBehaviour
{
    public Image swordImage;
    public Image helmetImage;
    public Image armImage;

    public GameObject activePlayerJustImage;
    public GameObject dynamicClimber;
    public GameObject climberWithSaw;
    public Image climberBody;

    /// <summary>
    /// Static so the folder is loaded once and shared. Awake and both sprite getters call
    /// LoadSpritesIfNeed first, so the order of calls does not matter.
    /// </summary>
    static List<Sprite> sprites;
    static string pathToPlayersLooksLike = "Textures/UI/MainMenu/PlayerLooksLikeControl";

    public static MainMenuPlayerControl Instance;

    /// <summary>
    /// Keyed by the names that GetSwordName and GetHelmetName produce. "N_sword" entries give the
    /// sword position, arm position and arm rotation, while plain "N" entries give only the helmet
    /// position. A name with no entry makes Find return a default struct, so the image goes to the
    /// local origin.
    /// </summary>
    protected List<RotationAndPosition> posAndRotListData = new List<RotationAndPosition>
    {
        new RotationAndPosition("noSword",new Vector3(0,0,0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("noHelmet",new Vector3(0,0,0), new Vector3(25,23,0), new Vector3(0,0,0)),

        new RotationAndPosition("0_sword", new Vector3(-76, 71, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("1_sword" , new Vector3(-83.9f, 68.4f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("2_sword" , new Vector3(0f, 0f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("3_sword" , new Vector3(-100.5f, 80.7f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("4_sword" , new Vector3(-95.2f, 37.5f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("5_sword" , new Vector3(-96, 18.1f), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("6_sword" , new Vector3(-100f, 82.4f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("7_sword" , new Vector3(-106.2f, 23f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("8_sword" , new Vector3(-98.3f, 45.9f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("9_sword" , new Vector3(-88.2f, 32f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("10_sword" , new Vector3(-79f, 34.8f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),

        new RotationAndPosition("0" , new Vector3(-31.5f, 187.3f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("1" , new Vector3(-23.5f, 192.1f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("2" , new Vector3(-25.2f, 197.4f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("3" , new Vector3(-24.5f, 165.5f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("4" , new Vector3(-21.8f, 192.8f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("5" , new Vector3(-24.9f, 173f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
        new RotationAndPosition("6" , new Vector3(-24f, 195.5f, 0), new Vector3(25,23,0), new Vector3(0,0,0)),
    };
    /// <summary>
    /// Body sprite names are looked up in the same loaded folder as the item sprites.
    /// </summary>
    const string climberBodyWithSwordName = "climber_for_all";
    const string climberBodyIdleName = "climber_start";
    private void Awake()
    {
        LoadSpritesIfNeed();
        // Set after the sprites load, so a static UpdateMe reaching this instance finds them
        // ready. The last instance to wake is the one updated.
        Instance = this;
    }
    void LoadSpritesIfNeed()
    {
        if (sprites == null)
        {
            sprites = Resources.LoadAll<Sprite>(pathToPlayersLooksLike).ToList();
        }
    }
    /// <summary>
    /// Entry point for other code after equipment changes; it does nothing while no instance has
    /// woken.
    /// </summary>
    public static void UpdateMe()
    {
        if (Instance != null)
        {
            Instance.ShowAllThatNeed();
        }
    }
   
    // Start is called before the first frame update
    void Start()
    {
        ShowAllThatNeed();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void ShowAllThatNeed()
    {
        // An ActivePlayer of -1 means no player is chosen, and the current visuals are left as
        // they are.
        if (GameConstants.ActivePlayer == -1)
        {
            return;
        }
        // Only player 0 gets the dressed climber; other players show a plain image. Equipment is
        // still laid out for both.
        bool activePlayerIsFirst = GameConstants.ActivePlayer == 0;
        activePlayerJustImage.SetActive(!activePlayerIsFirst);
        dynamicClimber.SetActive(activePlayerIsFirst);
        // Both are hidden here, and SetImagesAndAngles turns the right one back on depending on
        // the sword.
        climberWithSaw.SetActive(false);
        climberBody.gameObject.SetActive(false);
        SetImagesAndAngles();
    }
    void SetImagesAndAngles()
    {
        var swordSprite = GetCurrentSwordImage();
        var helmetSprite = GetCurrentHelmetImage();
        if (swordSprite != null)
        {
            swordImage.sprite = swordSprite;
            // Item sprites differ in size, so each image is resized to its own sprite before being
            // placed.
            swordImage.SetNativeSize();
            swordImage.gameObject.SetActive(true);
        }
        else
        {
            swordImage.gameObject.SetActive(false);
        }
        if (helmetSprite != null)
        {
            helmetImage.sprite = helmetSprite;
            helmetImage.SetNativeSize();
            helmetImage.gameObject.SetActive(true);
        }
        else
        {
            helmetImage.gameObject.SetActive(false);
        }
        // Example: an equipped Machete gives index 1 and name "1_sword", which places the sword at
        // (-83.9, 68.4, 0) and the arm at (25, 23, 0). With no sword, index -1 gives "noHelmet",
        // which still matches a table entry.
        var swordName = GetSwordName(GetSwordIndex());
        var helmetName = GetHelmetName(GetHelmetIndex());

        var posAndRotSword = posAndRotListData.Find(x => x.name == swordName);
        var posAndRotHelmet = posAndRotListData.Find(x => x.name == helmetName);
        swordImage.transform.localPosition = posAndRotSword.position;
        armImage.transform.localEulerAngles = posAndRotSword.rotation;
        armImage.transform.localPosition = posAndRotSword.armPosition;
        helmetImage.transform.localPosition = posAndRotHelmet.position;

        // Only the item at sword index 2 uses the separate saw climber, which replaces both the
        // body and the arm.
        var sawActive = swordName == "2_sword";
        climberBody.gameObject.SetActive(!sawActive);
        armImage.gameObject.SetActive(!sawActive);
        climberWithSaw.SetActive(sawActive);
        // When no sword sprite is found, the idle body is shown and the arm is hidden. Otherwise
        // the armed body is used, and the arm shows unless the saw variant is active.
        if (swordSprite == null)
        {
            climberBody.sprite = sprites.Find(x=>x.name == climberBodyIdleName);
            armImage.gameObject.SetActive(false);
        }
        else
        {
            climberBody.sprite = sprites.Find(x => x.name == climberBodyWithSwordName);
            armImage.gameObject.SetActive(!sawActive);
        }
    }
    Sprite GetCurrentSwordImage()
    {
        LoadSpritesIfNeed();
        var index = GetSwordIndex();
        var name = GetSwordName(index);
        return sprites.Find(x => x.name == name);
    }
   
    Sprite GetCurrentHelmetImage()
    {
        LoadSpritesIfNeed();
        var index = GetHelmetIndex();
        var name = GetHelmetName(index);
        return sprites.Find(x => x.name == name);
    }



    string GetHelmetName(int index)
    {
        if(index == -1)
        {
            return "noSword";
        }
        return index + "";
    }
    string GetSwordName(int index)
    {
        if(index == -1)
        {
            return "noHelmet";
        }
        return index +"_sword" ;
    }
    int GetSwordIndex()
    {
        // A Katana count below 1 shows no sword, whatever is equipped. An Id not in the switch
        // also gives -1.
        if (GameConstants.Katana<1)
        {
            return -1;
        }
        switch (GameConstants.WearbaleItems.PuttedOnItems["leftarm"].Id)
        {
            case "Katana":
                return 0;
            case "Machete":
                return 1;
            case "Lawgiver":
                return 2;
            case "Chainsword":
                return 3;
            case "LuckySword":
                return 4;
            case "Bloodletter":
                return 5;
            case "Plasmacutter":
                return 6;
            case "Kukri":
                return 7;
            case "Yorick":
                return 8;
            case "PXsword":
                return 9;
            case "DemonSword":
                return 10;
        }
        return -1;
    }
    int GetHelmetIndex()
    {
        // Same scheme as the sword: a Helmet count below 1, or an unlisted Id, gives -1.
        if (GameConstants.Helmet < 1)
        {
            return -1;
        }
        switch (GameConstants.WearbaleItems.PuttedOnItems["head"].Id)
        {
            case "HelmetAF":
                return 0;
            case "DefenderWastelands":
                return 1;
            case "Bucket":
                return 2;
            case "Friday":
                return 3;
            case "UrbanKendo":
                return 4;
            case "RedBaron":
                return 5;
            case "NorthernHelmet":
                return 6;
        }
        return -1;
    }

  
}

/// <summary>
/// One layout entry. Because it is a value type, a failed Find yields zeroed vectors and a null
/// name instead of null.
/// </summary>
public struct RotationAndPosition
{
    public string name;
    public Vector3 armPosition;
    public Vector3 position, rotation;
    /// <summary>
    /// The argument order is position, arm position, rotation, which differs from the field order.
    /// </summary>
    public RotationAndPosition(string spriteName, Vector3 pos, Vector3 armPos, Vector3 rot)
    {
        armPosition = armPos;
        position = pos;
        rotation = rot;
        name = spriteName;
    }
}
