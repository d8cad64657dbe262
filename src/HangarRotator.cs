/*
 * Shows the selected helicopter model in the hangar, lets the user spin it horizontally by
 * dragging, and spins it on its own after three seconds without input. Hangar open and close
 * events enable and disable the component and add or remove its listener for helicopter changes. A
 * change slides the current model out toward one side marker, spawns the new prefab at the other
 * marker and slides it to the default position, then chains another change if the player's
 * selection moved on meanwhile. Dragging and auto rotation run only for unlocked helicopters.
 */
using UnityEngine;
using System.Collections;

public class HangarRotator : MonoBehaviour
{
    [SerializeField] private Transform m_CurrentHeli;

    [Header("Rotation setup")]
    [SerializeField] private Transform m_RotationObject = null;
    [SerializeField] private float m_AutoRotationSpeed;
    [SerializeField] private float m_UserRotationSpeedPerCm;

    [Header("Changing setup")]
    [SerializeField] private Transform m_LeftDummy = null;
    [SerializeField] private Transform m_RightDummy = null;
    [SerializeField] private float m_SpeedOfChange;

    /// <summary>
    /// Starts at -1 so that the first hangar open with a valid player index spawns a model.
    /// </summary>
    private int m_CurrentHeliIndex = -1;
    private bool m_IsUnlocked;
    private float m_LastUserInteraction;


    private Vector3 m_DefaultPosition;
    private Quaternion m_DefaultRotation;

    private void Awake()
    {
        EventManager.RegisterListener(Events.HangarOpen, OnHangarOpen);
        EventManager.RegisterListener(Events.HangarClosed, OnHangarClose);

        m_DefaultPosition = m_CurrentHeli.position;
        m_DefaultRotation = m_CurrentHeli.rotation;
        // MinValue plus 3 is still MinValue, so the idle check passes from the first frame and
        // auto rotation starts at once.
        m_LastUserInteraction = float.MinValue;
    }

    private void Update()
    {
        // Locked helicopters get neither drag rotation nor auto rotation.
        if (!m_IsUnlocked)
            return;

        bool userInteractionStarted = Input.GetMouseButtonDown(0);
        bool userInteracting = Input.GetMouseButton(0);

        if (userInteractionStarted)
        {
            m_LastInputPosition = Input.mousePosition;
            m_LastUserInteraction = Time.timeSinceLevelLoad;
        }
        else if (userInteracting)
        {
            Vector2 currentDelta = Input.mousePosition - m_LastInputPosition;
            m_LastInputPosition = Input.mousePosition;

            // Converts the pixel delta to centimetres: pixels divided by dpi gives inches, and
            // times 2.54 gives cm. At 320 dpi a 126 px drag is about 1 cm, which turns the model
            // by m_UserRotationSpeedPerCm degrees; dragging right turns it negatively about Y.
            Vector2 cmOffset = currentDelta * 2.54f / Screen.dpi;

            Vector3 eulers = Vector3.zero;
            eulers.y -= m_UserRotationSpeedPerCm * cmOffset.x;

            var newRotation = Quaternion.Euler(eulers) * m_RotationObject.rotation;
            m_RotationObject.rotation = newRotation;
            m_LastUserInteraction = Time.timeSinceLevelLoad;
        }

        // Auto rotation resumes only once three seconds have passed since the last press or drag.
        if (m_LastUserInteraction + 3f > Time.timeSinceLevelLoad)
            return;


        AutoRotate();
    }

    void AutoRotate()
    {
        var currEulers = m_RotationObject.rotation.eulerAngles;
        currEulers.y += m_AutoRotationSpeed * Time.deltaTime;
        m_RotationObject.rotation = Quaternion.Euler(currEulers);
    }

    private void OnDestroy()
    {
        EventManager.UnregisterListener(Events.HangarOpen, OnHangarOpen);
        EventManager.UnregisterListener(Events.HangarClosed, OnHangarClose);
        EventManager.UnregisterListener(Events.HeliChanged, OnHeliChanged);
    }

