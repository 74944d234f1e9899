/*
 * Keeps a player's best result per level (high score, fastest time, diamond flag) in a
 * serializable list and answers progress queries from it, turning each fastest time into stars
 * through the level data sheet. Lookups go through GetById, which caches hits by level id and
 * deletes list entries whose fastest time is zero, so a zero time means "no valid result"
 * throughout; Merge applies the same filter. SetLevelScore adds or improves entries. World, star
 * and unlock queries combine the stored entries with level data read from shared GameController
 * state.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class PlayerLevelScoreModel
{
    /// <summary>
    /// Entries are appended by SetLevelScore and pruned by GetById and Merge; GetById and
    /// GetFinishedLevelCountForWorld tolerate null entries.
    /// </summary>
    public List<PlayerLevelScore> levelScores = new List<PlayerLevelScore>();

    /// <summary>
    /// Filled lazily by GetById and only on a hit, so a missing level rescans the list on every
    /// call. Cached values are the same objects as in levelScores, so updates made through either
    /// are seen by both.
    /// </summary>
    private Dictionary<int, PlayerLevelScore> cachedLevelScoresDictonary = new Dictionary<int, PlayerLevelScore>();

    private ParsedDataSheet DataSheet { get { return GameController.DataSheet; } }
    private PlayerData PlayerData { get { return GameController.PlayerData; } }

    private PlayerLevelScore GetById( int levelIdentifier )
    {
        PlayerLevelScore levelScore = null;
        if ( !this.cachedLevelScoresDictonary.TryGetValue( levelIdentifier, out levelScore ) )
        {
            for ( int i = 0; i < this.levelScores.Count; i++ )
            {
                PlayerLevelScore possibleScore = this.levelScores[i];
                if ( possibleScore != null && possibleScore.levelIdentifier == levelIdentifier )
                {
                    // A zero fastest time is treated as an invalid record and removed rather than
                    // returned.
                    if ( possibleScore.fastestTime != 0 )
                    {
                        levelScore = possibleScore;
                        this.cachedLevelScoresDictonary.Add( levelIdentifier, levelScore );
                        break;
                    }
                    else
                    {
                        // The post-decrement keeps the scan from skipping an element: removing at
                        // i = 3 sets i to 2, the loop raises it back to 3, which now holds the
                        // former element 4.
                        this.levelScores.RemoveAt( i-- );
                    }
                }
            }
        }
        return levelScore;
    }

    public long GetLevelHighscoreById( int levelIdentifier )
    {
        PlayerLevelScore score = GetById( levelIdentifier );
        if ( score != null )
        {
            return score.highScore;
        }
        // -1 signals that the level has no valid record.
        return -1;
    }

    public float GetLevelFastestTimeById( int levelIdentifier )
    {
        PlayerLevelScore score = GetById( levelIdentifier );
        if ( score != null )
        {
            return score.fastestTime;
        }

        // float.MaxValue means no record, so any real time compares as faster;
        // GetLastUnlockedLevelBasedOnPlayerLevelAndScores tests for this value.
        return float.MaxValue;
    }

    public ObscuredBool GetDiamondCollectedById( int levelIdentifier )
    {
        PlayerLevelScore score = GetById( levelIdentifier );
        // A level without a record reports no diamond.
        return score?.didCollectDiamond ?? false;
    }


    /// <summary>
    /// Bronze, silver and gold counts are the number of levels earning at least one, two or three
    /// stars; with per-level stars 3, 1 and 0 they give 2, 1 and 1.
    /// </summary>
    public int GetTotalBronzeStars()
    {
        int starCount = 0;
        for ( int i = 0; i < this.levelScores.Count; i++ )
        {
            int starsEarned = DataSheet.Levels.GetLevelStarCountByTime( levelScores[i].levelIdentifier, levelScores[ i ].fastestTime );
            if ( starsEarned > 0 )
            {
                starCount++;
            }
        }
        return starCount;
    }

    public int GetTotalSilverStars()
    {
        int starCount = 0;
        for ( int i = 0; i < this.levelScores.Count; i++ )
        {
            int starsEarned = DataSheet.Levels.GetLevelStarCountByTime( levelScores[ i ].levelIdentifier, levelScores[ i ].fastestTime );
            if ( starsEarned > 1 )
            {
                starCount++;
            }
        }
        return starCount;
    }

    public int GetTotalGoldStars()
    {
        int starCount = 0;
        for ( int i = 0; i < this.levelScores.Count; i++ )
        {
            int starsEarned = DataSheet.Levels.GetLevelStarCountByTime( levelScores[ i ].levelIdentifier, levelScores[ i ].fastestTime );
            if ( starsEarned > 2 )
            {
                starCount++;
            }
        }
        return starCount;
    }

    public int GetTotalLevelStars()
    {
        int starCount = 0;
        for ( int i = 0; i < this.levelScores.Count; i++ )
        {
            starCount += DataSheet.Levels.GetLevelStarCountByTime( levelScores[ i ].levelIdentifier, levelScores[ i ].fastestTime );
        }

        // A non-zero console star value is added on top of the earned total.
        if ( UphillRushConsoleCommands.StarCountCheatValue != 0 )
        {
            starCount += UphillRushConsoleCommands.StarCountCheatValue;
        }

        return starCount;
    }

    /// <summary>
    /// Returns true when the result was stored or improved, false when the stored time was faster.
    /// Example: stored 42.5, new 40.0 replaces both time and score even if the score is lower; new
    /// 45.0 returns false. Equal times overwrite the score.
    /// </summary>
    public bool SetLevelScore( int levelIdentifier, long score, float time, ObscuredBool didCollectDiamond )
    {
        PlayerLevelScore levelScore = GetById( levelIdentifier );
        if ( levelScore == null )
        {
            // The new entry is not put in the cache here; the next GetById finds it in the list.
            this.levelScores.Add( new PlayerLevelScore( levelIdentifier, score, time, didCollectDiamond ) );
            return true;
        }

        // The diamond flag is kept even when the run is rejected as slower below.
        if ( didCollectDiamond )
        {
            levelScore.didCollectDiamond = true;
        }

        // don't save FastestTime if it was not better
        if ( ( levelScore.fastestTime < time && levelScore.fastestTime != 0 ) )
        {
            return false;
        }

        levelScore.highScore = score;
        levelScore.fastestTime = time;
        return true;
    }

    public static PlayerLevelScoreModel Merge( PlayerLevelScoreModel primary, PlayerLevelScoreModel secondary )
    {
        PlayerLevelScoreModel merged = new PlayerLevelScoreModel();
        // The list is copied, but its entries are the same objects as primary's, so the updates
        // further down also change primary's entries.
        merged.levelScores = new List<PlayerLevelScore>( primary.levelScores );

        var secondaryScores = secondary.levelScores;

        for ( int i = 0; i < merged.levelScores.Count; i++ )
        {
            if ( merged.levelScores[i].fastestTime == 0 )
            {
                merged.levelScores.RemoveAt( i-- );
            }
        }

        // This filter removes zero-time entries from secondary's own list in place.
        for ( int i = 0; i < secondaryScores.Count; i++ )
        {
            if ( secondaryScores[i].fastestTime == 0 )
            {
                secondaryScores.RemoveAt( i-- );
            }
        }

        for ( int i = 0; i < secondaryScores.Count; i++ )
        {
            int levelIndex = merged.levelScores.FindIndex( score => score.levelIdentifier == secondaryScores[i].levelIdentifier );
            if ( levelIndex == -1 )
            {
                merged.levelScores.Add( secondaryScores[i] );
                continue;
            }
            // Strictly faster wins; on a tie the primary's time and score are kept.
            if ( secondaryScores[i].fastestTime < merged.levelScores[levelIndex].fastestTime )
            {
                merged.levelScores[levelIndex].fastestTime = secondaryScores[i].fastestTime;
                merged.levelScores[levelIndex].highScore = secondaryScores[i].highScore;
            }
            if ( secondaryScores[i].didCollectDiamond )
            {
                merged.levelScores[levelIndex].didCollectDiamond = true;
            }
        }
        return merged;
    }

    public bool CheckForNewScoreUnlock( ObscuredInt levelIdentifier )
    {
        PlayerLevelScore score = GetById( levelIdentifier );
        if ( score == null )
            return false;

        // The flag is cleared when read, so each unlock is reported only once.
        if ( score.shouldShowUnlock )
        {
            score.shouldShowUnlock = false;
            return true;
        }
        return false;
    }

    public bool HasUnlockedAllLevels()
    {
        // All levels count as unlocked when the number of stored entries equals the level count.
        return DataSheet.Levels.LevelCount == levelScores.Count;
    }


    public int GetEarnedStarsForWorld( int selectedWorldIndex )
    {
        // This local list shadows the field; worlds span 20 level ids each, and unplayed ids add
        // nulls that GetTotalLevelStarsForLevels skips.
        List<PlayerLevelScore> levelScores = new List<PlayerLevelScore>();
        switch ( selectedWorldIndex )
        {
            case 1:
                for ( int i = 1; i <= 20; i++ )
                    levelScores.Add( GetById( i ) );

                break;
            case 2:
                for ( int i = 21; i <= 40; i++ )
                    levelScores.Add( GetById( i ) );

                break;
            case 3:
                for ( int i = 41; i <= 60; i++ )
                    levelScores.Add( GetById( i ) );

                break;
            default:
                Debug.LogWarning( "Unable to retrieve stars for unkown world identifier " + selectedWorldIndex );
                // Unknown world indexes fall back to the star total across all levels.
                return GetTotalLevelStars();
        }

        return GetTotalLevelStarsForLevels( levelScores );
    }

    public int GetFinishedLevelCountForWorld( int selectedWorldIndex )
    {
        return this.levelScores.FindAll( score => score != null && DataSheet.Levels.GetWorldIndexForLevelIndex( score.levelIdentifier ) == selectedWorldIndex ).Count;
    }

    public int GetLastUnlockedLevelBasedOnPlayerLevelAndScores()
    {
        // Walks level ids from 1 and returns the first id with no recorded time; with levels 1–4
        // finished and 5 unplayed it returns 5. If every level has a time, the number of stored
        // entries is returned.
        int playerLevel = this.PlayerData.Experience.PlayerLevel;
        int lastUnlockedLevelBasedOnScores = levelScores.Count;

        for ( int i = 0; i < DataSheet.Levels.levels.Count; i++ )
        {
            float fastestTime = this.PlayerData.LevelScores.GetLevelFastestTimeById( i + 1 );
            int numStars = DataSheet.Levels.GetLevelStarCountByTime( i + 1, fastestTime );

            int playerStarsOnLevel = ( fastestTime > 0 && fastestTime != float.MaxValue ) ? numStars : -1;

            if ( playerStarsOnLevel < 0 )
            {
                lastUnlockedLevelBasedOnScores = i + 1;
                break;
            }
        }

        return lastUnlockedLevelBasedOnScores;
    }

    private int GetTotalLevelStarsForLevels( List<PlayerLevelScore> levelScores )
    {
        int starCount = 0;
        int levelsReached = 0;
        for ( int i = 0; i < levelScores.Count; i++ )
        {
            PlayerLevelScore score = levelScores[ i ];
            if ( score == null ) continue;
            levelsReached++;
            starCount += DataSheet.Levels.GetLevelStarCountByTime( score.levelIdentifier, score.fastestTime );
        }

        // -1 separates "no level in this set has a record" from a zero-star total; the console
        // offset is still added afterwards.
        if ( levelsReached == 0 )
        {
            starCount = -1;
        }

        if ( UphillRushConsoleCommands.StarCountCheatValue != 0 )
        {
            starCount += UphillRushConsoleCommands.StarCountCheatValue;
        }

        return starCount;
    }
}
