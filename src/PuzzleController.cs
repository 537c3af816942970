/*
 * Builds a grid puzzle of digits and plus or minus signs, with a target value that a path of
 * adjacent cells evaluates to. The constructor sets grid size, path length, sign count and a
 * spread limit from a difficulty name. NewQuestion must then run before question, questionNum and
 * answer hold a puzzle. It places signs by rejection sampling, fills the cells at random and
 * enumerates self-avoiding paths of the set length. It scores each path with getResult and keeps
 * only targets whose paths pass its filters, starting over on a new board when none survive. Print
 * and PrintAnswer write the grid and the chosen path to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PuzzleController
{
    /// <summary>
    /// Grid width and height, and the number of cells in each answer path; question is indexed [x,
    /// y] with x below xSize.
    /// </summary>
    private int xSize, ySize, length;
    private System.Random rand; 
    public string[,] question;
    /// <summary>
    /// Target value chosen by NewQuestion; answer holds the first path found that evaluates to it.
    /// </summary>
    public int questionNum;
    public Pos[] answer;
    /// <summary>
    /// How many cells get signs, and how many Manhattan steps a digit cell may lie from its nearest
    /// sign cell.
    /// </summary>
    private int symbolNum;
    private int minDistance;

    public PuzzleController(string difficulty)
    {
        // An unlisted name leaves every size at zero, so question becomes an empty 0 by 0 grid.
        switch(difficulty)
        {
            case "Easy":
                xSize = 3;
                ySize = 3;
                length = 3;
                symbolNum = 3;
                minDistance = 1;
                break;
            case "Normal":
                xSize = 4;
                ySize = 4;
                length = 3;
                symbolNum = 5;
                minDistance = 1;
                break;
            case "Hard":
                xSize = 4;
                ySize = 4;
                length = 4;
                symbolNum = 4;
                minDistance = 2;
                break;
            case "Very Hard":
                xSize = 4;
                ySize = 4;
                length = 5;
                symbolNum = 4;
                minDistance = 2;
                break;
            default:
                break;
        }

        rand = new System.Random();
        question = new string[xSize, ySize];
    }

    /// <summary>
    /// Swaps each of the first asize entries with a random position anywhere in that range,
    /// permuting the array in place.
    /// </summary>
    private void Shuffle(int[] a, int asize)
    {
        for (int i = 0; i < asize; i++)
        {
            int p = rand.Next(asize);
            int q = a[i];
            a[i] = a[p];
            a[p] = q;
        }
    }

    public void Print()
    {
        // Rows go by y and columns by x, matching the [x, y] layout that NewQuestion fills.
        for(int i = 0; i < ySize; i++)
        {
            for(int j = 0; j < xSize; j++)
            {
                Console.Write(question[j, i] + " ");
            }
            Console.WriteLine();
        }
    }

    public void PrintAnswer()
    {
        foreach(var a in answer)
        {
            Console.Write(question[a.x, a.y]);
        }
        Console.WriteLine();
    }

    /// <summary>
    /// Returns -1 for a token sequence that starts or ends with a sign, has no sign, or has two
    /// signs in a row. NewQuestion drops every negative score, so -1 and real negative results are
    /// both discarded.
    /// </summary>
    public int getResult(string[] a, int size)
    {
        if ("+-".Contains(a[0]) || "+-".Contains(a[size - 1]))
        {
            return -1;
        }

        if(!a.Contains("+")  && !a.Contains("-"))
        {
            return -1;
        }

        for (int i = 0; i < size - 1; i += 1)
        {
            if ("+-".Contains(a[i]) && "+-".Contains(a[i + 1]))
            {
                return -1;
            }
        }

        // Adjacent digit tokens are joined and the shorter array is evaluated recursively, so
        // digits along a path form multi-digit numbers: 1,2,+,3 becomes 12,+,3.
        for (int i = 0; i < size - 1; i += 1)
        {
            if (!"+-".Contains(a[i]) && !"+-".Contains(a[i + 1]))
            {
                string[] b = new string[size - 1];
                for (int j = 0; j < i; ++j) b[j] = a[j];
                b[i] = a[i] + a[i + 1];
                for (int j = i + 1; j < size - 1; j += 1) b[j] = a[j + 1];
                return getResult(b, size - 1);
            }
        }

        // Tokens now alternate number, sign, number, so signs sit at odd indices. Each number is
        // added with the sign before it, giving 12,+,3 = 15 and 5,-,7 = -2.
        int result = 0;
        int temp = int.Parse(a[0]);
        int aplus = 1;

        for (int i = 2; i < size; i += 2)
        {
            switch (a[i - 1])
            {
                case "+":
                    result += temp * aplus;
                    temp = int.Parse(a[i]);
                    aplus = 1;
                    break;
                case "-":
                    result += temp * aplus;
                    temp = int.Parse(a[i]);
                    aplus = -1;
                    break;
            }
        }

        result += temp * aplus;
        return result;
    }

    public void NewQuestion()
    {
        // Each retry shuffles the cell indices. The first symbolNum shuffled entries become sign
        // cells and the rest digit cells, with index k mapping to x = k % xSize, y = k / xSize.
        int[] xyShuffleQuestion = new int[xSize * ySize];

        //make new question
        while (true)
        {
            //make shuffled number
            for (int k = 0; k < xSize * ySize; k++)
            {
                xyShuffleQuestion[k] = k;
            }
            Shuffle(xyShuffleQuestion, xSize * ySize);
            //symbol range
            if (true)
            {
                // Every sign cell needs at least two orthogonally adjacent digit cells, or the
                // layout is rejected and reshuffled.
                bool q = true;
                for(int i = 0; i < symbolNum; i++)
                {
                    int s = 0;
                    for(int j = symbolNum; j < xSize * ySize; j++)
                    {
                        int ax = xyShuffleQuestion[i] % xSize;
                        int ay = xyShuffleQuestion[i] / xSize;
                        int bx = xyShuffleQuestion[j] % xSize;
                        int by = xyShuffleQuestion[j] / xSize;
                        if(Math.Abs(ax - bx) + Math.Abs(ay - by) == 1)
                        {
                            s++;
                        }
                    }
                    if(s < 2)
                    {
                        q = false;
                    }
                }
                if (!q) continue;
            }
            //number range
            if (true)
            {
                // The starting distance of 9 exceeds any Manhattan distance on these grids, so the
                // inner loop finds each digit cell's nearest sign cell. A digit farther away than
                // minDistance rejects the layout.
                bool flag = false;
                for (int i = symbolNum; i < xSize * ySize; i++)
                {
                    int distance = 9;
                    for (int j = 0; j < symbolNum; j++)
                    {
                        int ax = xyShuffleQuestion[i] % xSize;
                        int ay = xyShuffleQuestion[i] / xSize;
                        int bx = xyShuffleQuestion[j] % xSize;
                        int by = xyShuffleQuestion[j] / xSize;

                        int newDistance = Math.Abs(ax - bx) + Math.Abs(ay - by);
                        if (newDistance < distance)
                        {
                            distance = newDistance;
                        }
                    }
                    if (distance > minDistance)
                    {
                        flag = true;
                    }
                }
                if (flag) continue;
            }

            //check
            for (int i = 0; i < xSize * ySize; i++)
            {
                // "?" and "0" only mark sign and digit cells here; the following pass replaces
                // them with real signs and digits.
                int x = xyShuffleQuestion[i] % xSize;
                int y = xyShuffleQuestion[i] / xSize;
                if(i < symbolNum)
                {
                    question[x, y] = "?";
                }
                else
                {
                    question[x, y] = "0";
                }
            }

            //too easy range
            if (xSize == 3 && ySize == 3)
            {
                // On the 3 by 3 board, a middle row or middle column made entirely of signs is
                // rejected.
                if (question[0, 1] == "?" && question[1, 1] == "?" && question[2, 1] == "?") continue;
                if (question[1, 0] == "?" && question[1, 1] == "?" && question[1, 2] == "?") continue;
            }
            break;
        }

        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < ySize; j++)
            {
                if (question[i, j] == "?")
                {
                    // Each sign is plus or minus with roughly equal odds, and each digit is drawn
                    // from 0 to 9.
                    question[i, j] = rand.NextDouble() <= 0.5 ? "+" : "-";
                }
                else
                {
                    question[i, j] = rand.Next(0, 10).ToString();
                }
            }
        }

        //generate ans
        var answerList = new List<Pos[]>();
        // Iterative depth-first search from every digit cell. ansPosList is the current path, and
        // lastStateList holds for each depth the next direction to try (0 right, 1 down, 2 left, 3
        // up), with a value past 3 meaning backtrack. A path is recorded once it holds length
        // cells.
        for (int i = 0; i < xSize; i++)
        {
            for (int j = 0; j < ySize; j++)
            {
                if (question[i, j] == "+" || question[i, j] == "-") continue;
                
                int step = 1;
                var ansPosList = new List<Pos>();
                ansPosList.Add(new Pos(i, j, xSize));

                var lastStateList = new List<int>();
                lastStateList.Add(0);

                while (step >= 1)
                {
                    // A complete path is stored and its last cell popped, so the search resumes
                    // with the next direction of the cell before it.
                    if (step == length)
                    {
                        answerList.Add(ansPosList.ToArray());
                        ansPosList.RemoveAt(ansPosList.Count - 1);
                        lastStateList.RemoveAt(lastStateList.Count - 1);
                        step--;
                        continue;
                    }
                    var e = ansPosList[ansPosList.Count - 1];
                    switch (lastStateList[lastStateList.Count - 1])
                    {
                        case 0:
                            lastStateList[lastStateList.Count - 1]++;
                            var newPos = new Pos(e.x + 1, e.y, xSize);
                            // A neighbour is taken only inside the grid and only if no cell
                            // already on the path has the same index, so paths never revisit a
                            // cell.
                            if (newPos.x < xSize && ansPosList.Count(p => p.index == Pos.xyToIndex(newPos.x, newPos.y, xSize)) == 0)
                            {
                                ansPosList.Add(newPos);
                                lastStateList.Add(0);
                                step++;
                            }
                            break;
                        case 1:
                            lastStateList[lastStateList.Count - 1]++;
                            var newPos1 = new Pos(e.x, e.y + 1, xSize);
                            if (newPos1.y < ySize && ansPosList.Count(p => p.index == Pos.xyToIndex(newPos1.x, newPos1.y, xSize)) == 0)
                            {
                                ansPosList.Add(newPos1);
                                lastStateList.Add(0);
                                step++;
                            }
                            break;
                        case 2:
                            lastStateList[lastStateList.Count - 1]++;
                            var newPos2 = new Pos(e.x - 1, e.y, xSize);
                            if (newPos2.x >= 0 && ansPosList.Count(p => p.index == Pos.xyToIndex(newPos2.x, newPos2.y, xSize)) == 0)
                            {
                                ansPosList.Add(newPos2);
                                lastStateList.Add(0);
                                step++;
                            }
                            break;
                        case 3:
                            lastStateList[lastStateList.Count - 1]++;
                            var newPos3 = new Pos(e.x, e.y - 1, xSize);
                            if (newPos3.y >= 0 && ansPosList.Count(p => p.index == Pos.xyToIndex(newPos3.x, newPos3.y, xSize)) == 0)
                            {
                                ansPosList.Add(newPos3);
                                lastStateList.Add(0);
                                step++;
                            }
                            break;
                        default:
                            // Once all four directions are tried the cell is popped; popping the
                            // start cell drops step to 0 and ends the search for that start.
                            ansPosList.RemoveAt(ansPosList.Count - 1);
                            lastStateList.RemoveAt(lastStateList.Count - 1);
                            step--;
                            break;
                    }
                }
            }
        }

        // Kept paths end on a digit and contain at least one sign. They score at most 10 (length
        // 3) or below 100 (longer), and 0 or more, which also drops every path getResult marked
        // with -1.
        answerList = answerList.Where(p => "+-".Contains(question[p[length - 1].x, p[length - 1].y]) == false).ToList();
        answerList = answerList.Where(p => p.Count(q => "+-".Contains(question[q.x, q.y])) > 0).ToList();
        if (length == 3)
        {
            answerList = answerList.Where(p => getResult(p.Select(q => question[q.x, q.y]).ToArray(), length) <= 10).ToList();
        }
        else
        {
            answerList = answerList.Where(p => getResult(p.Select(q => question[q.x, q.y]).ToArray(), length) < 100).ToList();
        }
        answerList = answerList.Where(p => getResult(p.Select(q => question[q.x, q.y]).ToArray(), length) >= 0).ToList();

        // One score per kept path, in answerList order, so a repeated value marks a target
        // reachable by several paths.
        var questionNumberList = answerList.Select(p => getResult(p.Select(q => question[q.x, q.y]).ToArray(), length)).ToList();
        if (length == 3)
        {
            // For length 3 a value may appear twice if the first path giving it has a plus in its
            // middle cell, as with a sum read along a path and along its reverse. Other lengths
            // keep only values reached by exactly one path.
            questionNumberList = questionNumberList.Where(p => questionNumberList.Count(q => q == p) == 1 || (questionNumberList.Count(q => q == p) == 2 && question[answerList.Where(r => getResult(r.Select(s => question[s.x, s.y]).ToArray(), length) == p).ToArray()[0][1].x, answerList.Where(r => getResult(r.Select(s => question[s.x, s.y]).ToArray(), length) == p).ToArray()[0][1].y] == "+")).ToList();
        }
        else
        {
            questionNumberList = questionNumberList.Where(p => questionNumberList.Count(q => q == p) == 1).ToList();
        }


        // A target is dropped if any path reaching it has a 0 as its first cell or right after a 0
        // or a sign, e.g. 0,+,5 or 5,-,0. i steps back after each removal so the next entry is not
        // skipped.
        for(int i = 0; i < questionNumberList.Count; ++i)
        {
            var a = answerList.Where(p => getResult(p.Select(q => question[q.x, q.y]).ToArray(), length) == questionNumberList[i]).ToArray();
            bool noLeadingZero = true;
            foreach (var b in a)
            {
                for(int j = 0; j < length; j++)
                {
                    if (question[b[j].x, b[j].y] == "0")
                    {
                        if(j == 0 || "0+-".Contains(question[b[j - 1].x, b[j - 1].y]) == true)
                        {
                            noLeadingZero = false;
                        }
                    }
                }
            }
            if (noLeadingZero == false)
            {
                questionNumberList.RemoveAt(i);
                i--;
            }

        }

        // Length-3 pairs can leave a value listed twice, so duplicates are merged before the pick.
        questionNumberList = questionNumberList.Distinct().ToList();

        if (questionNumberList.Count == 0)
        {
            // No target survived, so a whole new board is built by a recursive call.
            NewQuestion();
            return;
        }

        // answer is the first path in answerList whose score equals the picked target.
        var qp = rand.Next(questionNumberList.Count);
        questionNum = questionNumberList[qp];
        answer = answerList.Where(p => getResult(p.Select(q=> question[q.x,q.y]).ToArray(),length) == questionNum).ToArray()[0];
    }
}
