/*
 * View whose lifecycle hooks are all empty, so it adds nothing to View.
 */
using UnityEngine;
using UnityEngine.UI;

public class SucceedScreen : View {


    protected override void OnInitialze() {

    }

    protected override void OnEnabled() {

    }

    protected override void OnDisabled() {

    }

    protected override void OnDeinitialze() {

    }
}
