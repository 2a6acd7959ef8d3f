/*
 * Shows one quiz question, its answers and a countdown, and grades the player's pick once the
 * reveal time is reached. Bind fills the labels and resets buttons and markers. SelectAnswer
 * records a pick by disabling only the chosen button. UpdateTimer, called with the video's current
 * time, reads that button state to report a result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Trigger.Model;
using Trigger.Service;
using System.Linq;

namespace Trigger.View
{
    
    
    public class QuizView : MonoBehaviour
    {

        public Text TimerLabel;
        public Text QuestionLabel;
        public Text[] AnswerLabels;
        public Button[] AnswerButtons;
        public Transform[] CorrectGroups;
        public Transform[] IncorrectGroups;
        public Image[] QuestionImages;

        private Quiz _quiz;
        
        public void Bind(Quiz quiz)
        {
            _quiz = quiz;

            // Question and answers are keys resolved through the string service; quiz.Answers
            // needs at least as many entries as there are answer labels.
            QuestionLabel.text = Service<StringService>.I.Get(quiz.Question);
            
            for (int i = 0; i < AnswerLabels.Length; i++)
            {
                AnswerLabels[i].text = Service<StringService>.I.Get(quiz.Answers[i]);
            }

            foreach (var button in AnswerButtons)
            {
                button.interactable = true;
            }

            foreach (var group in CorrectGroups)
            {
                group.gameObject.SetActive(false);
            }

            foreach (var group in IncorrectGroups)
            {
                group.gameObject.SetActive(false);
            }

            for (int i = 0; i < QuestionImages.Length; i++)
            {
                // Image is 1-based, so 0 or any value above the image count hides every question
                // image.
                QuestionImages[i].gameObject.SetActive(quiz.Image == (i + 1));
            }
        }

        public void Unbind()
        {
            foreach (var button in AnswerButtons)
            {
                button.interactable = true;
            }
        }

        public int UpdateTimer(float videoTime)
        {
            // Seconds left until Start plus Reveal, rounded up and floored at zero; e.g. Start 10
            // and Reveal 5 at time 12.3 give 3 and show ":03".
            int seconds = Math.Max(0, Mathf.CeilToInt(_quiz.Start + _quiz.Reveal - videoTime));

            TimerLabel.text = string.Format(":{0:00}", seconds);

            if (seconds > 0)
            {
                return (int)Quizzes.WAITING;
            }

            // After SelectAnswer the only disabled button is the chosen one, so a disabled correct
            // button means a right pick.
            if (!AnswerButtons[_quiz.Correct].interactable)
            {
                return (int)Quizzes.CORRECT;
            }
            
            if (AnswerButtons.All(b => b.interactable))
            {
                return (int)Quizzes.NO_ANSWER;
            }

            // Wrong pick: the correct answer's marker is shown, and the chosen button is
            // re-enabled with its incorrect marker shown.
            CorrectGroups[_quiz.Correct].gameObject.SetActive(true);

            for (int i = 0; i < AnswerButtons.Length; i++)
            {
                if (!AnswerButtons[i].interactable)
                {
                    AnswerButtons[i].interactable = true;
                    IncorrectGroups[i].gameObject.SetActive(true);
                }
            }
            
            return (int)Quizzes.WRONG;
        }

        public void SelectAnswer(int index)
        {
            for (int i = 0; i < AnswerButtons.Length; i++)
            {
                // The chosen button is disabled and every other one enabled; this disabled state
                // is what UpdateTimer grades.
                AnswerButtons[i].interactable = (i != index);
            }
        }
        
    }
    
}
