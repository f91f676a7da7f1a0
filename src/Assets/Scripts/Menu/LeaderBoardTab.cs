/*
 * Drives a custom dropdown: the open button toggles a template canvas and turns an arrow, and
 * choosing an option copies its text to the header, highlights that option and closes the canvas.
 * Each instance joins a shared static list, so opening one dropdown closes the others, and on
 * destroy entries are removed by matching template instance IDs. Arrow turns run as one coroutine
 * per dropdown that restarts whenever a new target angle arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DropDown : MonoBehaviour
{
    public Canvas template;
    public GameObject[] templateArrows;
    public Text[] templateTexts;
    public Button openTemplateButton;
    public Text choosedText;
    public GameObject choosedArrow;
    public Color defaultColor;
    public Color choosedColor;

    protected Button[] templateButtons;
    protected Coroutine rotateArrowRoutine;
    protected float arrowRotateTime = 0.2f;


    void Awake()
    {
        FillTemplateButtons();
        SetDelegates();
        // Needs at least one option; choosing it also closes the template and points the arrow at
        // 0.
        Choose(0);
        dropDowns.Add(this);
    }

    void OnDestroy()
    {
        dropDowns.RemoveAll(x => x.template.GetInstanceID() == template.GetInstanceID());
    }

    void FillTemplateButtons()
    {
        templateButtons = new Button[templateTexts.Length];

        for (int i = 0; i < templateTexts.Length; i++)
        {
            // Each option's button sits two levels above its text, so the hierarchy must keep that
            // shape or the slot holds null.
            templateButtons[i] = templateTexts[i].transform.parent.parent.GetComponent<Button>();
        }
    }

    void SetDelegates()
    {
        openTemplateButton.onClick.AddListener(() =>
        {
            template.enabled = !template.enabled;
            RotateArrow(template.enabled ? 180 : 0);

            if (template.enabled)
                CloseAllDropDownExceptThis();
        });

        for (int i = 0; i < templateButtons.Length; i++)
        {
            templateButtons[i].onClick.RemoveAllListeners();
            // Per-iteration copy; capturing i directly would leave every listener calling
            // Choose(templateTexts.Length) and going out of range.
            int temp = i;
            templateButtons[i].onClick.AddListener(() => Choose(temp));
        }
    }

    public void CloseTemplate()
    {
        template.enabled = false;
        RotateArrow(template.enabled ? 180 : 0);
    }

    public void SetChoosed(int index)
    {
        Choose(index);
    }

    /// <summary>
    /// templateArrows must be at least as long as templateTexts, since both are indexed with the
    /// same values.
    /// </summary>
    protected void Choose(int index)
    {
        choosedText.text = templateTexts[index].text;
        for (int i = 0; i < templateTexts.Length; i++)
        {
            templateTexts[i].color = defaultColor;
            templateArrows[i].SetActive(false);
        }

        templateTexts[index].color = choosedColor;
        templateArrows[index].SetActive(true);

        template.enabled = false;
        RotateArrow(template.enabled ? 180 : 0);
    }

    void CloseAllDropDownExceptThis()
    {
        dropDowns.ForEach(x =>
        {
            if (x.template.GetInstanceID() != template.GetInstanceID())
                x.CloseTemplate();
        });
    }

    /// <summary>
    /// 180 marks the open state and 0 the closed state.
    /// </summary>
    void RotateArrow(float angle)
    {
        RotateTo(choosedArrow.transform, angle, arrowRotateTime);
    }

    void RotateTo(Transform rotateMe, float toAngle, float forTime)
    {
        // Exact float compare, so a repeated request for the current angle starts no coroutine.
        if (rotateMe.localEulerAngles.z == toAngle)
            return;
        // Only one turn runs at a time; a new one starts from whatever angle the stopped one
        // reached.
        if (rotateArrowRoutine != null)
            StopCoroutine(rotateArrowRoutine);

        rotateArrowRoutine = StartCoroutine(RotateToCor(rotateMe, toAngle, forTime));
    }

    System.Collections.IEnumerator RotateToCor(Transform rotateMe, float toAngle, float forTime)
    {
        float startAngle = rotateMe.localEulerAngles.z;
        float startTime = Time.time;
        float deltaTime = Time.time - startTime;
        while (deltaTime < forTime)
        {
            deltaTime = Time.time - startTime;
            // With forTime 0.2 and 0.1 s elapsed, a 0 to 180 turn is at 90; LerpAngle clamps
            // fractions above 1.
            float fractJourney = deltaTime / forTime;
            rotateMe.localEulerAngles = new Vector3(0, 0, Mathf.LerpAngle(startAngle, toAngle, fractJourney));
            yield return null;
        }
        // Snaps exactly to the target, since the last frame may overshoot the time.
        rotateMe.localEulerAngles = new Vector3(0, 0, toAngle);

        rotateMe.Pulsate(0.05f, 1.2f, 0.1f, 0f,1,1);
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Shared by every instance and used to close the other open dropdowns.
    /// </summary>
    static List<DropDown> dropDowns = new List<DropDown>();
}
