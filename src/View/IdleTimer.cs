/*
 * Shows the time left until start as minutes and seconds, rounding up and stopping at 0:00. With
 * start 90 at video time 28.3 it shows 1:02.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger.View
{
    [RequireComponent(typeof(Text))]
    public class IdleTimer : MonoBehaviour
    {
        public void UpdateTimer(float videoTime, float start)
        {
            int seconds = Math.Max(0, Mathf.CeilToInt(start - videoTime));
            GetComponent<Text>().text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
        }
    }
}
