/*
 * Shows one helicopter stat as an image fill and a number scaled by ten.
 */
using UnityEngine;
using UnityEngine.UI;

public sealed class HeliInfo : MonoBehaviour
{
	#region Variables
	#region Serialize Fields
	[SerializeField]
	private Image m_Value = null;

	[SerializeField]
	private Text m_TextValue = null;
	#endregion // Serialize Fields
	#endregion // Variables

	#region Methods
	/// <summary>
	/// Sets the value.
	/// </summary>
	/// <param name='value'>
	/// Value.
	/// </param>
	public void SetValue(float value)
	{
		m_Value.fillAmount = value;
		// A value of 0.75 fills three quarters and reads "7.5".
		m_TextValue.text = (value * 10.0f).ToString("0.0");
	}
	#endregion // Methods
}
