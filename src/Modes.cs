/*
 * Four small enums whose members count from 0 in the order written.
 */
namespace Trigger
{
    // animator modes
    public enum Loc { EN, JP };

    public enum Ranked { NONE, FAIL };

    public enum Headsup { QUIZ, COLOR, MANTA };

    public enum Quizzes { WAITING, CORRECT, WRONG, NO_ANSWER };
}
