using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;
using System.Collections.Generic;

/// <summary>
/// The joytick that controls the helicopers throttle, aileron and elevator.
/// </summary>
public abstract class Joystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    #region Variables
    #region Private
    protected const float INCH_TO_CM = 0.39370078f;

    private Image m_Image = null;

    protected float HalfWidth = 0.0f;

    private List<PressedKey> m_PressedKeys = new List<PressedKey>(2);

    /// <summary>
    /// -1 means no pointer owns this stick; only the first pointer down is tracked until it lifts.
    /// </summary>
    private int m_PointerId = -1;
    #endregion // Private
    #region Serialize Fields
    [SerializeField]
    private Image m_FingerIndicator = null;

    #endregion // Serialize Fields
    #endregion // Variables


    #region Default Methods
    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected virtual void Awake()
    {
        // Requires an Image on the same object; its rect width sets the stick radius.
        m_Image = GetComponent<Image>();
        // Radius for clamping the finger, read once here; later changes to the rect size are not
        // seen.
        HalfWidth = (m_Image.rectTransform.rect.width * 0.5f);
        if (m_FingerIndicator != null)
        {
            m_FingerIndicator.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected virtual void Update()
    {
    }

    /// <summary>
    /// Raises the pointer down event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
    {
        // Ignore further pointers while one is already assigned.
        if (m_PointerId >= 0)
        {
            return;
        }

        m_PointerId = eventData.pointerId;

        if (m_FingerIndicator != null)
        {
            m_FingerIndicator.gameObject.SetActive(true);
            Vector2 localPos = GetLocalPos(m_PointerId);
            m_FingerIndicator.rectTransform.localPosition = localPos;
        }
    }

    /// <summary>
    /// Raises the pointer up event.
    /// </summary>
    /// <param name="eventData">Event data.</param>
    void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
    {
        // Ignore pointers other than the assigned one.
        if (eventData.pointerId != m_PointerId)
        {
            return;
        }

        m_PointerId = -1;

        if (m_FingerIndicator != null)
        {
            m_FingerIndicator.gameObject.SetActive(false);
        }
    }
    #endregion //Default Methods

    #region Methods
    /// <summary>
    /// The pressed keys.
    /// </summary>
    /// <returns>The pressed keys.</returns>
    public List<PressedKey> GetPressedKeys()
    {
        // The same list instance is cleared and returned on every call, so callers must read it
        // before calling again.
        m_PressedKeys.Clear();

        // Check the joystick is pressed
        if (m_PointerId < 0)
        {
            return m_PressedKeys;
        }

        Vector2 localPos = GetLocalPos(m_PointerId);
        GetPressedKeysNonAlloc(localPos, m_PressedKeys);

        if (m_FingerIndicator != null)
        {
            m_FingerIndicator.rectTransform.localPosition = localPos;
        }

        return m_PressedKeys;
    }

    private Vector2 GetLocalPos(int pointerID)
    {

        // If no touch has this id, Find yields a default Touch at screen point (0,0).
        Touch touch = Array.Find(Input.touches, obj => obj.fingerId == pointerID);
        Vector2 position = touch.position;
        Vector2 localPos;
        // The null camera suits a Screen Space - Overlay canvas.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform, position, null, out localPos);

        // clamp on circle radius
        if (localPos.magnitude > HalfWidth)
        {
            // E.g. HalfWidth 100 and point (120,160), length 200, becomes (60,80).
            localPos = localPos.normalized * HalfWidth;
        }

        return localPos;
    }

    /// <summary>
    /// Gets the pressed keys in the list.
    /// </summary>
    /// <param name="localPos">Local position.</param>
    /// <param name="PressedKeys">List.</param>
    protected abstract void GetPressedKeysNonAlloc(Vector2 localPos, List<PressedKey> PressedKeys);
    #endregion // Methods
}
