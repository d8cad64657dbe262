/*
 * A popup with no members of its own, inheriting everything from PopupView.
 */
using UnityEngine;

public class IAPFailedPopup : PopupView
{
}
