/*
 * Keeps one multicast delegate per integer event id and calls it synchronously on Invoke, so
 * listeners run in registration order on the caller's thread. An id is added on its first
 * registration and never removed. Unregistering the last listener leaves a null entry, which
 * Invoke skips.
 */
using System.Collections.Generic;

public static class EventManager {

    public delegate void EventListener(object instigator, object parameters);
    
    private static Dictionary<int, EventListener> m_RegistredEvents = new Dictionary<int, EventListener>(128);

    public static void RegisterListener(int eventId, EventListener listener) {
        if( !m_RegistredEvents.ContainsKey(eventId) ) {
            m_RegistredEvents.Add(eventId, null);
        }

        // Registering the same listener twice makes it run twice per Invoke, and each -= removes
        // only one copy.
        m_RegistredEvents[eventId] += listener;
    }

    public static void UnregisterListener(int eventId, EventListener listener) {
        if( !m_RegistredEvents.ContainsKey(eventId) ) {
            return;
        }

        m_RegistredEvents[eventId] -= listener;
    }

    public static void Invoke(int eventId, object instigator, object parameters = null) {
        if( !m_RegistredEvents.ContainsKey(eventId) ) {
            return;
        }

        var eventInstance = m_RegistredEvents[eventId];
        if( eventInstance == null ) {
            return;
        }

        eventInstance(instigator, parameters);
    }
}
