using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A popup with one text, made for one showing: closing it destroys it.
/// </summary>
public class ScreenPopUp : MonoBehaviour
{
    [SerializeField]
    private Text _text;

    public void Show(string text)
    {
        _text.text = text;
        GetComponent<Animator>().SetTrigger("FadeIn");
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
