/*
 * Drives the in-flight HUD: a pause button, speed and altitude readouts, the mission timer and a
 * countdown label. OnInitialze hooks the pause click and subscribes to tutorial and spawn events,
 * and OnDeinitialze removes those same hooks. Update reads the spawned helicopter's rigidbody and
 * transform, so HeliSpawned must have run before the first readout refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUD : View
{
	#region Variables
	#region Serialize Fields
	[SerializeField]
	private Button m_PauseButton = null;

	[SerializeField]
	private MissionTimer m_MissionTimer = null;

	[SerializeField]
	private Text m_Speed = null;

	[SerializeField]
	private Text m_FlightLevel = null;

	[SerializeField]
	private Text m_CountDown = null;

	#endregion // Serialize Fields

	/// <summary>
	/// Set by HeliSpawned and stays null until then.
	/// </summary>
	private Transform m_HeliTransform = null;

	private Rigidbody m_HeliRigidBody = null;

	/// <summary>
	/// Speed property of the player's chosen helicopter, added to the 3.6 multiplier in Update.
	/// </summary>
	private float heliSpeedSettings = 0f;
	/// <summary>
	/// Time since level load before which Update skips refreshing the readouts.
	/// </summary>
	private		float		m_NextUpdateTime	= 0.0f;
	#endregion // Variables

	#region Default Methods
	/// <summary>
	/// Raises the initialze event.
	/// </summary>
	protected override void OnInitialze()
	{
		m_PauseButton.onClick.AddListener(OnPausePressed);

		EventManager.RegisterListener(Events.TutorialStarted, TutorialStarted);
		EventManager.RegisterListener(Events.TutorialFinished, TutorialFinished);
		EventManager.RegisterListener(Events.HeliSpawned, HeliSpawned);
	}

	/// <summary>
	/// Raises the enabled event.
	/// </summary>
	protected override void OnEnabled()
	{

	}

	/// <summary>
	/// Raises the disabled event.
	/// </summary>
	protected override void OnDisabled()
	{

	}

	/// <summary>
	/// Raises the deinitialze event.
	/// </summary>
	protected override void OnDeinitialze()
	{
		m_PauseButton.onClick.RemoveAllListeners();

		EventManager.UnregisterListener(Events.TutorialStarted, TutorialStarted);
		EventManager.UnregisterListener(Events.TutorialFinished, TutorialFinished);
		EventManager.UnregisterListener(Events.HeliSpawned, HeliSpawned);
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	protected override void Update()
	{
		base.Update();		

		if (m_NextUpdateTime > Time.timeSinceLevelLoad) {
			return;
		}

		// Throttles text refreshes to about one every 0.08 seconds, roughly 12.5 per second,
		// instead of every frame.
		m_NextUpdateTime = Time.timeSinceLevelLoad + 0.08f;

		// Velocity magnitude times (3.6 plus the setting); for example 10 units per second with a
		// setting of 0 shows "36.0".
		float speed = m_HeliRigidBody.velocity.magnitude * (3.6f + heliSpeedSettings);
		m_Speed.text = speed.ToString("0.0");

		// Height times 3.28; a y of 100 shows "328.0".
		float level = m_HeliTransform.position.y * 3.28f;
		m_FlightLevel.text = level.ToString("0.0");
	}
	#endregion // Default Methods

	#region Methods
	/// <summary>
	/// Raises the pause pressed event.
	/// </summary>
	private void OnPausePressed()
	{
		// Swaps this view for the pause screen, then broadcasts MissionPause with true.
		Frontend.OpenView(typeof(PauseScreen));
		Frontend.CloseView(typeof(HUD));
		EventManager.Invoke(Events.MissionPause, this, true);
	}

	/// <summary>
	/// Tutorials the started.
	/// </summary>
	/// <param name="instigator">Instigator.</param>
	/// <param name="parameters">Parameters.</param>
	private void TutorialStarted(object instigator, object parameters)
	{
		// The mission timer is hidden while the tutorial runs.
		m_MissionTimer.gameObject.SetActive(false);
	}

	/// <summary>
	/// Tutorials the finished.
	/// </summary>
	/// <param name="instigator">Instigator.</param>
	/// <param name="parameters">Parameters.</param>
	private void TutorialFinished(object instigator, object parameters)
	{
		m_CountDown.text = "Fly through checkpoints";
	}

	private void HeliSpawned(object instigator, object parameters) {
		// The event parameter must be the helicopter GameObject; any other type yields null here.
		GameObject go = parameters as GameObject;
		m_HeliTransform = go.transform;
		m_HeliRigidBody = go.GetComponent<Rigidbody>();

		// Looks up the settings entry at the player's selected helicopter index.
		heliSpeedSettings = Game.HeliSettings[Player.GetHeliIndex()].Properties.Speed;
	}

	#endregion // Methods
}
