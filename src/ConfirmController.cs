/*
 * Shows a pop-up with a title and description, plays the "PopUpShow" sound, enables its buttons
 * and stores optional actions that DoConfirm and DoCancel run at most once. Overloads with a
 * sprite fill texts[2], texts[3] and images[0] instead of texts[0] and texts[1], so the inspector
 * arrays need enough entries for the layout used. Each show clears both callbacks first, so none
 * carries over from an earlier pop-up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
public class ConfirmController : Singleton<ConfirmController>
{
    public Button[] buttons;
    public Text[] texts;
    public Image[] images;
    public ScrollRect[] scrollRects;
    public GameObject[] gameObjects;
    System.Action confirmCallback, cancelCallback;
    /// <summary>
    /// The body matches the single-callback DoShowConfirm; only the name differs.
    /// </summary>
    public void DoShowOkay(string title, string desc, System.Action callback)
    {
        Singleton<GameController>.Instance.PlaySoundEffect("PopUpShow");
        DoSetConfirmInteractable(true);
        ResetCallback();
        confirmCallback = callback;
        texts[0].text = title;
        texts[1].text = desc;
        // The pop-up is activated last, after its texts are filled.
        gameObject.SetActive(true);
    }
    /// <summary>
    /// Leaves both callbacks null, so DoConfirm and DoCancel call nothing.
    /// </summary>
    public void DoShowConfirm(string title, string desc)
    {
        Singleton<GameController>.Instance.PlaySoundEffect("PopUpShow");
        DoSetConfirmInteractable(true);
        ResetCallback();
        texts[0].text = title;
        texts[1].text = desc;
        gameObject.SetActive(true);
    }
    public void DoShowConfirm(string title, string desc, System.Action callback)
    {
        Singleton<GameController>.Instance.PlaySoundEffect("PopUpShow");
        DoSetConfirmInteractable(true);
        ResetCallback();
        confirmCallback = callback;
        texts[0].text = title;
        texts[1].text = desc;
        gameObject.SetActive(true);
    }
    /// <summary>
    /// The only overload that stores a cancel action; every other one leaves cancelCallback null.
    /// </summary>
    public void DoShowConfirm(string title, string desc, System.Action callback, System.Action cancel)
    {
        Singleton<GameController>.Instance.PlaySoundEffect("PopUpShow");
        DoSetConfirmInteractable(true);
        ResetCallback();
        confirmCallback = callback;
        cancelCallback = cancel;
        texts[0].text = title;
        texts[1].text = desc;
        gameObject.SetActive(true);
    }
    public void DoShowConfirm(string title, string desc, Sprite sprite)
    {
        Singleton<GameController>.Instance.PlaySoundEffect("PopUpShow");
        DoSetConfirmInteractable(true);
        ResetCallback();
        texts[2].text = title;
        texts[3].text = desc;
        images[0].sprite = sprite;
        gameObject.SetActive(true);
    }
    public void DoShowConfirm(string title, string desc, Sprite sprite, System.Action callback)
    {
        Singleton<GameController>.Instance.PlaySoundEffect("PopUpShow");
        DoSetConfirmInteractable(true);
        ResetCallback();
        confirmCallback = callback;
        texts[2].text = title;
        texts[3].text = desc;
        images[0].sprite = sprite;
        gameObject.SetActive(true);
    }
    public void DoConfirm()
    {
        // The reset comes before the callback, so a callback that opens a new pop-up keeps that
        // pop-up's callbacks.
        System.Action callback = confirmCallback;
        ResetCallback();
        if (callback != null) callback();
    }
    public void DoCancel()
    {
        // Same copy-then-clear order as DoConfirm; a second cancel finds a null field and calls
        // nothing.
        System.Action callback = cancelCallback;
        ResetCallback();
        if(callback != null) callback();
    }
    public void DoSetConfirmInteractable(bool isInteractable)
    {
        // Toggles at most the first two buttons; each length check keeps a shorter array from
        // being indexed out of range.
        if (buttons.Length < 1) return;
        buttons[0].interactable = isInteractable;
        if (buttons.Length < 2) return;
        buttons[1].interactable = isInteractable;
    }
    public void ResetCallback()
    {
        confirmCallback = null;
        cancelCallback = null;
    }
}
