/*
 * Fills one leaderboard row: rank, nickname and floor text, a highlight background for the
 * player's own row, and optional sword and helmet icons that are shown at a third of their
 * sprite's size or hidden when no sprite is given.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardItem : MonoBehaviour
{
    public Text Number;
    public Text Name;
    public Text Floor;
    public Image Background;
    public Image SwordImage;
    public Image HelmetImage;


    public void Initialize(int number, string name, string floor, string score, bool isActive, Sprite swordSprite, Sprite helmetSprite)
    {
        Number.text = number.ToString();
        Name.text = name;
        Floor.text = floor;
        Background.enabled = isActive;

        if (SwordImage != null && swordSprite)
        {
            SwordImage.sprite = swordSprite;
            SwordImage.enabled = true;
            SwordImage.SetNativeSize();
            // SetNativeSize first sizes the image to the sprite's pixel size, so a 96x60 sprite
            // ends up as 32x20.
            SwordImage.rectTransform.sizeDelta /= 3;
        }
        else if (SwordImage != null)
        {
            SwordImage.enabled = false;
        }

        if (HelmetImage != null && helmetSprite)
        {
            HelmetImage.sprite = helmetSprite;
            HelmetImage.enabled = true;
            HelmetImage.SetNativeSize();
            HelmetImage.rectTransform.sizeDelta /= 3;
        }
        else if (HelmetImage != null)
        {
            HelmetImage.enabled = false;
        }
    }
}
