/*
 * Shows one modal window with either an OK button or Yes and No buttons, and runs the callback
 * tied to the pressed button. Awake registers the component as the shared Instance and hides the
 * window. Every Show overload ends in the five-argument one, which stores a Request and fills the
 * texts. The button handlers go through Close, which runs Yes for OK or Yes and runs No for No.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 確認ダイアログ。OK、またははい/いいえのボタンで、渡された処理を実行する。
/// 表示中に次のダイアログが来たら、それに置き換わる (「確認中」の表示が結果に変わる)。
/// </summary>
public class Alerter : MonoBehaviour
{
    public enum Buttons
    {
        OK,
        YesNo,
    }

    private class Request
    {
        public string Title;
        public string Message;
        public Buttons Buttons;
        public Action Yes;
        public Action No;
    }

    private static Alerter instance;

    [SerializeField]
    private GameObject window;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private GameObject okButton;
    [SerializeField]
    private GameObject yesButton;
    [SerializeField]
    private GameObject noButton;

    /// <summary>
    /// Null while no dialog is open. Close ignores clicks then, so a second click on a closing
    /// button runs nothing.
    /// </summary>
    private Request current;

    public static Alerter Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
        window.SetActive(false);
    }

    public void Show(string message)
    {
        Show(string.Empty, message, Buttons.OK, null, null);
    }

    public void Show(string message, Action ok)
    {
        Show(string.Empty, message, Buttons.OK, ok, null);
    }

    public void Show(string message, Buttons buttons, Action yes, Action no)
    {
        Show(string.Empty, message, buttons, yes, no);
    }

    public void Show(string title, string message, Action ok)
    {
        Show(title, message, Buttons.OK, ok, null);
    }

    public void Show(string title, string message, Buttons buttons, Action yes, Action no)
    {
        // A new request replaces any open one, and the replaced request's actions are dropped
        // without running.
        current = new Request { Title = title, Message = message, Buttons = buttons, Yes = yes, No = no };
        window.SetActive(true);
        Debugger.Log("Alerter", current.Title, current.Message);
        titleText.text = current.Title;
        messageText.text = current.Message;
        okButton.SetActive(current.Buttons == Buttons.OK);
        yesButton.SetActive(current.Buttons == Buttons.YesNo);
        noButton.SetActive(current.Buttons == Buttons.YesNo);
    }

    private void Close(bool yes)
    {
        if (current == null)
        {
            return;
        }
        Sound.PlaySe(Sound.SE.Button1);
        Action action = yes ? current.Yes : current.No;
        // Current is cleared and the window hidden before the action runs, so an action that calls
        // Show leaves its new dialog open.
        current = null;
        window.SetActive(false);
        if (action != null)
        {
            action();
        }
    }

    public void OnOK()
    {
        Close(true);
    }

    public void OnYes()
    {
        Close(true);
    }

    public void OnNo()
    {
        Close(false);
    }
}
