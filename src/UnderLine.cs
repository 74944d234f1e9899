/*
 * Draws an underline beneath a UI Text as a child Image named "Underline", sized and placed from
 * the text generator's character positions. OnValidate finds or creates that child and toggles it
 * in the editor. OnEnable and Update call UpdateUnderline, which repositions the line only when
 * the text differs from the last text it laid out. The child is anchored at the text's pivot, so
 * every position it gets is an offset from that pivot in canvas units.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UnderLine : MonoBehaviour
{
    private const string C_UNDERLINE_GAMEOBJECT_NAME = "Underline";

    /// <summary>
    /// Index of the first underlined character, and the line runs from it to the character at index
    /// text.Length. OnValidate and Update skip negative values.
    /// </summary>
    [Tooltip("Must be a positive integer")]
    public int underlineStart;
    public bool Underline;

    [Header("Optional performance GO")]
    [SerializeField]
    private Canvas parentCanvas;
    [SerializeField]
    private Text textComponent;

    /// <summary>
    /// Written only after a successful layout, so text that could not be measured is retried on
    /// every Update.
    /// </summary>
    private string lastSetText = string.Empty;
    private bool currentUnderlineState = false;
    [SerializeField]
    private float heightDivisionFactor = 10;
    private int underlineEnd = 0;
    private GameObject lineGameObject;
    private Image lineImage;
    private RectTransform lineRectTransform;

    #region Unity Functions

    protected void Awake()
    {
        if (textComponent == null)
            textComponent = GetComponent<Text>();

        if (parentCanvas == null)
            parentCanvas = gameObject.GetComponentInParent<Canvas>();
    }

    protected void OnValidate()
    {
        // Acts only when the Underline toggle has changed: it shows or hides an existing child,
        // and turning the toggle off only deactivates the child.
        if (currentUnderlineState != Underline)
        {
            if (lineGameObject == null)
                lineGameObject = GetUnderlineObject();
            if (lineGameObject != null)
            {
                lineGameObject.gameObject.SetActive(Underline);
                if (!Underline)
                {
                    Debug.LogWarning("Please destroy the Underline Gameobject since we are unable to properly destroy it via editor!");
                }
            }
                
            currentUnderlineState = Underline;
        }

        if (Underline && underlineStart >= 0)
        {
            // Any missing cached reference triggers a lookup by name, and a new child is created
            // only if no child has that name.
            if (lineGameObject == null || lineImage == null || lineRectTransform == null)
            {
                lineGameObject = GetUnderlineObject();
                if (lineGameObject == null)
                    AddUnderlineObject();
            }

            UpdateUnderline();
        }
    }

    private void OnEnable()
    {
        UpdateUnderline();
    }

    private void Update()
    {
        if (textComponent == null)
            return;

        if (!Underline)
            return;

        if (textComponent.text == lastSetText)
            return;

        if (underlineStart >= 0)
        {
            UpdateUnderline();
        }
    }

    #endregion

    public void UpdateUnderline()
    {
        if (textComponent == null)
            return;

        if (lineGameObject == null)
            lineGameObject = GetUnderlineObject();

        if (lineGameObject == null)
            return;

        if (!Underline)
            return;

        if (lastSetText == textComponent.text)
            return;

        if (parentCanvas == null)
            return;

        if (underlineEnd != textComponent.text.Length)
            underlineEnd = textComponent.text.Length;
            

        //Get character's position and the supporting line's height.
        lineImage.color = textComponent.color;

        // The line needs cursor data at the start index and at index text.Length. If the generator
        // has no entry that far, or start is not before end, nothing moves.
        if (textComponent.cachedTextGenerator.characterCount < 0)
            return;
        var charsArray = textComponent.cachedTextGenerator.GetCharactersArray();

        if (underlineEnd <= underlineStart || underlineEnd >= charsArray.Length)
            return;

        var lineArray = textComponent.cachedTextGenerator.GetLinesArray();

        if (lineArray.Length < 1)
            return;

        var lineHeight = lineArray[0].height;

        // Generator positions are multiplied by the canvas scale factor, so multiplying by its
        // inverse gives canvas units. For example, with scale 2, start x 10 and end x 110, the
        // center x is (10+110)/2*0.5 = 30 and the width is 100*0.5 = 50. The y position sits one
        // line height below the start character.
        var scaleFactor = 1 / parentCanvas.scaleFactor;

        //Set udnerline position and scale
        lineRectTransform.anchoredPosition = new Vector2(scaleFactor * (charsArray[underlineStart].cursorPos.x + charsArray[underlineEnd].cursorPos.x) / 2, scaleFactor * (charsArray[underlineStart].cursorPos.y - lineHeight / 1f));
        lineRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, scaleFactor * Mathf.Abs(charsArray[underlineStart].cursorPos.x - charsArray[underlineEnd].cursorPos.x));
        lineRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lineHeight / heightDivisionFactor);


        lastSetText = textComponent.text;
    }

    private GameObject GetUnderlineObject()
    {

        // Searches only direct children for the name. On a match it caches the Image and
        // RectTransform, turns off raycasts so the line does not catch clicks, and pins both
        // anchors to the text's pivot.
        foreach (Transform t in transform)
        {
            if (t.name == C_UNDERLINE_GAMEOBJECT_NAME)
            {
                var rect = gameObject.GetComponent<RectTransform>();

                lineImage = t.GetComponent<Image>();
                lineImage.raycastTarget = false;
                lineRectTransform = t.GetComponent<RectTransform>();
                lineRectTransform.SetParent(transform, false);
                lineRectTransform.anchorMin = rect.pivot;
                lineRectTransform.anchorMax = rect.pivot;
                return t.gameObject;
            }
        }

        return null;
    }

    private void AddUnderlineObject()
    {
        var rect = gameObject.GetComponent<RectTransform>();
        // Adding the Image also brings a RectTransform, which is why GetComponent finds one.
        // SetParent with false keeps the child's local values.
        lineGameObject = new GameObject(C_UNDERLINE_GAMEOBJECT_NAME);
        lineImage = lineGameObject.AddComponent<Image>();
        lineImage.raycastTarget = false;
        lineRectTransform = lineGameObject.GetComponent<RectTransform>();
        lineRectTransform.SetParent(transform, false);
        lineRectTransform.anchorMin = rect.pivot;
        lineRectTransform.anchorMax = rect.pivot;
    }
}
