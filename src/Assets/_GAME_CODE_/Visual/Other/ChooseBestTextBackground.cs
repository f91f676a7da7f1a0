/*
 * Steps through the backgrounds array, giving the image each sprite in turn at its native size
 * while the text's preferred height is larger than its rect height. Update keeps retrying until
 * every sprite has been tried (noChance). When the text changes and then fits, the image goes back
 * to the first sprite and the search starts over.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс для расширения и выбора лучшего окна для текста
/// </summary>
[ExecuteInEditMode]
public class ChooseBestTextBackground : MonoBehaviour {
    public Text actualText;
    public Image textBackground;
    public Sprite[] backgrounds;

    public string textBeen = string.Empty;

    private float longestCharWidth = 50;
    private float longestCharHeight;

    int currentIndex;
    private bool noChance;

	// Use this for initialization
	void Awake () {
		
	}

    void Start() {
        Init();
        SetBestBackground();
    }

    void Init() {
        textBackground.sprite = backgrounds[currentIndex];
        textBackground.SetNativeSize();
        textBeen = actualText.text;
    }

    void IfChanged() {
        if (actualText.text != textBeen) {
            textBeen = actualText.text;
            // It resets only when the new text fits; overflowing text keeps its current sprite and
            // the search in Update.
            if (!CheckTextWidth()) {
                textBackground.sprite = backgrounds[0];
                textBackground.SetNativeSize();
                SetBestBackground();
                noChance = false;
            }
        }
    }
	// Update is called once per frame
	void Update () {
        if(!noChance)
            SetBestBackground();

	    IfChanged();
	}

    /// <summary>
    /// With 3 sprites and text that always overflows, this sets sprites 0, 1 and 2, then index 3 is
    /// out of range and noChance becomes true.
    /// </summary>
    private void SetBestBackground(int index = 0) {
        if (noChance) {
        }

       if(CheckTextWidth()) {
            if (index >= 0 && index < backgrounds.Length && backgrounds[index] != null) {
                textBackground.sprite = backgrounds[index];
                textBackground.SetNativeSize();
                SetBestBackground(index + 1);
            } else {
                noChance = true;
            }
        }
    }

    protected bool CheckTextWidth() {
        float sizes = LayoutUtility.GetPreferredHeight(actualText.rectTransform);
        float backgroundSizes = actualText.GetComponent<RectTransform>().rect.height;

        // Overflow means the preferred height is greater than the rect height minus
        // longestCharHeight.
        return (sizes > (backgroundSizes - longestCharHeight));
    }
}
