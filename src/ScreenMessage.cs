/*
 * Each text overload builds the pages, shows the first one and then calls Show(isPause). That goes
 * through CustomShow, which stops time when asked and fires the animator trigger. Every way of
 * closing goes through CustomHide, which restores time only if this screen stopped it and then
 * raises OnClose. Awake expects an Animator on the same object.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message screen (journal, info, warnings, level-up, character stats). The text may be split in
/// pages by a separator; the button turns the page, and on the last page closes the screen.
/// When asked, the game is paused while the screen is open.
/// </summary>
public class ScreenMessage : MonoBehaviour
{
    [SerializeField]
    private Text _titleText;
    [SerializeField]
    private Text _messageText;

    public Button button;

    /// <summary>
    /// It is raised on every hide, whatever the trigger and whether or not the game was paused;
    /// ShopController listens here.
    /// </summary>
    public event Action OnClose = () => { };

    private Animator _animator;
    /// <summary>
    /// The array starts empty, so a click before any text is shown closes the screen instead of
    /// indexing into it.
    /// </summary>
    private string[] _pages = new string[0];
    private int _currentPage;
    private bool _isPause;

    void Awake()
    {
        _animator = GetComponent<Animator>();
        if (button != null)
        {
            button.onClick.AddListener(OnButtonClick);
        }
    }

    public void Show(bool isPause)
    {
        CustomShow(isPause, "FadeIn");
    }

    public void Show(string message, bool isPause)
    {
        // A null title leaves the current title text unchanged.
        Show(message, null, new string[] { }, string.Empty, string.Empty, isPause);
    }

    public void Show(string message, string title, bool isPause)
    {
        Show(message, title, new string[] { }, string.Empty, string.Empty, isPause);
    }

    public void Show(string message, string title, string[] keyWords, string separator, string color, bool isPause)
    {
        if (keyWords.Length > 0)
        {
            // Keywords are regex-escaped and joined as alternatives, so ["a.b", "c"] becomes
            // (a\.b|c), and each match is wrapped in a color tag with the given color.
            string pattern = "(" + string.Join("|", Array.ConvertAll(keyWords, Regex.Escape)) + ")";
            message = Regex.Replace(message, pattern, "<color=" + color + ">$1</color>");
        }
        // An empty separator keeps the whole text as one page; "A##B" split on "##" gives two
        // pages, and a separator at the end adds an empty last page.
        _pages = separator == string.Empty ? new string[] { message } : message.Split(new string[] { separator }, StringSplitOptions.None);
        _currentPage = 0;

        if (_titleText != null && title != null)
        {
            _titleText.text = title;
        }
        ShowPage();
        Show(isPause);
    }

    public void CustomShow(bool isPause, string trigger)
    {
        // It is remembered so that CustomHide restores only time this screen stopped.
        _isPause = isPause;
        if (_isPause)
        {
            SA_Singleton<TimeManager>.Instance.StopTime();
        }
        _animator.SetTrigger(trigger);
    }

    public void CustomHide(string trigger)
    {
        _animator.SetTrigger(trigger);
        if (_isPause)
        {
            _isPause = false;
            SA_Singleton<TimeManager>.Instance.RestoreTime();
        }
        OnClose();
    }

    public void Close()
    {
        CustomHide("FadeOut");
    }

    private void OnButtonClick()
    {
        // For example, with 3 pages, clicks on pages 0 and 1 turn the page and the click on page 2
        // closes the screen.
        if (_currentPage + 1 < _pages.Length)
        {
            _currentPage++;
            ShowPage();
        }
        else
        {
            Close();
        }
    }

    private void ShowPage()
    {
        if (_messageText != null)
        {
            _messageText.text = _pages[_currentPage];
        }
    }
}
