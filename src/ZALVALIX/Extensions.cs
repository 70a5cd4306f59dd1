using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZALVALIX
{
    /// <summary>
    /// Runs a routine on its owner, so the owner's StopAllCoroutines stops it.
    /// </summary>
    public static class Corountine
    {
        public static void Invoke(IEnumerator routine, MonoBehaviour owner)
        {
            owner.StartCoroutine(routine);
        }
    }

    /// <summary>
    /// Short forms for the game's loops, numbers, vectors and delayed calls.
    /// </summary>
    public static class Extensions
    {
        public static void forEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items) action(item);
        }

        public static float abs(this float value) => Math.Abs(value);

        public static float clamp(this float value, float min, float max) => Math.Clamp(value, min, max);

        public static int clamp(this int value, int min, int max) => Math.Clamp(value, min, max);

        public static int round(this float value) => (int)MathF.Round(value);

        public static int floor(this float value) => (int)MathF.Floor(value);

        public static Vector3 set(this Vector3 vector, float? x = null, float? y = null, float? z = null) => new Vector3(x ?? vector.x, y ?? vector.y, z ?? vector.z);

        /// <summary>
        /// Calls the action after the given seconds of scaled time, on the behaviour's coroutines.
        /// </summary>
        public static void Schedule(this MonoBehaviour owner, float seconds, Action action)
        {
            Corountine.Invoke(Wait(seconds, action), owner);
        }

        static IEnumerator Wait(float seconds, Action action)
        {
            for (var t = 0f; t < seconds; t += Time.deltaTime)
            {
                yield return new WaitForEndOfFrame();
            }

            action();
        }
    }
}
