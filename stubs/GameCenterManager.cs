// Stand-in for the leaderboard service: it prints what it is asked and keeps each board's best score.
using System;
using System.Collections.Generic;

public class GameCenterManager
{
    static readonly GameCenterManager instance = new GameCenterManager();
    readonly Dictionary<string, int> best = new Dictionary<string, int>();

    public static GameCenterManager GetInstance() => instance;

    int BestScore(string board) => best.TryGetValue(board, out var score) ? score : 0;

    public void ReportScore(string board, int score)
    {
        best[board] = Math.Max(BestScore(board), score);
        Console.WriteLine("GameCenter: ReportScore " + board + " " + score + " (best " + best[board] + ")");
    }

    public void ShowAchievements() => Console.WriteLine("GameCenter: ShowAchievements");
}
