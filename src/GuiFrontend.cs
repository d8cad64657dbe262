/*
 * Base for a UI canvas that owns a set of child View components, one per concrete type, and keeps
 * an ordered list of open views in which the last one is in front. Awake gathers every view,
 * inactive ones included, hides each one and gives it a back reference. It then calls the
 * subclass's OnInitialze and starts a fade in from the fader image. Unity's enable, start, disable
 * and destroy callbacks are forwarded to abstract hooks that each subclass fills in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public abstract class GuiFrontend : MonoBehaviour
{
    [SerializeField] private Image m_Fader;
    [SerializeField] private float m_FadinTime;
    public Canvas Canvas { get; private set; }

    protected Dictionary<System.Type, View> m_Views;
    private LinkedList<View> m_OpenViews;
    private AudioSource m_AudioSource;


    public View OpenView(System.Type type)
    {
        // The lookup throws if no child view of this exact type exists. The view that was in front
        // loses input and is told it is no longer the front view.
        var view = m_Views[type];
        view.gameObject.SetActive(true);

        var currLastNode = m_OpenViews.Last;
        m_OpenViews.AddLast(view);

        if (currLastNode != null)
        {
            currLastNode.Value.ToogleInput(false);
            currLastNode.Value.OnFrontenedChanged(false);
        }

        return view;
    }

    public void CloseView(System.Type type)
    {
        var view = m_Views[type];
        // Input is switched back on before hiding, so the view has input the next time it opens.
        // After removal, the new last view, if there is one, regains input and is told it is in
        // front again.
        view.ToogleInput(true);
        view.gameObject.SetActive(false);
        m_OpenViews.Remove(view);

        if (m_OpenViews.Count == 0)
            return;
        m_OpenViews.Last.Value.ToogleInput(true);
        m_OpenViews.Last.Value.OnFrontenedChanged(true);
    }

    public void CloseAllViews()
    {
        // Hides every view no matter what the list holds, and calls no input or front hooks.
        foreach (var view in m_Views.Keys)
            m_Views[view].gameObject.SetActive(false);

        m_OpenViews.Clear();
    }

    public void PlayOneShot(AudioClip clip)
    {
        if (clip == null)
            return;

        m_AudioSource.PlayOneShot(clip);
    }

    #region Unity Code

    private void Awake()
    {
        Canvas = GetComponent<Canvas>();
        var views = GetComponentsInChildren<View>(true);
        m_OpenViews = new LinkedList<View>();
        m_Views = new Dictionary<System.Type, View>(views.Length);
        m_AudioSource = GetComponent<AudioSource>();

        foreach (var currView in views)
        {
            currView.gameObject.SetActive(false);
            currView.Frontend = this;
            // Views are keyed by runtime type, so two child views of the same type would make Add
            // throw.
            m_Views.Add(currView.GetType(), currView);
        }

        foreach (var buttonEffects in GetComponentsInChildren<ButtonEffects>(true))
            buttonEffects.Frontend = this;

        OnInitialze();

        StartCoroutine(Fade_In());
    }

    protected abstract void OnInitialze();

    private void Start()
    {
        OnStart();
    }

    protected abstract void OnEnabled();
    private void OnEnable()
    {
        OnEnabled();
    }

    protected abstract void OnDisabled();
    private void OnDisable()
    {
        OnDisabled();
    }

    
    protected abstract void OnStart();

    
    protected abstract void OnDeinitialze();

    private void OnDestroy()
    {
        OnDeinitialze();
    }

    
    private IEnumerator Fade_In()
    {
        m_Fader.gameObject.SetActive(true);

        // Waits two frames with the fader shown before collecting garbage and unloading unused
        // assets, so the cleanup runs while the screen is covered.
        yield return null;
        yield return null;


        System.GC.Collect();
        Resources.UnloadUnusedAssets();

        float elapsedTime = 0;
        while (elapsedTime < m_FadinTime)
        {
            // Alpha falls linearly from 1 to 0 over m_FadinTime seconds; with 0.5 s, at 0.25 s the
            // alpha is 0.5. If m_FadinTime is zero or less, the loop never runs and the fader is
            // simply hidden.
            var alpha = 1 - (elapsedTime / m_FadinTime);
            var color = m_Fader.color;
            color.a = alpha;
            m_Fader.color = color;

            yield return null;
            elapsedTime += Time.deltaTime;
        }

        m_Fader.gameObject.SetActive(false);
    }


    #endregion Unity Code
}
