/*
 * Fills its Text with the string service's entry for Key on Start; calling Localize again reads
 * that entry anew.
 */
using UnityEngine;
using UnityEngine.UI;
using Trigger.Service;

namespace Trigger.View
{
    [RequireComponent(typeof(Text))]
    public class TextLocalize : MonoBehaviour
    {
        public string Key;

        protected void Start()
        {
            Localize();
        }

        public void Localize()
        {
            GetComponent<Text>().text = Service<StringService>.I.Get(Key);
        }
    }
}
