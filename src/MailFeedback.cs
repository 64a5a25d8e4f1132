/*
 * Runs the feedback form. The player's message is posted to a web form together with the device
 * model, OS and game version. The first successful send pays a coin reward and is remembered in
 * PlayerPrefs under SEND_MAIL_KEY. Send checks the text and starts Post, Post reports success or
 * the error in the same input field, and ReLoad locks the buttons once the reward has been paid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MailFeedback : MonoBehaviour
{

    public GameObject bonus;
    public Button sendButton;
    public Button coinFree;
    public InputField message;
    private string deviceName;
    private string messageText;
    private string osVersion;
    private string gameVersion;

    string BASE_URL = "https://docs.google.com/forms/d/e/YOUR_FORM_ID/formResponse";
    public static readonly string SEND_MAIL_KEY = "sendmail";
    static readonly string ENTER_MORE = "Please enter more than 20 characters!";
    // The last text this script showed in the field in place of the player's; it is never sent.
    string _notice;

    private void OnEnable()
    {
        // A missing key reads as 0, so the button state is set here only before the first
        // successful send.
        if (PlayerPrefs.GetInt(SEND_MAIL_KEY) == 0)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                sendButton.interactable = false;
            }
            else
            {
                sendButton.interactable = true;
            }
        }
        UnityEngine.Analytics.Analytics.CustomEvent("Open Mail Feedback", null);
    }

    public void ReLoad()
    {
        if (PlayerPrefs.GetInt(SEND_MAIL_KEY) == 0)
        {
            bonus.SetActive(true);
        }
        else
        {
            bonus.SetActive(false);
            sendButton.interactable = false;
            coinFree.interactable = false;
        }
    }

    public void Send()
    {
        string messContent = message.text;
        // Text under 20 characters, or a notice still left in the field, is refused and replaced
        // by the prompt.
        if (messContent.Length < 20 || messContent == _notice)
        {
            message.text = _notice = ENTER_MORE;
        }
        else
        {
            // The button stays disabled while the request is in flight, so a second tap cannot
            // post twice. Post re-enables it only on failure.
            sendButton.interactable = false;
            messageText = message.text;
            deviceName = SystemInfo.deviceModel;
            osVersion = SystemInfo.operatingSystem;
            gameVersion = Application.version;

            StartCoroutine(Post(deviceName, messageText));
        }
    }

    IEnumerator Post(string deviceName, string message)
    {
        WWWForm form = new WWWForm();
        form.AddField("entry.1480679793", deviceName);
        form.AddField("entry.798276066", message);
        form.AddField("entry.162420544", osVersion);
        form.AddField("entry.506032035", gameVersion);
        byte[] rawData = form.data;
        WWW www = new WWW(BASE_URL, rawData);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            CoinTable.instance.AddCoin(CoinTable.SendMailCoin);
            PlayerPrefs.SetInt(SEND_MAIL_KEY, 1);
            ReLoad();
            this.message.text = "Thank you very much! ^^";
            Analytic.instance.FeedbackLog("Send");
        }
        else
        {
            // The error text becomes the notice, so tapping Send again without editing does not
            // post it.
            this.message.text = _notice = www.error;
            sendButton.interactable = true;
        }
        www.Dispose();

    }

}
