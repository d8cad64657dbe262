/*
 * Gives a Unity UI Button press feedback: pressing grows it to 1.3 times its size over 0.15
 * seconds, releasing shrinks it back, and a click plays a sound through Frontend. Each pointer
 * event stops the running scale coroutine before starting its own, so only one animation drives
 * the scale. Frontend must be set before a click whenever Game.ButtonClicked is not null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;

public class ButtonEffects : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private const float BUTTON_CLICKED_MAX_SCALE = 1.3f;

    private Button m_Button;
    /// <summary>
    /// Kept so the next pointer event can stop the running animation; two coroutines would
    /// otherwise both write localScale.
    /// </summary>
    private Coroutine m_ActiveCoroutine;

    public GuiFrontend Frontend { get; set; }

    private void Awake()
    {
        m_Button = GetComponent<Button>();
    }

    private void OnEnable()
    {
        // Clears any scale left by an interrupted press animation.
        m_Button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        m_Button.onClick.AddListener(OnButtonClicked);
    }

    private void OnDisable()
    {
        m_Button.onClick.RemoveListener(OnButtonClicked);
    }

    private void OnButtonClicked()
    {
        AudioClip clip = Game.ButtonClicked;

        if (clip == null)
        {
            return;
        }

        Frontend.PlayOneShot(clip);
    }

    IEnumerator ButtonUp_Coroutine(Button button)
    {
        float duration = 0.15f;

        float time = 0.0f;

        while (time < duration)
        {
            // Time is added after the yield, so the first frame shows t = 0; unscaled time keeps
            // the animation running when Time.timeScale is 0.
            float t = time / duration;

            // At 0.075 seconds, t is 0.5 and the scale is 1.15.
            float scale = Mathf.Lerp(BUTTON_CLICKED_MAX_SCALE, 1.0f, t);

            button.transform.localScale = new Vector3(scale, scale, 1.0f);

            yield return null;

            time += Time.unscaledDeltaTime;
        }

        button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    IEnumerator ButtonDown_Coroutine(Button button)
    {
        float duration = 0.15f;

        float time = 0.0f;

        while (time < duration)
        {
            float t = time / duration;

            float scale = Mathf.Lerp(1.0f, BUTTON_CLICKED_MAX_SCALE, t);

            button.transform.localScale = new Vector3(scale, scale, 1.0f);

            yield return null;

            time += Time.unscaledDeltaTime;
        }

        // The loop ends before t reaches 1, so this snaps to the exact maximum.
        button.transform.localScale = new Vector3(BUTTON_CLICKED_MAX_SCALE, BUTTON_CLICKED_MAX_SCALE, 1.0f);
    }

    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        if (!m_Button.interactable)
        {
            return;
        }

        if (m_ActiveCoroutine != null)
        {
            StopCoroutine(m_ActiveCoroutine);
        }

        m_ActiveCoroutine = StartCoroutine(ButtonDown_Coroutine(m_Button));
    }

    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        if (!m_Button.interactable)
        {
            return;
        }

        if (m_ActiveCoroutine != null)
        {
            StopCoroutine(m_ActiveCoroutine);
        }

        m_ActiveCoroutine = StartCoroutine(ButtonUp_Coroutine(m_Button));
    }
}
