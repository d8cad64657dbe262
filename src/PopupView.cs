/*
 * Base class for popups that scale in from zero when enabled and scale out when closed. Each
 * animation runs for 0.15 seconds of unscaled time, so it also plays while the game is paused. An
 * optional close button calls Close, and when the hide animation ends Frontend closes the view by
 * its type.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public abstract class PopupView : View {

    [SerializeField]
    private Button m_CloseButton;

    private RectTransform m_RectTransform;

    protected virtual void OnClose() {

    }

    protected override void OnInitialze() {
        m_RectTransform = transform as RectTransform;

        if( m_CloseButton != null ) {
            m_CloseButton.onClick.AddListener(() => {
                Close();
            });
        }
    }

    protected override void OnEnabled() {
        // The show animation starts only when the view is not already active.
        if( !IsActive ) {
            StartCoroutine(Show_Coroutine());
        }
    }

    protected override void OnDisabled() {
    }

    protected override void OnDeinitialze() {
        if( m_CloseButton != null ) {
            m_CloseButton.onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// OnClose runs at once, before the hide animation, so subclass effects happen on the tap
    /// itself. Input stays off while the view hides, so it closes only once; CloseView turns it
    /// back on.
    /// </summary>
    protected void Close() {
        ToogleInput(false);
        OnClose();

        StartCoroutine(Hide_Coroutine());
    }

    private IEnumerator Show_Coroutine() {
        float duration = 0.15f;
        float time = 0.0f;
        m_RectTransform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
        while( time < duration ) {
            float t = time / duration;
            float scale = Mathf.Lerp(0.0f, 1.0f, t);
            m_RectTransform.localScale = new Vector3(scale, scale, 1.0f);

            yield return null;
            // Time advances after the yield, so the first frame draws at scale 0; the assignment
            // after the loop snaps to full size because the loop can stop just short of it.
            time += Time.unscaledDeltaTime;
        }
        m_RectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    private IEnumerator Hide_Coroutine() {
        float duration = 0.15f;
        float time = 0.0f;
        m_RectTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        while( time < duration ) {
            float t = time / duration;
            float scale = Mathf.Lerp(1.0f, 0.0f, t);
            m_RectTransform.localScale = new Vector3(scale, scale, 1.0f);

            yield return null;
            time += Time.unscaledDeltaTime;
        }
        m_RectTransform.localScale = new Vector3(0.0f, 0.0f, 1.0f);

        // Closing goes through Frontend by runtime type, so each subclass closes its own view.
        Frontend.CloseView(GetType());
    }
}
