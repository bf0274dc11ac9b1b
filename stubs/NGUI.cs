// Stand-in for NGUI (the UI toolkit the scenes are drawn with): widgets hold their values,
// tweens reach their end value after delay + duration and then run onFinished.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();
    readonly Callback callback;
    public EventDelegate(Callback callback) { this.callback = callback; }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        var d = new EventDelegate(callback);
        list.Add(d);
        return d;
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (var d in list.ToList()) d.callback();
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick;
    public static UIEventListener Get(GameObject go) => go.GetComponent<UIEventListener>();
}

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIPanel : UIRect
{
    public override float alpha { get; set; } = 1;
    /// <summary>
    /// The body is empty here, while NGUI's UIPanel.SetRect changes the panel's rectangle, so this
    /// call leaves the panel as it was.
    /// </summary>
    public void SetRect(float x, float y, float width, float height) { }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100, height = 100;
    public override float alpha { get => color.a; set => color.a = value; }
}

public class UILabel : UIWidget
{
    public string text = "";
    /// <summary>Shows the value of the slider now changing (UIProgressBar.current), as "0.20".</summary>
    public void SetCurrentProgress() { if (UIProgressBar.current != null) text = UIProgressBar.current.value.ToString("F2", System.Globalization.CultureInfo.InvariantCulture); }
}

public class UIBasicSprite : UIWidget
{
    public float fillAmount { get; set; } = 1;
}

public class UISprite : UIBasicSprite
{
    public string spriteName = "";
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture { get; set; }
    public Material material { get; set; }
    public Shader shader => material?.shader;
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}

public class UIButton : MonoBehaviour
{
    public bool isEnabled = true;
}

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    float _value = 1;

    /// <summary>Setting a new value runs onChange with current set, as NGUI does.</summary>
    public float value
    {
        get => _value;
        set
        {
            float v = Math.Clamp(value, 0f, 1f);
            if (v == _value) return;
            _value = v;
            var before = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = before;
        }
    }
}

public class UISlider : UIProgressBar
{
    public float sliderValue { get => value; set => this.value = value; }
}

public class UIToggle : MonoBehaviour
{
    public static UIToggle current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool _value;

    public bool value
    {
        get => _value;
        set
        {
            if (value == _value) return;
            _value = value;
            var before = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = before;
        }
    }
}

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    string _value = "";

    public string value
    {
        get => _value;
        set
        {
            if (value == _value) return;
            _value = value;
            var before = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = before;
        }
    }
}

public class UIGrid : MonoBehaviour
{
    public List<Transform> GetChildList() => transform.children.Where(t => t.gameObject.activeSelf).ToList();
    /// <summary>
    /// Nothing happens here, while NGUI's UIGrid.Reposition lays the children out by its cell
    /// settings, so children keep the positions they have.
    /// </summary>
    public void Reposition() { }
}

public class UITable : UIGrid { }

public class UIScrollView : MonoBehaviour { }

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;
}

public class UITextList : MonoBehaviour
{
    public readonly List<string> lines = new List<string>();
    /// <summary>
    /// Every line is kept with no limit. NGUI's UITextList keeps at most paragraphHistory
    /// paragraphs and draws them into its label.
    /// </summary>
    public void Add(string text) => lines.Add(text);
}

public abstract class UITweener : MonoBehaviour
{
    public static UITweener current;
    public float delay, duration = 1;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    float elapsed;
    bool forward = true;

    protected abstract void Apply(bool end);

