/*
 * Raises PlayerAreaDeathChanged with this component as instigator: true when a collider tagged
 * Player enters this trigger, false when it leaves.
 */
using UnityEngine;

public class PlayerAreaWithoutDeath : MonoBehaviour {

    public void OnTriggerEnter(Collider other) {
        if( other.tag == "Player" ) {
            EventManager.Invoke(Events.PlayerAreaDeathChanged, this, true);
        }
    }

    public void OnTriggerExit(Collider other) {
        if( other.tag == "Player" ) {
            EventManager.Invoke(Events.PlayerAreaDeathChanged, this, false);
        }
    }
}
