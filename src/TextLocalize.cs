using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class TextLocalize : MonoBehaviour
{
    /// <summary>
    /// Localization key.
    /// </summary>

    public string key;
    
    /// <summary>
    /// OnEnable runs before Start. This flag stops the first enable from localizing; later
    /// re-enables localize again.
    /// </summary>
    private bool mStarted;

    /// <summary>
    /// Sets the text of the attached label when the value isn't empty.
    /// </summary>
    public string value
    {
        set
        {
            // Empty values are ignored, so the label keeps its previous text.
            if (!string.IsNullOrEmpty(value))
            {
                var t = gameObject.GetComponent<Text>();
                t.text = value;
            }
        }
    }

    void OnEnable()
    {
        if (mStarted) OnLocalize();
    }

    /// <summary>
    /// Localize the widget on start.
    /// </summary>
    void Start()
    {
        mStarted = true;
        OnLocalize();
    }

    /// <summary>
    /// Auto-localize the event.
    /// </summary>
    void OnLocalize() { Localize(); }

    /// <summary>
    /// Localize the specified value.
    /// </summary>

    public void Localize()
    {
        // If no localization key has been specified, use the label's text as the key
        if (string.IsNullOrEmpty(key))
        {
            Text t = GetComponent<Text>();
            // The label's text becomes the stored key, so later calls reuse it even after the text
            // changes.
            if (t != null) key = t.text;
        }

        // If we still don't have a key, leave the value as blank
        if (!string.IsNullOrEmpty(key)) value = Localization.Get(key);
    }
}