    public void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay + duration) return;
        Apply(forward);
        enabled = false;
        var before = current;
        current = this;
        EventDelegate.Execute(onFinished);
        current = before;
    }

    public void Play(bool forward)
    {
        this.forward = forward;
        elapsed = 0;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        elapsed = 0;
        Apply(!forward);
    }

    protected static T Begin<T>(GameObject go, float duration, float delay = 0) where T : UITweener
    {
        var t = go.GetComponent<T>();
        t.duration = duration;
        t.delay = delay;
        t.Play(true);
        return t;
    }

    protected T Finish<T>() where T : UITweener
    {
        if (duration <= 0 && delay <= 0) { Apply(true); enabled = false; }
        return (T)this;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1, to = 1;
    UIRect Target => (UIRect)gameObject.Components.OfType<UIRect>().FirstOrDefault() ?? gameObject.GetComponent<UIPanel>();
    protected override void Apply(bool end) => Target.alpha = end ? to : from;

    public static TweenAlpha Begin(GameObject go, float duration, float alpha, float delay = 0)
    {
        var t = Begin<TweenAlpha>(go, duration, delay);
        t.from = t.Target.alpha;
        t.to = alpha;
        return t.Finish<TweenAlpha>();
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Apply(bool end) => transform.localPosition = end ? to : from;

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        var t = Begin<TweenPosition>(go, duration);
        t.from = go.transform.localPosition;
        t.to = pos;
        return t.Finish<TweenPosition>();
    }
}

public class TweenScale : UITweener
{
    public Vector3 from, to;
    protected override void Apply(bool end) => transform.localScale = end ? to : from;

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        var t = Begin<TweenScale>(go, duration);
        t.from = go.transform.localScale;
        t.to = scale;
        return t.Finish<TweenScale>();
    }
}

public class TweenRotation : UITweener
{
    public Quaternion from, to;
    protected override void Apply(bool end) => transform.localRotation = end ? to : from;

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        var t = Begin<TweenRotation>(go, duration);
        t.from = go.transform.localRotation;
        t.to = rot;
        return t.Finish<TweenRotation>();
    }
}

public class TweenHeight : UITweener
{
    public int from, to;
    protected override void Apply(bool end) => gameObject.GetComponent<UIWidget>().height = end ? to : from;

    public static TweenHeight Begin(UIWidget widget, float duration, int height)
    {
        var t = Begin<TweenHeight>(widget.gameObject, duration);
        t.from = widget.height;
        t.to = height;
        return t.Finish<TweenHeight>();
    }
}

public class TweenWidth : UITweener
{
    public int from, to;
    protected override void Apply(bool end) => gameObject.GetComponent<UIWidget>().width = end ? to : from;

    public static TweenWidth Begin(UIWidget widget, float duration, int width)
    {
        var t = Begin<TweenWidth>(widget.gameObject, duration);
        t.from = widget.width;
        t.to = width;
        return t.Finish<TweenWidth>();
    }
}

/// <summary>
/// There is no static Begin here, unlike NGUI's TweenColor.Begin(go, duration, color).
/// </summary>
public class TweenColor : UITweener
{
    public Color from, to;
    protected override void Apply(bool end) => gameObject.GetComponent<UIWidget>().color = end ? to : from;
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state) { if (go) go.SetActive(state); }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var t = parent.transform;
        return prefab == null ? new GameObject("GameObject").AddTo(t) : prefab.Clone(t, prefab.name + "(Clone)");
    }

    static GameObject AddTo(this GameObject go, Transform parent) { go.transform.parent = parent; return go; }

    public static void Destroy(UnityEngine.Object obj) => UnityEngine.Object.Destroy(obj);

    public static AudioSource PlaySound(AudioClip clip) => PlaySound(clip, 1, 1);

    /// <summary>
    /// Here it prints a line and returns a new AudioSource, even for a null clip. NGUI plays the
    /// clip through an AudioSource on its listener and returns null when the clip is null or the
    /// volume is near zero.
    /// </summary>
    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        Console.WriteLine("[sound] play " + clip?.name + " volume " + volume);
        return new AudioSource { clip = clip };
    }
}

public static class NGUIMath
{
    /// <summary>
    /// Only t's own UIWidget size counts here, centred on zero. NGUI encloses every widget under t,
    /// relative to t.
    /// </summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform t)
    {
        var w = t.gameObject.GetComponent<UIWidget>();
        return new Bounds(Vector3.zero, new Vector3(w.width, w.height, 0));
    }
}
