/*
 * Stores one UTC tick timestamp per identifier and answers whether that identifier is still on
 * cooldown. The cooldown length comes from the data sheet. GetById finds entries through a lazily
 * filled dictionary that sits in front of the list. SetCooldown either updates an existing entry
 * or appends a new one. Merge combines two saved copies by keeping the later timestamp for each
 * identifier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Core = Quavivan.Core;

using UR.Data.Player;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class PlayerCooldownTime
{
    public string identifier;
    /// <summary>
    /// Ticks of the moment the cooldown began, as passed to SetCooldown.
    /// </summary>
    public ObscuredLong timestamp;
}

[Serializable]
public class PlayerCooldownTimesModel
{
    public List<PlayerCooldownTime> cooldownTimes = new List<PlayerCooldownTime>();

    /// <summary>
    /// Filled only on lookup. A new entry appended by SetCooldown is found by the list scan on its
    /// next lookup and cached then.
    /// </summary>
    Dictionary<string, PlayerCooldownTime> cachedCooldowntimesDictionary = new Dictionary<string, PlayerCooldownTime> ();

    public PlayerCooldownTimesModel()
    {
    }

    ParsedDataSheet DataSheet {
        get { return GameController.DataSheet; }
    }

    PlayerData PlayerData {
        get { return GameController.PlayerData; }
    }

    /// <summary>
    /// Returns null for a null identifier or one with no entry. Misses are not cached, so each miss
    /// scans the list again.
    /// </summary>
    PlayerCooldownTime GetById(string identifier)
    {
        if (identifier == null) {
            return null;
        }
        PlayerCooldownTime cooldownTime = null;
        if (!cachedCooldowntimesDictionary.TryGetValue (identifier, out cooldownTime)) {
            foreach (var i in cooldownTimes) {
                if (i != null && i.identifier == identifier) {
                    cooldownTime = i;
                    cachedCooldowntimesDictionary.Add (identifier, i);
                    break;
                }
            }
        }
        return cooldownTime;
    }

    public bool IsOnCooldown(string identifier)
    {
        var ct = GetById(identifier);
        if (ct == null) {
            return false;
        }

        // The cooldown is on only while now is before the start time plus the data sheet duration,
        // and the start time is not in the future. For a 3600 s cooldown started 10 minutes ago,
        // secondsLeft is 3000, so the result is true. A start 5 minutes ahead of now gives 3900,
        // which is not below 3600, so the result is false.
        var elapsed = DataSheet.CooldownTimes.GetTimeById(identifier);
        var utcEndTime = new DateTime(ct.timestamp) + elapsed;
        int secondsLeft = (int)(utcEndTime - DateTime.UtcNow).TotalSeconds;
        return !(DateTime.UtcNow >= new DateTime(ct.timestamp) + elapsed)
               && secondsLeft < elapsed.TotalSeconds;
    }

    /// <summary>
    /// Returns -1 when there is no entry, when the start lies in the future, or when the cooldown
    /// has ended. Remaining time is truncated, so 0.9 s left becomes 0 and returns -1.
    /// </summary>
    public int GetTimeLeftInSecondsOnCooldown(string identifier)
    {
        var ct = GetById(identifier);
        if (ct == null) {
            return -1;
        }
		
        var elapsed = DataSheet.CooldownTimes.GetTimeById(identifier);
        var utcEndTime = new DateTime(ct.timestamp) + elapsed;
        int secondsLeft = (int)(utcEndTime - DateTime.UtcNow).TotalSeconds;
        if (secondsLeft >= elapsed.TotalSeconds) {
            return -1;
        }

        if (secondsLeft <= 0) {
            return -1;
        }

        return secondsLeft;
    }

    public DateTime GetTimeStamp (string identifier)
    {
        var ct = GetById (identifier);
        if (ct != null) {
            return new DateTime(ct.timestamp);
        }

        // With no entry this returns the default DateTime (year 1), so any elapsed-time check
        // against it sees a very large gap.
        return new DateTime();
    }

    public void SetCooldownUtcNow(string identifier)
    {
        SetCooldown (identifier, DateTime.UtcNow);
    }
    
    /// <summary>
    /// Overwrites an existing entry's timestamp. Otherwise it appends a new entry, so each
    /// identifier keeps a single record.
    /// </summary>
    public void SetCooldown (string identifier, DateTime timestamp)
    {
        bool set = false;
        var ct = GetById (identifier);
        if (ct != null) {
            ct.timestamp = timestamp.Ticks;
            set = true;
        }

        if (!set) {
            cooldownTimes.Add(new PlayerCooldownTime () {
                identifier = identifier,
                timestamp = timestamp.Ticks
            });
        }
    }

    #region Merge

    public static PlayerCooldownTimesModel Merge (PlayerCooldownTimesModel primary, PlayerCooldownTimesModel secondary)
    {
        var merged = new PlayerCooldownTimesModel();
        // A new list holding primary's entries, which are the same objects. Raising a timestamp
        // below therefore also changes primary's entry.
        merged.cooldownTimes = new List<PlayerCooldownTime>(primary.cooldownTimes);
        for (int i = 0; i < secondary.cooldownTimes.Count; ++i) {
            int mergedIndex = 0;
            for ( ; mergedIndex < merged.cooldownTimes.Count; ++mergedIndex) {
                if (secondary.cooldownTimes [i].identifier == merged.cooldownTimes [mergedIndex].identifier) {
                    break;
                }
            }
            if (mergedIndex < merged.cooldownTimes.Count) {
                long mergedTimeStampTicks = merged.cooldownTimes [mergedIndex].timestamp;
                long secondaryTimeStampTicks = secondary.cooldownTimes [i].timestamp;
                // The later start wins. For example, primary at tick 100 and secondary at tick 200
                // leaves 200.
                if (secondaryTimeStampTicks > mergedTimeStampTicks) {
                    merged.cooldownTimes [mergedIndex].timestamp = secondaryTimeStampTicks;
                }
            }
            else {
                merged.cooldownTimes.Add (secondary.cooldownTimes [i]);
            }
        }
        return merged;
    }
    #endregion
}
