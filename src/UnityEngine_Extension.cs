/*
 * Adds delayed-call helpers to any MonoBehaviour. Each overload wraps its action and arguments in
 * a parameterless closure, then runs that closure from a coroutine after the delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class UnityEngine_Extension {

  public static void Invoke (this MonoBehaviour obj, float delay, Action action) {
    obj.StartCoroutine (Invoke (delay, action));
  }

  public static void Invoke<T> (this MonoBehaviour obj, float delay, Action<T> action, T arg) {
    obj.StartCoroutine (Invoke (delay, () => { action?.Invoke (arg); }));
  }

  public static void Invoke<T, Y> (this MonoBehaviour obj, float delay, Action<T, Y> action, T arg1, Y arg2) {
    obj.StartCoroutine (Invoke (delay, () => { action?.Invoke (arg1, arg2); }));
  }

  /// <summary>
  /// The coroutine runs on obj, so the call is dropped if obj is destroyed or its GameObject is
  /// deactivated first. WaitForSeconds counts scaled time.
  /// </summary>
  static IEnumerator Invoke (float delay, Action action) {
    yield return new WaitForSeconds (delay);
    action?.Invoke ();
  }

}
