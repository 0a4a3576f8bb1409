using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A stat bar: fills by the value's place between min and max and shows the value or a text.
/// </summary>
public class SetLevel : MonoBehaviour
{
    [SerializeField]
    private Image _fillImage;
    [SerializeField]
    private Text _valueText;

    public void Set(float value, float min, float max)
    {
        Set(value, min, max, value.ToString());
    }

    public void Set(float value, float min, float max, string text)
    {
        _fillImage.fillAmount = max > min ? Mathf.Clamp01((value - min) / (max - min)) : 0f;
        if (_valueText != null)
        {
            _valueText.text = text;
        }
    }
}
