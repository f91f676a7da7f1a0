using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс для создания эффекта "нечитаемый текст".
/// </summary>
public class UnreadableTextController : MonoBehaviour
{
    public static UnreadableTextController Instance;
    /// <summary>
    /// Лист заданных текстов на экране, над которыми 
    /// будет осуществляться алгоритм перемешивания.
    /// </summary>
    public List<Text> textsToShuffle;
    /// <summary>
    /// Массив разрешённых букв для кириллицы.
    /// </summary>
    protected char[] allowedRus;
    /// <summary>
    /// Массив разрешённых букв для латиницы.
    /// </summary>
    protected char[] allowedEn;
    /// <summary>
    /// Поле, в котором расчитывается времени задержки 
    /// начала запуска короутины на случайное число секунд.
    /// </summary>
    protected float myDelay;
    /// <summary>
    /// Количество букв для одновременной замены.
    /// </summary>
    protected int countToChangeOnOneTime = 3;
    /// <summary>
    /// Ссылка на запущенную короутину перемешивания.
    /// </summary>
    protected Coroutine _routine;
    /// <summary>
    /// Значение после которого контроллер
    /// будет ждать, пока все тексты обновятся.
    /// </summary>
    protected int waitAfterEvery = 2;
    private int index;
    private void Awake()
    {
        FillAllowed();
        Instance = this;
    }

    private void Start()
    {
    }
    private void Update()
    {
    }
    public void StartScroll()
    {
        _routine = StartCoroutine(Shuffle());
    }
    public void StopScroll()
    {
        StopCoroutine(_routine);
    }
    private void FillAllowed()
    {
        allowedRus = "йцукенгшщзхъфывапролджэячсмитьбю".ToCharArray();
        allowedEn = "qwertyuiopasdfghjklzxcvbnm".ToCharArray();
    }
    /// <summary>
    /// Walks the array in order with one index shared by all texts and both alphabets. The first
    /// call returns element 1, and element 0 comes only after wrapping past the last element.
    /// </summary>
    private char AllowedRandom(char[] allowed)
    {
        if (index >= allowed.Length - 1)
        {
            index = 0;
        }
        else
        {
            index++;
        }
        return allowed[index];
    }

    /// <summary>
    /// Метод, который перемешивает буквы в списке заданных текстов.
    /// </summary>
    IEnumerator Shuffle()
    {
        var myRandom = new System.Random();
        // The alphabet is chosen once per coroutine run, so a language change takes effect only
        // after StartScroll is called again.
        char[] allowedLanguageArray = GameConstants.Settings.Language == "English" ? allowedEn : allowedRus;
        while (true)
        {
            for (int i = 0; i < textsToShuffle.Count; i++)
            {
                string currentText = textsToShuffle[i].text;
                char[] changedCharArray = currentText.ToCharArray();

                List<int> indexesToChange = new List<int>();

                // Positions may repeat, so at most countToChangeOnOneTime letters change. The
                // length check keeps an empty text from being indexed.
                for (int j = 0; j < countToChangeOnOneTime && currentText.Length > 0; j++)
                {
                    indexesToChange.Add(myRandom.Next(0, currentText.Length));
                }
                for (int j = 0; j < indexesToChange.Count; j++)
                {
                    // Only letters are replaced, so spaces, digits and punctuation keep their
                    // places.
                    if (char.IsLetter(changedCharArray[indexesToChange[j]]))
                    {
                        changedCharArray[indexesToChange[j]] = AllowedRandom(allowedLanguageArray);
                        currentText = new string(changedCharArray);
                        textsToShuffle[i].text = currentText;
                    }
                }

                // Yields a frame after texts 0, 2, 4 and so on, which limits the work to about two
                // texts per frame while waitAfterEvery is 2.
                if (i % waitAfterEvery == 0)
                {
                    yield return null;
                }
            }
            yield return new WaitForSeconds(myDelay);
        }
    }
}
/// <summary>
/// Расширение класса Text, для запуска алгоритма перемешивания.
/// </summary>
public static class ShuffleTextExt
{
    /// <summary>
    /// Метод, который добавляет конкретный Text в лист перемешивания.
    /// </summary>
    public static void Shuffle(this Text shuffleMe)
    {
        // Requires the controller's Awake to have run first. Otherwise the text is only logged and
        // never added.
        if (UnreadableTextController.Instance != null)
        {
            // Compared by instance ID, so adding the same Text twice keeps a single entry.
            if (!UnreadableTextController.Instance.textsToShuffle.Exists(x => x.GetInstanceID() == shuffleMe.GetInstanceID()))
            {
                UnreadableTextController.Instance.textsToShuffle.Add(shuffleMe);
            }
        }
        else
        {
            Debug.Log("Unreadable text Instance is NULL!");
        }
    }
}
