/*
 * Steps a label through A to Z, wrapping at both ends, and shows the letter on Start and after
 * each step. From A, down gives Z; from Z, up gives A.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Trigger.View
{
    [RequireComponent(typeof(Text))]
    public class LetterView : MonoBehaviour
    {
        private const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        private int _index;

        protected void Start()
        {
            Show();
        }

        public string GetCurrentLetter()
        {
            return Letters[_index].ToString();
        }

        public void ButtonEvent_Up()
        {
            _index = (_index + 1) % Letters.Length;
            Show();
        }

        public void ButtonEvent_Down()
        {
            // Adding the length before subtracting keeps the left operand non-negative, since % in
            // C# keeps the sign of a negative number.
            _index = (_index + Letters.Length - 1) % Letters.Length;
            Show();
        }

        private void Show()
        {
            GetComponent<Text>().text = GetCurrentLetter();
        }
    }
}