    private void OnHangarClose(object instigator, object parameters)
    {
        // Change events are ignored while the hangar is closed. On reopen, OnHangarOpen compares
        // indices and respawns directly, without the slide.
        EventManager.UnregisterListener(Events.HeliChanged, OnHeliChanged);
        enabled = false;
    }

    private void OnHangarOpen(object instigator, object parameters)
    {
        enabled = true;

        EventManager.RegisterListener(Events.HeliChanged, OnHeliChanged);
        var currHeliIndex = Player.GetHeliIndex();

        //Same heli index, dont need refresh
        if (currHeliIndex == m_CurrentHeliIndex)
            return;

        SetNewHeli(currHeliIndex, m_DefaultPosition);
    }

    Coroutine m_ChangeHeliCoroutine;
    Vector3 m_LastInputPosition = default(Vector3);

    private void OnHeliChanged(object instigator, object parameters)
    {
        var heliIndex = System.Convert.ToInt32(parameters);

        // A new change cancels the running slide, and the next coroutine starts from wherever the
        // model currently is.
        if (m_ChangeHeliCoroutine != null)
            StopCoroutine(m_ChangeHeliCoroutine);

        m_ChangeHeliCoroutine = StartCoroutine(ChangeHelies_Coroutine(heliIndex));
    }

    private void SetNewHeli(int index, Vector3 position)
    {

        var newHeli = Game.HeliSettings[index];
        m_CurrentHeliIndex = index;
        m_IsUnlocked = Player.IsHeliUnlocked(index);

        InstantiateHeli(newHeli.HangarPrefab, position);
    }

    private void InstantiateHeli(GameObject prefab, Vector3 position)
    {
        // The old model is destroyed at once and the pivot is reset to identity before spawning,
        // so the new model, parented under it, keeps the default rotation.
        DestroyImmediate(m_CurrentHeli.gameObject);

        m_RotationObject.rotation = Quaternion.identity;
        var newHeli = Instantiate(prefab, position, m_DefaultRotation);
        m_CurrentHeli = newHeli.transform;
        m_CurrentHeli.parent = m_RotationObject;
    }

    IEnumerator ChangeHelies_Coroutine(int newHeliIndex)
    {
        float distanceToEnd = float.MaxValue;

        if (newHeliIndex != m_CurrentHeliIndex)
        {
            // A higher index slides the current model to the left marker and brings the new one in
            // from the right; a lower index mirrors that.
            bool goLeft = newHeliIndex > m_CurrentHeliIndex;

            var hideDummy = goLeft ? m_LeftDummy : m_RightDummy;
            var showDummy = goLeft ? m_RightDummy : m_LeftDummy;

            var hidePos = hideDummy.position;
            var showPos = showDummy.position;

            // MoveTowards moves the model at most m_SpeedOfChange units per second, and the loop
            // stops within 0.1 units of the marker.
            while (distanceToEnd > 0.1f)
            {
                var speed = m_SpeedOfChange * Time.deltaTime;

                var newPos = Vector3.MoveTowards(m_CurrentHeli.position, hidePos, speed);
                m_CurrentHeli.position = newPos;
                distanceToEnd = (hidePos - newPos).magnitude;

                yield return null;
            }

            SetNewHeli(newHeliIndex, showPos);
        }

        // This runs even when the index did not change, so a cancelled slide still brings the
        // model back to the default position.
        distanceToEnd = float.MaxValue;

        while (distanceToEnd > 0.1f)
        {
            var speed = m_SpeedOfChange * Time.deltaTime;

            var newPos = Vector3.MoveTowards(m_CurrentHeli.position, m_DefaultPosition, speed);
            m_CurrentHeli.position = newPos;
            distanceToEnd = (m_DefaultPosition - newPos).magnitude;

            yield return null;
        }

        // If the player's selection changed during the slides, another change toward the latest
        // index is chained.
        var newHeliIndex2 = Player.GetHeliIndex();
        if (newHeliIndex != newHeliIndex2)
            m_ChangeHeliCoroutine = StartCoroutine(ChangeHelies_Coroutine(newHeliIndex2));

        yield return null;
    }


}
