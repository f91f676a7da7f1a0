/*
 * Shows one gift content entry. The text overload shows the given text with the active sprite,
 * while the overload with no arguments shows "0" with the inactive sprite; both store the
 * element's own GameObject in me.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftContaintsElement : MonoBehaviour 
{
    public Sprite activeImage;
    public Sprite deactiveImage;
    public Text text;
    public Image image;
    public GameObject me;
    public void Init(string texl)
    {
        text.text = texl;
        me = gameObject;
        image.sprite = activeImage;
    }

    public void Init()
    {
        image.sprite = deactiveImage;
        me = gameObject;
        text.text = "0";
    }
	void Start () 
    {
	    
	}
	
	void Update () 
    {
	
	}
}
