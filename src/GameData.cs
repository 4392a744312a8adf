/*
 * A serializable save record that holds the first-launch flag, the music setting and the high
 * score behind getter and setter pairs.
 */
using UnityEngine;

[System.Serializable]
class GameData
{
    bool isGameStartedFirstTime;

    bool isMusicOn;

    /// <summary>
    /// SetHighScore stores any value as given, without comparing it to the current one.
    /// </summary>
    int highScore;

    public void SetIsGameStartedFirstTIme(bool isGameStartedFirstTime)
    {
        this.isGameStartedFirstTime = isGameStartedFirstTime;
    }

    public bool GetIsGameStartedFirstTime()
    {
        return isGameStartedFirstTime;
    }

    public void SetIsMusicOn(bool isMusicOn)
    {
        this.isMusicOn = isMusicOn;
    }

    public bool GetIsMusicOn()
    {
        return isMusicOn;
    }

    public void SetHighScore(int highScore)
    {
        this.highScore = highScore;
    }

    public int GetHighScore()
    {
        return highScore;
    }
}
