using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Класс для создания эффекта "нечитаемый текст".
/// </summary>
public class UnreadableText : MonoBehaviour
{
    private Text _text;
    private void Start()
    {
        _text = this.GetComponent<Text>();
        _text.Shuffle();
    }
}
