// Stand-ins for the device plugins the scripts call: speech (EasyTTSUtil), the web view
// (UniWebView), local notifications (UTNotifications) and WAV loading (WavUtility). What needs a
// device prints one line saying what it would do.
using System;
using System.IO;
using UnityEngine;

public class EasyTTSUtil
{
    public static void Initialize(string language = "", string country = "") => Console.WriteLine("[speech] voice " + language);
    public static void SpeechAdd(string text) => Console.WriteLine("[speech] say " + text);
}

public struct UniWebViewEdgeInsets
{
    public int top, left, bottom, right;
    public UniWebViewEdgeInsets(int top, int left, int bottom, int right) { this.top = top; this.left = left; this.bottom = bottom; this.right = right; }
}

public static class UniWebViewHelper
{
    public static int screenWidth => 1280;
    public static int screenHeight => 720;
}

/// <summary>The web view fetches its url over HTTP; Show prints what it would show.</summary>
public class UniWebView : MonoBehaviour
{
    public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);
    public event LoadCompleteDelegate OnLoadComplete;
    public string url { get; set; }
    public UniWebViewEdgeInsets insets { get; set; }
    WWW page;

    public void Load()
    {
        page = new WWW(url);
        StartCoroutine(Loading());
    }

    System.Collections.IEnumerator Loading()
    {
        yield return page;
        OnLoadComplete?.Invoke(this, page.error == null, page.error);
    }

    public void Show() => Console.WriteLine("[webview] show " + url.Split('?')[0] + ": " + page?.text);
}

namespace UTNotifications
{
    public class Notifications
    {
        public void Initialize() => Console.WriteLine("[notification] initialized");

        public void CreateScheduledNotifications(int triggerInSeconds, string title, string text, string id, JSONObject userData)
            => Console.WriteLine("[notification] in " + triggerInSeconds + " s (" + DateTime.Now.AddSeconds(triggerInSeconds).ToString("yyyy-MM-dd HH:mm") + "): " + title + " - " + text);
    }
}

public static class WavUtility
{
    /// <summary>A clip whose length is read off the WAV file's header.</summary>
    public static AudioClip ToAudioClip(string path)
    {
        byte[] wav = File.ReadAllBytes(path);
        int channels = BitConverter.ToInt16(wav, 22), rate = BitConverter.ToInt32(wav, 24), bits = BitConverter.ToInt16(wav, 34);
        int dataSize = BitConverter.ToInt32(wav, 40);
        return new AudioClip { name = Path.GetFileNameWithoutExtension(path), length = (float)dataSize / (rate * channels * bits / 8) };
    }
}
