/*
 * A string-keyed event bus with a shared static instance. Listeners are stored as plain delegates.
 * Dispatch calls only those whose method has the matching parameter count and, for the typed form,
 * exactly type T. TryMainDispatch posts the dispatch to the main-thread dispatcher and logs any
 * exception it raises.
 */
using System.Collections.Generic;
using MelveRel.Runtime.Util;
using UnityEngine;

namespace MelveRel.Util{
    public class EventDispatcher {
        public readonly static EventDispatcher Event = new EventDispatcher();

        /// <summary>
        /// Adding one listener twice makes it run twice; List.Remove takes out one matching
        /// occurrence per call.
        /// </summary>
        public Dictionary<string, List<System.Delegate>> EventHandlers { get; private set; } = new Dictionary<string, List<System.Delegate>>();
        public void AddListener(string eventId, System.Action listener) {
            if (!EventHandlers.ContainsKey(eventId)) {
                EventHandlers[eventId] = new List<System.Delegate>();
            }
            EventHandlers[eventId].Add(listener);
            Debug.Log(eventId + "AddListener" +EventHandlers[eventId].Count);
        }
        public void AddListener<T>(string eventId, System.Action<T> listener) {
            if (!EventHandlers.ContainsKey(eventId)) {
                EventHandlers[eventId] = new List<System.Delegate>();
            }
            EventHandlers[eventId].Add(listener);
            Debug.Log(eventId + "AddListener" +EventHandlers[eventId].Count);
        }
        public void RemoveListener(string eventId , System.Action listener) {
            if (EventHandlers.ContainsKey(eventId)) {
                EventHandlers[eventId].Remove(listener);
                Debug.Log(eventId +"RemoveListener"+ EventHandlers[eventId].Count);
            }
        }
        public void RemoveListener<T>(string eventId, System.Action<T> listener) {
            if (EventHandlers.ContainsKey(eventId)) {
                EventHandlers[eventId].Remove(listener);
                Debug.Log(eventId +"RemoveListener"+ EventHandlers[eventId].Count);
            }
        }

        public void Dispatch<T>(string eventId, T args) {
            if (EventHandlers.ContainsKey(eventId)) {
                if(EventHandlers[eventId] != null) {
                    // Iterating a copy lets listeners add or remove handlers while being called.
                    foreach (var listener in EventHandlers[eventId].ToArray()) {
                        if(listener.Method.GetParameters().Length == 1 ){
                            // Requires an exact type match, so a listener for a base type of T is
                            // not called.
                            if(listener.Method.GetParameters()[0].ParameterType == typeof(T)) {
                                ((System.Action<T>)listener)(args);
                            }
                        }
                    }
                }
            }
        }

        public void Dispatch(string eventId) {
            if (EventHandlers.ContainsKey(eventId)) {
                if(EventHandlers[eventId] != null) {
                    foreach (var listener in EventHandlers[eventId].ToArray()) {
                        if(listener.Method.GetParameters().Length == 0 ){
                            ((System.Action)listener)();
                        }
                    }
                }
            }
        }

        public void TryMainDispatch<T>(string eventId, T args) {
            SingletonScene<UnityMainThreadDispatcher>.Instance.Enqueue(()=>{
                try{
                    Dispatch(eventId, args);
                }catch(System.Exception e){
                    // Logs only the message, and the queued action ends there.
                    Debug.LogError(e.Message);
                }
            });
        }
        public void TryMainDispatch(string eventId) {
            SingletonScene<UnityMainThreadDispatcher>.Instance.Enqueue(()=>{
                try{
                    Dispatch(eventId);
                }catch(System.Exception e){
                    Debug.LogError(e.Message);
                }
            });
        }

        public void Reset() {
            // Drops every listener by replacing the map; the static Event instance itself stays
            // the same.
            EventHandlers = new Dictionary<string, List<System.Delegate>>();
        }
    }
}
