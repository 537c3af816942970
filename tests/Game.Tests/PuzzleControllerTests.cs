/*
 * Checks PuzzleController on two points. For each difficulty, NewQuestion should give a square
 * grid with the expected size and number of "+" and "-" signs, plus an answer path of distinct,
 * neighbouring cells whose tokens evaluate to questionNum. getResult should join adjacent digits
 * into one number and give -1 when an expression starts or ends with a sign, has no sign, or has
 * two signs in a row.
 */
using System;
using System.Linq;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PuzzleControllerTests
{
    [Theory]
    [InlineData("Easy", 3, 3, 3)]
    [InlineData("Normal", 4, 5, 3)]
    [InlineData("Hard", 4, 4, 4)]
    [InlineData("Very Hard", 4, 4, 5)]
    public void NewQuestionGivesAGridAndAPathThatReachesTheTarget(string difficulty, int size, int signs, int length)
    {
        PuzzleController puzzle = new PuzzleController(difficulty);
        puzzle.NewQuestion();

        Assert.Equal(size, puzzle.question.GetLength(0));
        Assert.Equal(size, puzzle.question.GetLength(1));
        Assert.Equal(signs, puzzle.question.Cast<string>().Count(t => t == "+" || t == "-"));
        Assert.Equal(length, puzzle.answer.Length);
        Assert.Equal(length, puzzle.answer.Select(p => p.index).Distinct().Count());
        for (int i = 1; i < length; i++)
        {
            // A Manhattan distance of 1 means each step moves one cell up, down, left or right,
            // never diagonally.
            Assert.Equal(1, Math.Abs(puzzle.answer[i].x - puzzle.answer[i - 1].x) + Math.Abs(puzzle.answer[i].y - puzzle.answer[i - 1].y));
        }
        string[] tokens = puzzle.answer.Select(p => puzzle.question[p.x, p.y]).ToArray();
        Assert.Equal(puzzle.questionNum, puzzle.getResult(tokens, length));
    }

    /// <summary>
    /// For example, "1", "2", "+", "3" reads as 12 + 3, giving 15.
    /// </summary>
    [Theory]
    [InlineData(15, "1", "2", "+", "3")]
    [InlineData(4, "9", "-", "7", "+", "2")]
    [InlineData(-1, "-", "1", "2")]
    [InlineData(-1, "1", "2", "+")]
    [InlineData(-1, "1", "2", "3")]
    [InlineData(-1, "1", "+", "-", "2")]
    public void GetResultJoinsDigitsAndRejectsMalformedExpressions(int expected, params string[] tokens)
    {
        Assert.Equal(expected, new PuzzleController("Easy").getResult(tokens, tokens.Length));
    }
}
